/*
 * Backs the portal's transaction screens: AJAX dropdown lookups, the transaction detail popup, the
 * stored-value merchant withdrawal form, and the settlement report download. Almost every action
 * scopes its data by the signed-in user. The user type picks which lookup filter applies, and the
 * profile's bank id limits merchants, balances and report file names. Amounts come back from the
 * helpers in minor units and are converted with the response's decimal fraction before display.
 * The withdrawal flow runs in a fixed order: the GET action fills the merchant combo,
 * GetMerchantBalance feeds the form by AJAX, and the POST action ends on a success or error view.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.ConfParamaterMessages;
using Common.Message.MerchantMessages;
using Common.Message.TransactionMessages;
using CommunicationHelper;
using CTMS.Constants;
using CTMS.Helper.HtmlHelpers;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.Utilities;
using Portal.Base;
using Portal.Models;
using Portal.ViewModels;
using LookupMessages = Common.Message.LookupMessages;
using MerchantMessages = Common.Message.MerchantMessages;
using TransactionMessages = Common.Message.TransactionMessages;

#endregion

namespace Portal.Controllers
{
    public partial class TransactionsController : BaseController
    {
        #region Async lists

        /// <summary>
        /// Returns the current merchant's terminals matching searchTxt as dropdown items, wrapped
        /// as { Result, Value } and always with Result true, even when no terminal matches.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        [AuthorizeRolesAttribute(UserType.Merchant, UserType.AggregatorMerchantAdmin, UserType.AggregatorAccountAdmin, UserType.Bank,
        UserType.Terminal, UserType.MerchantBranch, UserType.MerchantSupervisor, UserType.BankHelpDesk, UserType.BankAuditor, UserType.AccountingAdmin,UserType.BankFinancial)]
        public ActionResult GetMerchantTerminalsForSearch(int? merchantRefId,string searchTxt)
        {
            // Both tests are needed because a null int? compares false with <= 0. A missing or
            // non-positive id falls back to the user's own merchant, which becomes 0 when the user
            // has none.
            if (merchantRefId <= 0 || !merchantRefId.HasValue)
                merchantRefId = CurrentUser.MerchantRefID.GetValueOrDefault();

            var terminalsList = new List<SelectListItem>();
            var terminals = new List<Lookup>();
            // The user type decides the extra filter. Merchant and aggregator admins filter only
            // by merchant, branch users add their branch id, and every other type adds the
            // profile's bank id.
            if (CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin
        || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)

            {
                // The positional arguments of the three calls match except the bank id in second
                // place and the branch id in last place. Keep them aligned when editing one
                // branch.
                terminals = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.MerchantTerminal, null, true, false,
                    "Select...", null,  null, null, SupportChannel.NONE, merchantRefId,null, null, searchTxt, null);
            }
            else if (CurrentUser.UserType == SystemUserType.MerchantBranch)
            {
                terminals = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.MerchantTerminal, null, true, false,
                    "Select...", null, null, null, SupportChannel.NONE, merchantRefId, null, null, searchTxt, CurrentUser.MerchantBranchId);
            }
            else
            {
                terminals = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.MerchantTerminal, CurrentUser.Profile.BankId.GetValueOrDefault(),
                    true, false, "Select...", null, null, null, SupportChannel.NONE, merchantRefId, null, null, searchTxt, null);
            }
            // Lookup values become strings here, so the client receives ids as text.
            terminalsList = terminals.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();

            var itemsWithDefValue = new
            {
                Result = true,
                Value = terminalsList
            };

            // Data is already a JSON string, so the response body is a JSON-encoded string that
            // the client must parse a second time. MaxJsonLength is raised so long terminal lists
            // are not rejected.
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(itemsWithDefValue),
                MaxJsonLength = Int32.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Lists the sub-merchants of one merchant as dropdown items. Result is false when the id
        /// is invalid or the lookup returns nothing, so the client can hide or disable the control.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        [AuthorizeRolesAttribute(UserType.Merchant, UserType.AggregatorMerchantAdmin, UserType.AggregatorAccountAdmin, UserType.Bank,
        UserType.Terminal, UserType.MerchantBranch, UserType.MerchantSupervisor, UserType.BankHelpDesk, UserType.BankAuditor, UserType.AccountingAdmin,UserType.BankFinancial)]
        public ActionResult GetSubMerchantsForSearch(int merchantRefId)
        {
            bool result = false;
            List<SelectListItem> terminalsList = new List<SelectListItem>();

            // A zero or negative id returns an empty list with Result false without calling the
            // lookup service.
            if (merchantRefId <= 0)
            {
                var emptyItems = new
                {
                    Result = result,
                    Value = terminalsList
                };

                return new JsonResult
                {

                    Data = JsonConvert.SerializeObject(emptyItems),
                    MaxJsonLength = Int32.MaxValue,
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }


            var req = new LookupMessages.FetchLookupReq
            {
                Entity = LookupEntities.SubMerchant,
                MerchantRefId = merchantRefId
            };

            var terminalsMsg = SecureExecute(LookupManagementHelper.Instance.GetLookup, req);
            // A null or empty lookup leaves the empty list and Result false. Result becomes true
            // only when at least one sub-merchant came back.
            if (terminalsMsg.Lookup != null && terminalsMsg.Lookup.Any())
            {
                terminalsList = terminalsMsg.Lookup.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() });
                result = true;
            }

            var itemsWithDefValue = new
            {
                Result = result,
                Value = terminalsList
            };

            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(itemsWithDefValue),
                MaxJsonLength = Int32.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        #endregion Async lists

        /// <summary>
        /// Builds the detail partial for one transaction. A non-positive id or a null response ends
        /// in DataNotFoundException rather than an empty view.
        /// </summary>
        [AuthorizeRolesAttribute(UserType.Merchant, UserType.AggregatorMerchantAdmin, UserType.AggregatorAccountAdmin, UserType.Bank,
        UserType.Terminal, UserType.MerchantBranch, UserType.MerchantSupervisor, UserType.BankHelpDesk, UserType.BankAuditor, UserType.AccountingAdmin,UserType.BankFinancial)]
        public ActionResult ShowDetails(long tid)
        {
            var viewModel = new TransactionViewModel();

            if (tid > 0)
            {
                var resp = SecureExecute(TransactionManagementHelper.Instance.GetTransaction, new TransactionMessages.FetchTransactionReq
                {
                    TransactionId = tid
                });
                // check security of returned object
                if (resp != null)
                {
                    // The data-authorization check runs before anything is copied into the model,
                    // using the bank, merchant, branch and terminal that own the transaction.
                    CheckDataAuth(resp.BankId, resp.Transaction.MerchantRefId, resp.MerchantBranchId, resp.Transaction.TerminalNodeId);

                    if (resp.Transaction != null)
                    {
                        viewModel.Transaction = resp.Transaction;
                        viewModel.Type = resp.TransactionTypeName;
                        viewModel.InstallmentCampaign = resp.Transaction.InstallCampaign;
                    }
                    viewModel.TxnMessageFormat = resp.TransactionMessageFormat;
                    viewModel.EnableMultiRefund = resp.EnableMultiRefund;
                    viewModel.HostName = resp.HostName;
                    viewModel.TerminalTypeName = resp.TerminalTypeName;
                    viewModel.TransactionMethod = resp.TransactionMethod;
                    viewModel.MerchantName = resp.MerchantName;
                    viewModel.BankName = resp.BankName;
                    viewModel.BranchName = resp.BranchName;
                    viewModel.TransactionResponseCode = resp.TransactionResponseCode;
                    // A missing MDR value is shown as "0" instead of an empty field.
                    viewModel.MDRCalcValue = (resp.MDRCalcValue ?? 0).ToString();
                    viewModel.IPAddress = resp.IPAddress;

                    // TxnSource is a two-character code whose first digit is the source and second
                    // the destination type, so "31" gives TxnSource 3 and TxnDistinationType 1.
                    // Any other length leaves both unset.
                    if (!String.IsNullOrWhiteSpace(resp.TxnSource) && resp.TxnSource.Length == 2)
                    {
                        viewModel.TxnSource = Convert.ToInt32(resp.TxnSource.Substring(0, 1));
                        viewModel.TxnDistinationType = Convert.ToInt32(resp.TxnSource.Substring(1, 1));
                    }
                    viewModel.DeviceFingerprint = resp.DeviceFingerprint;
                    viewModel.OrderSource = resp.OrderSource;
                  
                    // Amount, fee and tip are summed in raw minor units and converted only for
                    // display. For example, amount 1000, fee 50 and tip 0 show the fee, show "-"
                    // for tips, and total 1050 before conversion.
                    viewModel.AmountTran = string.Format("{0} {1}", AmountConverter.FormatAmount(AmountConverter.ConvertFromPiaster((resp.Transaction.Amount ?? 0), resp.DecimalFraction), resp.DecimalFraction), resp.Transaction.Currency);
                    var totalAmountSum = (resp.Transaction.Amount ?? 0);
                    // FeeAmount and TipAmount are nullable, and a null compares false with > 0. A
                    // null or zero value therefore shows "-" and adds nothing to the total.
                    if (resp.Transaction.FeeAmount > 0)
                    {
                        viewModel.FeesAmount = string.Format("{0} {1}", AmountConverter.FormatAmount(AmountConverter.ConvertFromPiaster((resp.Transaction.FeeAmount ?? 0), resp.DecimalFraction), resp.DecimalFraction), resp.Transaction.Currency);
                        totalAmountSum += (resp.Transaction.FeeAmount ?? 0);
                    }
                    else
                        viewModel.FeesAmount = "-";

                    if (resp.Transaction.TipAmount > 0)
                    {
                        viewModel.TipsAmount = string.Format("{0} {1}", AmountConverter.FormatAmount(AmountConverter.ConvertFromPiaster((resp.Transaction.TipAmount ?? 0), resp.DecimalFraction), resp.DecimalFraction), resp.Transaction.Currency);
                        totalAmountSum += (resp.Transaction.TipAmount ?? 0);
                    }
                    else
                        viewModel.TipsAmount = "-";

                    viewModel.TotalAmountTran = string.Format("{0} {1}", AmountConverter.FormatAmount(AmountConverter.ConvertFromPiaster(totalAmountSum, resp.DecimalFraction), resp.DecimalFraction), resp.Transaction.Currency);

                    // The refund permission is computed per request for the viewer, independently
                    // of the RefundButton flag the service returns.
                    viewModel.UserCanRefund = UserCanRefund();
                    viewModel.ExtraInformation = GetExtraInformationInfoHTML(resp.Transaction.ExtraInformation);

                    viewModel.RefundButton = resp.RefundButton;
                    viewModel.RefundReason = resp.RefundReason;
                    viewModel.RefundSource = resp.RefundSource;
                    viewModel.RefundUserCreator = resp.RefundUserCreator;
                    viewModel.IsVoidEnabled = resp.IsVoidEnabled;

                    // Rendered as the partial view "_ShowDetails", so the page that hosts the
                    // popup supplies the layout.
                    return View("_ShowDetails", viewModel);
                }
            }

            throw new DataNotFoundException();
        }
        
        /// <summary>
        /// Decides whether the viewer may refund. Bank users always can, merchant and aggregator
        /// admins need the merchant's CanRefund flag, branch users need the branch's CanRefund
        /// flag, and every other user type gets false.
        /// </summary>
        public bool UserCanRefund()
        {
            bool canrefundfromterminal = false;
            bool canrefundfrommerchant = false;
            if (CurrentUser.UserType == SystemUserType.MerchantBranch)
            {
                var req = new MerchantMessages.FetchMerchantBranchReq
                {
                    MerchantBranchId = CurrentUser.MerchantBranchId,
                    FetchType = FetchMerchantBranchType.Branch
                };
                var res = SecureExecute(MerchantManagementHelper.Instance.GetMerchantBranch, req);
                // A null CanRefund on the branch counts as no permission.
                if (res.MerchantBranch.CanRefund.HasValue && res.MerchantBranch.CanRefund.Value)
                {
                    canrefundfromterminal = true;
                }
            }
            else if (CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || 
                CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
            {
                var req = new MerchantMessages.FetchMerchantReq
                {
                    MerchantRefId = CurrentUser.MerchantRefID.GetValueOrDefault()
                };
                var res = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, req);
                // A null response, merchant or CanRefund leaves the merchant flag false.
                if (res?.Merchant != null && res.Merchant.CanRefund != null)
                {
                    canrefundfrommerchant = res.Merchant.CanRefund.Value;
                }
            }
            // Each flag is only read together with the user type that set it. For a bank user,
            // neither fetch above runs.
            if (CurrentUser.UserType == SystemUserType.Bank ||
                ((CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || 
                CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin) && canrefundfrommerchant) || (CurrentUser.UserType == SystemUserType.MerchantBranch && canrefundfromterminal))
            {
                return true;
            }

            return false;
        }

        #region MerchantWithdrawal

        /// <summary>
        /// Shows the withdrawal form with a required merchant combo. The combo is limited to the
        /// user's bank and to the MerchantSVA lookup.
        /// </summary>
        [AuthorizeRolesAttribute(UserType.AccountingAdmin, UserType.BankFinancial)]
        public ActionResult MerchantWithdrawal()
        {
            var model = new MerchantWithdrawalViewModel();

            var merchants = LookupManagementHelper.Instance.GetLookup(LookupEntities.MerchantSVA, CurrentUser.Profile.BankId,
                    true, false, "Select...", null, null, null, SupportChannel.NONE, null, null, null);

            model.MerchantList = new ComboBoxModel();
            model.MerchantList.ControlId = ControlPropertyConstants.merchantRefId;
            model.MerchantList.Label = ControlPropertyConstants.Merchant;
            model.MerchantList.Items = DropDownListHelper.ConvertSelectList(merchants, null);
            model.MerchantList.IsRequired = true;
            model.MerchantList.optionLabel = "Select...";

            return View(model);
        }

        /// <summary>
        /// Performs the withdrawal: it fetches the chosen merchant for the user's bank, then asks
        /// the transaction service to withdraw TrxnAmount from that merchant's balance.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        [AuthorizeRolesAttribute(UserType.AccountingAdmin, UserType.BankFinancial)]
        public ActionResult MerchantWithdrawal(MerchantWithdrawalViewModel model)
        {
            // A missing merchantRefID is sent as 0, and the bank id limits the fetch to the
            // current user's bank.
            var merchantResp = MerchantManagementHelper.Instance.GetMerchant(new MerchantMessages.FetchMerchantReq
            {
                MerchantRefId = (int)model.merchantRefID.GetValueOrDefault(),
                CurrentUserId = CurrentUser.Profile.UserId,
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault()
            });

            // A null merchant response renders the error view before any withdrawal is requested.
            if (merchantResp == null)
            {
                ModelState.AddModelError("Error", "Invalid Request");
                return View("MerchantWithdrawalError");
            }

            // The amount is passed exactly as entered, with no conversion to minor units here, and
            // the settlement date is the server's local time.
            var response = TransactionManagementHelper.Instance.MerchantSVAWithdrawal(new TransactionMessages.MerchantWithdrawalAMSReq()
            {
                AMSTransactionAmount = model.TrxnAmount,
                Merchant = merchantResp.Merchant,
                CurrentUserId = CurrentUser.Profile.UserId,
                SettlementDate = DateTime.Now
            });

            // Any status other than Success renders the error view. The ModelState error is added,
            // but the view is reached by name rather than by redisplaying the form.
            if (response.Success != SuccessEnum.Success)
            {
                ModelState.AddModelError("Error", "Invalid Request");
                return View("MerchantWithdrawalError");
            }

            return View("MerchantWithdrawalSuccess");

        }

        [AuthorizeRolesAttribute(UserType.AccountingAdmin, UserType.BankFinancial)]
        public ActionResult MerchantWithdrawalError()
        {
            return View();
        }

        [AuthorizeRolesAttribute(UserType.AccountingAdmin, UserType.BankFinancial)]
        public ActionResult MerchantWithdrawalSuccess()
        {
            return View();
        }

        /// <summary>
        /// Feeds the withdrawal form's balance display over AJAX and reports a failure as Success
        /// false with balance 0.
        /// </summary>
        [HttpPost]
        [AuthorizeRolesAttribute(UserType.AccountingAdmin, UserType.BankFinancial)]
        public ActionResult GetMerchantBalance(long merchantRefID)
        {
            var req = new TransactionMessages.FetchMerchantBalanceReq
            {
                MerchantRefId = merchantRefID,
                BankId = CurrentUser.Profile.BankId.GetValueOrDefault()
            };
            var result = TransactionManagementHelper.Instance.FetchMerchantBalance(req);
            if (result != null && result.Success == SuccessEnum.Success)
            {
                // Two forms of the balance are returned: a number for calculations and a string
                // for display. With DecimalFraction 2 the format is "N2", so 1234.5 becomes
                // "1,234.50" under a culture that uses comma grouping.
                return Json(new
                {
                    Success = true,
                    MerchantBalance = AmountConverter.ConvertFromPiaster(result.MerchantBalance, result.DecimalFraction),
                    MerchantBalanceS = AmountConverter.ConvertFromPiaster(result.MerchantBalance, result.DecimalFraction).ToString($"N{result.DecimalFraction}")
                }, JsonRequestBehavior.AllowGet);
            }
            return Json(new
            {
                Success = false,
                MerchantBalance = 0
            }, JsonRequestBehavior.AllowGet);
        }

        #endregion MerchantWithdrawal

        #region MerchantSettlementReport

        /// <summary>
        /// Streams a stored settlement report by name. Every failure path, including an exception,
        /// ends on the FileNotFound view.
        /// </summary>
        [AuthorizeRolesAttribute(UserType.AccountingAdmin, UserType.BankFinancial, UserType.Admin)]
        public ActionResult DownloadSettlementReport(string fileName)
        {
            try
            {
                string reportPath = string.Empty;
                // Path.GetFileName drops any directory part, so only a bare name is joined to the
                // configured folder.
                var file = Path.GetFileName(fileName);
                var fileformat = true;
                // Users with a bank id only get files whose names begin with that id's digits.
                // Users without one skip this check entirely.
                if (CurrentUser.Profile.BankId.HasValue)
                {
                    var userbankid = CurrentUser.Profile.BankId.GetValueOrDefault().ToString();
                    // A name shorter than the bank id makes Substring throw, which the catch turns
                    // into the FileNotFound view.
                    fileformat = file.Substring(0, userbankid.Length) == userbankid;
                }

                if (fileformat)
                {
                    // The folder comes from the configuration parameter for manual settlement
                    // reports. Only the first matching row is requested and used.
                    var cpReq = new SearchConfParamReq();
                    cpReq.ParamKey = ConfParameterConstants.PathToSaveManualSettlementReports;
                    cpReq.SystemConfig = true;
                    cpReq.DisplayLength = 1;
                    cpReq.DisplayStart = 0;
                    var cpRes = SecureExecute(ConfParamaterManagementHelper.Instance.SearchConfParamater, cpReq);
                    if (cpRes != null && cpRes.ConfParams != null && cpRes.ConfParams.Any())
                    {
                        reportPath = Path.Combine(cpRes.ConfParams[0].ParamValue, file);
                        if (System.IO.File.Exists(reportPath))
                        {
                            byte[] fileBytes = System.IO.File.ReadAllBytes(reportPath);
                            // The octet-stream type makes the browser download the file under its
                            // bare name.
                            return File(fileBytes, "application/octet-stream", file);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return View("FileNotFound");
        }

        /// <summary>
        /// Shows the settlement page after FillMerchantSettlementLookups populates the model's
        /// lookup lists. Unlike the download, this page is also open to bank users.
        /// </summary>
        [AuthorizeRolesAttribute(UserType.AccountingAdmin, UserType.BankFinancial, UserType.Admin,UserType.Bank)]
        public ActionResult MerchantSettlement()
        {
            var model = new MerchantSettlementViewModel();
            FillMerchantSettlementLookups(model);

            return View(model);
        }

        #endregion MerchantSettlementReport
    }
}
