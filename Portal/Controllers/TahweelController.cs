/*
 * An admin-only controller for Tahweel and Meeza Digital operations: showing NPS login status,
 * unregistering a merchant mobile, sending deposits, triggering an NPS login and sending a force
 * advice. Each POST action copies form fields into a request message, sends it through
 * SecureExecute to a singleton management helper, and puts the first error or a success text into
 * ViewBag or TempData for the view. The bank and scheme dropdowns are filled by FillLookUps on
 * both GET and POST. GetBankSchemes returns schemes as JSON for a chosen bank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using CommunicationHelper;
using Portal.Base;
using Portal.Models.AdminModels;
using Portal.ViewModels;
using Common.Message;
using Common.Message.LookupMessages;
using Common.Message.SysPrefrencesMessages;
using Common.Message.TahweelMessages;
using Framework.Definitions;
using Common.Constants;

namespace Portal.Controllers
{
    /// <summary>
    /// Every action here needs the Admin role, including the JSON endpoint GetBankSchemes.
    /// </summary>
    [Authorize(Roles = "Admin")]
    public class TahweelController : BaseController
    {
        public ActionResult Index()
        {
            SystemModeViewModel viewModel = new SystemModeViewModel();

            // When the helper gives no response, IsLoggedIn keeps its default value on the view
            // model.
            GetNPSLoggedinStatusRes npsLogInRes = this.SecureExecute<GetNPSLoggedinStatusReq, GetNPSLoggedinStatusRes>(NPSManagementHelper.Instance.DoGetNPSLoggedinStatus, new GetNPSLoggedinStatusReq());

            if (npsLogInRes != null)
            {
                viewModel.IsLoggedIn = npsLogInRes.IsLoggedIn;
            }

            return View(viewModel);
        }

        #region UnregisterMerchant
        public ActionResult UnregisterMerchant()
        {
            UnregisterMerchantViewModel model = new UnregisterMerchantViewModel();

            FillLookUps(model);

            return View(model);
        }

        /// <summary>
        /// The mobile number has every "+2" removed, so "+201012345678" becomes "01012345678".
        /// Replace removes all matches anywhere in the string, not only a leading one.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UnregisterMerchant(UnregisterMerchantViewModel model)
        {
            if (!string.IsNullOrWhiteSpace(model.MobileNumber))
            {
                //Remove +2 if entered. Need to be with 01xxxxxxxxx
                model.MobileNumber = model.MobileNumber.Replace("+2", string.Empty);
            }

            UnregisterMobileReq request = new UnregisterMobileReq()
            {
                BankId = model.BankId,
                MobileNumber = model.MobileNumber,
                TahweelSchemeId = model.TahweelSchemeId
            };

            UnregisterMobileRes response = this.SecureExecute<UnregisterMobileReq, UnregisterMobileRes>(MerchantManagementHelper.Instance.UnRegisterMobile, request);

            // Only the first entry of Errors is shown, even when the response has more than one.
            if (response.Success == SuccessEnum.Failure)
            {
                ViewBag.Error = response.Errors[0];
            }
            else
            {
                ViewBag.Success = "Merchant account has been unregistered from Meeza Digital";
            }

            // The lookups are rebuilt after posting because the bank and scheme select lists are
            // not part of the posted form. Without this, the view would redisplay with empty
            // dropdowns.
            FillLookUps(model);

            return View(model);
        }

        /// <summary>
        /// Banks are loaded first so that a missing BankId can default to the first bank before
        /// schemes are requested for it. A null bank response leaves an empty list.
        /// </summary>
        void FillLookUps(UnregisterMerchantViewModel model)
        {
            List<Lookup> bankList = new List<Lookup>();

            FetchLookupReq bankRequest = new FetchLookupReq()
            {
                Entity = LookupEntities.Banks,
            };

            FetchLookupRes bankResponse = this.SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, bankRequest);

            if (bankResponse != null)
            {
                bankList = bankResponse.Lookup;
            }

            model.BankList = new SelectList(bankList, "Value", "DisplayName");


            //Get selected bank Id, if empty, get it from first bank on the list.

            if (model.BankId <= 0)
            {
                if (bankResponse != null)
                {
                    // This runs only when no bank was chosen (BankId of zero or less). If the bank
                    // lookup is empty, BankId keeps its value and the scheme query below is sent
                    // with it unchanged.
                    Lookup firstBank = bankResponse.Lookup.FirstOrDefault();

                    if (firstBank != null)
                    {
                        model.BankId = Convert.ToInt64(firstBank.Value);
                    }
                }
            }

            long bankId = Convert.ToInt64(model.BankId);

            FetchLookupReq schemeRequest = new FetchLookupReq()
            {
                Entity = LookupEntities.TahweelSchemeDetails,
                BankId = bankId
            };

            // Schemes are filtered by the bank chosen above. A null response gives an empty scheme
            // dropdown.
            FetchLookupRes schemeResponse = this.SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, schemeRequest);

            List<Lookup> tahweelSchemeList = new List<Lookup>();

            if (schemeResponse != null)
            {
                tahweelSchemeList = schemeResponse.Lookup;
            }

            SelectList tahweelSchemeSelectList = new SelectList(tahweelSchemeList, "Value", "DisplayName");

            model.TahweelSchemeList = tahweelSchemeSelectList;
        }
        #endregion

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankSchemes(long bankId)
        {
            List<SelectListItem> jsonObject = new List<SelectListItem>();
            bool isSuccessful = false;


            //Fill List of Schemes
            var request = new FetchLookupReq()
            {
                Entity = LookupEntities.TahweelSchemeDetails,
                BankId = bankId
            };

            // This call passes the entity and bank id straight to the lookup helper without
            // SecureExecute. The FetchLookupReq built above is not passed to it.
            var schemesList = LookupManagementHelper.Instance.GetLookup(LookupEntities.TahweelSchemeDetails, bankId);

            if (schemesList != null)
            {
                // Each lookup is mapped to a SelectListItem, so the client can rebuild the scheme
                // dropdown when the bank changes.
                jsonObject = schemesList.ConvertAll(x =>
                {
                    return new SelectListItem()
                    {
                        Text = x.DisplayName,
                        Value = x.Value.ToString(),
                    };
                });
                isSuccessful = true;
            }
            // The placeholder with an empty value goes first in every case. When the scheme list
            // is null, the JSON holds only this item and issuccessful is false.
            jsonObject.Insert(0, new SelectListItem() { Text = "Select a scheme.....", Value = "" });
            return Json(new { issuccessful = isSuccessful, schemesList = jsonObject }, JsonRequestBehavior.AllowGet);
        }

        #region Deposit
        public ActionResult Deposit()
        {
            var model = new DepositViewModel();

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Deposit(DepositViewModel model)
        {
            // The amount must be present and at least 1. A null or 0 amount returns the form with
            // "Invalid Amount" before any request is sent.
            int minimumAmount = 1;

            if (!string.IsNullOrWhiteSpace(model.SenderMobileNumber))
            {
                //Remove +2 if entered. Need to be with 01xxxxxxxxx
                model.SenderMobileNumber = model.SenderMobileNumber.Replace("+2", string.Empty);
            }

            if (!string.IsNullOrWhiteSpace(model.ReceiverMobileNumber))
            {
                //Remove +2 if entered. Need to be with 01xxxxxxxxx
                model.ReceiverMobileNumber = model.ReceiverMobileNumber.Replace("+2", string.Empty);
            }

            if (!model.Amount.HasValue || model.Amount < minimumAmount)
            {
                ViewBag.Error = "Invalid Amount";
                return View(model);
            }
            else
            {
                var request = new DepositReq()
                {
                    SenderMobileNumber = model.SenderMobileNumber,
                    ReceiverMobileNumber = model.ReceiverMobileNumber,
                    Amount = model.Amount.GetValueOrDefault()
                };


                var response = this.SecureExecute<DepositReq, DepositRes>(MerchantManagementHelper.Instance.Deposit, request);

                // A response that is neither Failure nor Success falls through and redisplays the
                // form with no message.
                if (response.Success == SuccessEnum.Failure)
                {
                    ViewBag.Error = response.Errors[0];
                }
                else if (response.Success == SuccessEnum.Success)
                {
                    // On success the message goes into TempData and the action redirects. The
                    // message survives the redirect, and refreshing the page will not post the
                    // deposit again.
                    TempData["Success"] = "Request has been successfully sent";
                    return RedirectToAction("Deposit");
                }

                return View(model);
            }

        }
        #endregion

        #region NPS Login
        [HttpPost]
        [ValidateAntiForgeryToken]
        public void NPSLogin()
        {
            var request = new NPSLoginReq()
            {

            };

            // The request has no fields set. The action returns nothing, so the caller gets an
            // empty result whatever the outcome.
            var response = this.SecureExecute<NPSLoginReq, NPSLoginRes>(NPSManagementHelper.Instance.DoNPSLogin, request);
        }
        #endregion

        #region Force Advice
        public ActionResult ForceAdvice()
        {
            var model = new ForceAdviceViewModel();

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ForceAdvice(ForceAdviceViewModel model)
        {
            // Every field is copied from the form as posted. Nothing is validated here before the
            // request is sent.
            var request = new ForceAdviceReq()
            {
                OriginalTransactionId = model.OriginalTransactionId,
                AdviceId = model.AdviceId,
                Amount = model.Amount,
                ConvenienceFee = model.ConvenienceFee,
                Tips = model.Tips,
                TransactionTypeID = model.TransactionTypeID,
                ReceiverMerchantId = model.ReceiverMerchantId,
                SenderMerchantId = model.SenderMerchantId,
                ReceiverName = model.ReceiverName,
                QRcode = model.QRcode
            };


            // The outcome reaches the view only through ViewBag.Error or ViewBag.Success, and the
            // same model is shown again.
            var response = this.SecureExecute<ForceAdviceReq, ForceAdviceRes>(MerchantManagementHelper.Instance.ForceAdvice, request);

            if (response.Success == SuccessEnum.Failure)
            {
                ViewBag.Error = response.Errors[0];
            }
            else
            {
                ViewBag.Success = "Failed!";
            }

            return View(model);
        }
        #endregion
    }
}
