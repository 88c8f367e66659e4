/*
 * Shows and edits a bank's fees, split into transaction fees grouped by channel and subscription
 * fees. Transactions and Subscription build a sorted bank picker, settle on a bank and load fees
 * through FetchData, which prefers the logged-in user's own bank and marks the request as
 * system-level only when the user has none. EditFees loads one fee into a partial with a readable
 * type name. SaveFees posts the change back and answers with JavaScript that re-runs the page's
 * search.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.LookupMessages;
using Common.Message.TransactionMessages;
using Framework.Definitions;
using Newtonsoft.Json.Linq;
using Portal.Areas.FeesManagment.ViewModels;
using Portal.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using CommunicationHelper;

namespace Portal.Areas.FeesManagment.Controllers
{
    [AuthorizeRoles("Admin", "BankFinancial")]
    public class FeesController : BaseController
    {
        #region Private Functions
        // For the General Fees Page
        public List<FeesViewModel> FetchData(int typeId, long? bankId, ref int decimalFraction)
        {
            // FetchData returns the fees of one category for a bank; callers pass 0 for
            // transaction fees and 1 for subscription fees. With neither a user bank nor a bankId,
            // nothing is requested and an empty list comes back.
            var bankIdUserLogging = CurrentUser.Profile.BankId; // bankId bank owned the fees
            if (bankIdUserLogging == null && bankId == null)
            {
                return new List<FeesViewModel>();
            }

            // The user's bank overrides the argument, and IsSystem is true only for users without
            // a bank. For example, a user of bank 5 asking for bank 9 still gets bank 5's fees.
            var res = SecureExecute(TransactionManagementHelper.Instance.FetchFees,
                                                (new FetchFeesReq
                                                {
                                                    BankId = bankIdUserLogging ?? bankId,
                                                    TypeId = typeId,
                                                    IsSystem = bankIdUserLogging == null
                                                }));


            // A null response and an empty list both give an empty list, and then decimalFraction
            // is not written, so the caller keeps its own default.
            if (res != null && res.ListFees != null && res.ListFees.Any())
            {
                decimalFraction = res.DecimalFraction;
                return res.ListFees.ToList();
            }
            else
            {
                return new List<FeesViewModel>();
            }

        }
        #endregion
        #region Partner' Fees

        public ActionResult Transactions(FeesTransactionDataModel model)
        {
            // A BankId of 0 means no bank was chosen. The posted model is then replaced by a fresh
            // one and seeded with the user's bank, or with 0 for users without one.
            if (model.BankId == 0)
            {
                model = new FeesTransactionDataModel();
                model.BankId = CurrentUser.Profile.BankId ?? 0;
            }

            var list = new List<Lookup>();
            var merchants = new List<Merchant>();

            #region Search Filter Bank List
            // The bank lookup fills the filter drop-down, sorted by display text. A null response
            // leaves the drop-down empty.
            var req = new FetchLookupReq { Entity = LookupEntities.Bank };
            var response = SecureExecute(LookupManagementHelper.Instance.GetLookup, req);

            if (response != null)
            {
                list = response.Lookup;
            }


            var bankList = new SelectList(list, "Value", "DisplayName").ToList();
            bankList = bankList.OrderBy(b => b.Text).ToList();
            model.BankList = bankList;
            #endregion

            // BankId is still 0 here only for users without a bank who picked none; they default
            // to the first bank alphabetically. For bank users, FetchData uses their own bank
            // whatever is chosen here.
            if (model.BankId == 0)
            {
                model.BankId = Convert.ToInt32(bankList.FirstOrDefault().Value);
            }

            // Two decimal places is the fallback that stays in place when no fees come back.
            int decimalFraction = 2;
            var items = FetchData(0, model.BankId, ref decimalFraction); // 0 for Transaction Fees

            // When no fees come back, the channel lists and DecimalFraction keep whatever the
            // model already had.
            if (items != null && items.Any())
            {
                #region Get Enumeration data to Filtering
                // Each channel is defined by the numeric values of its enum, and SMS fee types
                // feed the Others list.
                List<int> posEnumList = new List<int>();
                List<int> tahweelEnumList = new List<int>();
                List<int> meezaEnumList = new List<int>();
                List<int> mVisaEnumList = new List<int>();
                List<int> otherEnumList = new List<int>();

                foreach (var n in (FeesConstants.FessPosTransactionType[])Enum.GetValues(typeof(FeesConstants.FessPosTransactionType)))
                {
                    posEnumList.Add((int)n);
                }

                foreach (var n in (FeesConstants.FessTahweelTransactionType[])Enum.GetValues(typeof(FeesConstants.FessTahweelTransactionType)))
                {
                    tahweelEnumList.Add((int)n);
                }

                foreach (var n in (FeesConstants.FessmVisaTransactionType[])Enum.GetValues(typeof(FeesConstants.FessmVisaTransactionType)))
                {
                    mVisaEnumList.Add((int)n);
                }

                foreach (var n in (FeesConstants.FeesSMSType[])Enum.GetValues(typeof(FeesConstants.FeesSMSType)))
                {
                    otherEnumList.Add((int)n);
                }

                foreach (var n in (FeesConstants.FessMeezaTransactionType[])Enum.GetValues(typeof(FeesConstants.FessMeezaTransactionType)))
                {
                    meezaEnumList.Add((int)n);
                }
                #endregion
                #region Filtering
                // Fees are split by TypeValue. A value found in none of the enums appears in no
                // channel, and a value found in several enums appears in each of those channels.
                model.POSChannel = new List<FeesViewModel>();
                model.POSChannel = items.Where(s => posEnumList.Contains(s.TypeValue)).ToList();

                model.TahweelChannel = new List<FeesViewModel>();
                model.TahweelChannel = items.Where(s => tahweelEnumList.Contains(s.TypeValue)).ToList();

                model.MeezaChannel = new List<FeesViewModel>();
                model.MeezaChannel = items.Where(s => meezaEnumList.Contains(s.TypeValue)).ToList();

                model.mVisaChannel = new List<FeesViewModel>();
                model.mVisaChannel = items.Where(s => mVisaEnumList.Contains(s.TypeValue)).ToList();

                model.Others = new List<FeesViewModel>();
                model.Others = items.Where(s => otherEnumList.Contains(s.TypeValue)).ToList();
                #endregion

                model.DecimalFraction = decimalFraction;

            }
            // Ajax requests get only the _TransactionsViewAll grid partial; other requests get the
            // full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_TransactionsViewAll", model);
            }

            return View(model);
        }
        public ActionResult Subscription(FeesSubscriptionDataModel model)
        {
            // Bank selection works as in Transactions, but this loads category 1. Unlike
            // Transactions, DecimalFraction is always set, to 2 when there are no fees.
            if (model.BankId == 0)
            {
                model = new FeesSubscriptionDataModel();
                model.BankId = CurrentUser.Profile.BankId ?? 0;
            }

            var list = new List<Lookup>();
            var merchants = new List<Merchant>();

            int tempDecimalFraction = 2;
            #region Search Filter Bank List
            var req = new FetchLookupReq { Entity = LookupEntities.Bank };
            var response = SecureExecute(LookupManagementHelper.Instance.GetLookup, req);

            if (response != null)
            {
                list = response.Lookup;
            }


            var bankList = new SelectList(list, "Value", "DisplayName").ToList();
            bankList = bankList.OrderBy(b => b.Text).ToList();
            model.BankList = bankList;
            #endregion

            if (model.BankId == 0)
            {
                model.BankId = Convert.ToInt32(bankList.FirstOrDefault().Value);
            }

            var items = FetchData(1, model.BankId, ref tempDecimalFraction); // 1 for Subscription Fees

            model.DecimalFraction = tempDecimalFraction;

            #region Filtering
            // The list starts empty, so the view gets a list even when no fees exist.
            model.SubscriptionChannel = new List<FeesViewModel>();
            if (items != null && items.Any())
            {
                model.SubscriptionChannel = items;
            }
            #endregion

            if (Request.IsAjaxRequest())
            {
                return PartialView("_SubscriptionViewAll", model);
            }

            return View(model);
        }

        #region Edit Fees

        /// <summary>
        /// action to Edit Fees records
        /// </summary>
        /// <returns>Partial view to update fees records</returns>
        public ActionResult EditFees(long editID, long bankId)
        {
            // For bank users, their own bank replaces the bankId argument. Only users without a
            // bank use the argument, and they query with IsSystem true.
            long BankId = CurrentUser.Profile.BankId != null ? CurrentUser.Profile.BankId.GetValueOrDefault() : bankId;
            var Response = SecureExecute(TransactionManagementHelper.Instance.FetchFees, new FetchFeesReq
            {
                Id = editID,
                BankId = BankId,
                IsSystem = CurrentUser.Profile.BankId != null ? false : true

            });

            // A missing fee raises DataNotFoundException instead of rendering an empty editor.
            // When several fees match, the first one is edited.
            if (Response.ListFees == null || !Response.ListFees.Any())
            {
                throw new DataNotFoundException();
            }

            var viewModel = new EditFeesDataModel();

            viewModel.DecimalFraction = Response.DecimalFraction;

            viewModel.BankId = BankId;
            viewModel.FeesData = Response.ListFees.First();

            // The readable name is the enum member's name with underscores turned into spaces, so
            // a member A_B reads "A B". A Type in neither category leaves FeesTypeName unset.
            if (viewModel.FeesData.Type == (int)FeesConstants.FeesCategoryType.Subscription_Fees)
            {
                viewModel.FeesTypeName = ((FeesConstants.FessSubscriptionType)viewModel.FeesData.TypeValue).ToString().Replace("_", " ");
            }
            else if (viewModel.FeesData.Type == (int)FeesConstants.FeesCategoryType.Transaction_Fees)
            {
                viewModel.FeesTypeName = ((FeesConstants.FessPosTransactionType)viewModel.FeesData.TypeValue).ToString().Replace("_", " ");
                // Casting a number to an enum that does not define it gives a name made of just
                // the digits; for example, a TypeValue of 7 missing from the POS enum yields "7".
                // A name equal to TypeValue.ToString() therefore means "not found here", and the
                // next enum is tried in the order POS, mVisa, Tahweel, Meeza. If none of them
                // defines the value, the name stays as the digits.
                if (viewModel.FeesTypeName == viewModel.FeesData.TypeValue.ToString())
                {
                    viewModel.FeesTypeName = ((FeesConstants.FessmVisaTransactionType)viewModel.FeesData.TypeValue).ToString().Replace("_", " ");
                    if (viewModel.FeesTypeName == viewModel.FeesData.TypeValue.ToString())
                    {
                        viewModel.FeesTypeName = ((FeesConstants.FessTahweelTransactionType)viewModel.FeesData.TypeValue).ToString().Replace("_", " ");
                    }
                    if (viewModel.FeesTypeName == viewModel.FeesData.TypeValue.ToString())
                    {
                        viewModel.FeesTypeName = ((FeesConstants.FessMeezaTransactionType)viewModel.FeesData.TypeValue).ToString().Replace("_", " ");
                    }
                }
            }
            return PartialView(viewModel);
        }

        /// <summary>
        /// action to update Fees records
        /// </summary>
        /// <returns>JavaScript to refresh the page</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveFees(EditFeesDataModel model)
        {
            // As in EditFees, a bank user's own bank replaces the posted BankId.
            long BankId = CurrentUser.Profile.BankId != null ? CurrentUser.Profile.BankId.GetValueOrDefault() : model.BankId;

            // validation of the flat fee to be bigger than 0
            if (model != null && model.FeesData != null && model.FeesData.FlatFee < 0)
            {
                // Only negative flat fees are turned back, with a script that calls showError; a
                // fee of zero passes.
                return JavaScript("showError(\"Error\", \"FlatFee should bigger than 0\");");
            }
            // validation of the fee id which is exist in DB
            if (!(model != null && model.FeesData != null && model.FeesData.Id > 0))
            {
                // Only fees with a positive Id are updated. Anything else, including a null model,
                // raises DataNotFoundException.
                throw new DataNotFoundException();
            }

            // The fee is stamped with the resolved bank, so a bank user's update carries their own
            // bank rather than the one the form posted.
            model.FeesData.BankId = BankId;

            UpdateFeesRes Response = SecureExecute(TransactionManagementHelper.Instance.UpdateFees, new UpdateFeesReq
            {
                Fees = model.FeesData
            });
            // The reply is a script that clicks btnSearch, re-running the search on the page that
            // opened the editor.
            return JavaScript("document.getElementById('btnSearch').click();");
        }

        #endregion
        #endregion

    }
}
