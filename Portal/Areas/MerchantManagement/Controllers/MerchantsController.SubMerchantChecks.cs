/*
 * Controller actions behind the merchant setup screens that answer small checks, mostly as JSON.
 * Each builds a request message and sends it through SecureExecute or a helper's singleton
 * Instance, then reads the response into a JSON object whose field names the client relies on.
 * CurrentUser.Profile.BankId acts as a fallback or an override for the bank. Two actions report
 * whether the BACC popup applies, and it applies only when PortalResource.Environment names
 * Production. Each action stands alone, so no call order is needed.
 */
#region Imports
using System;
using System.Linq;
using System.Web.Mvc;
using Portal.Base;
using CommunicationHelper;
using Common.Message.MerchantMessages;
using MerchantMessages = Common.Message.MerchantMessages;
using Framework.Definitions;
using Common.Message;
using Common.DbPropertyLayer;
using CTMS.Constants;
using Common.Message.TransactionMessages;
using Common.Constants;
using Portal.Models;
using System.Collections.Generic;
using SOLRANEX.Utilities;
using Resources;
using Portal.ViewModels;
using Common.Message.UserMessages;
using System.Transactions;
using LookupMessages = Common.Message.LookupMessages;
using TransactionMessages = Common.Message.TransactionMessages;
#endregion Imports
namespace Portal.Areas.MerchantManagement.Controllers
{
    // ReSharper disable once CheckNamespace
    public partial class MerchantsController : BaseController
    {
        #region Actions
        #region Post Methods
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankMDRExpTemplates(long bankId, int terminalTypeId)
        {
            // Starts empty so that a null lookup still yields a list holding just the placeholder.
            List<Lookup> lst = new List<Lookup>();
            var r1 = new LookupMessages.FetchLookupReq()
            {
                Entity = LookupEntities.BankMDRExpTemplate,
                BankId = bankId,
                TerminalTypeId = terminalTypeId
            };
            LookupMessages.FetchLookupRes res1 = SecureExecute(LookupManagementHelper.Instance.GetLookup, r1);
            if (res1.Lookup != null)
            {
                lst = res1.Lookup.OrderBy(x => x.DisplayName).ToList();
            }
            // Inserted after sorting so the "Select..." entry stays first; its empty Value marks
            // that no template is chosen.
            lst.Insert(0, new Lookup
            {
                DisplayName = "Select...",
                Value = ""
            });
            // The SelectList reads the Value and DisplayName properties of each Lookup, and it is
            // serialized as the JSON body.
            SelectList sl = new SelectList(lst, "Value", "DisplayName");
            return Json(sl, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Thin wrapper that returns the SecureExecute response unchanged.
        /// </summary>
        private MerchantMessages.FetchMerchantMDRTemplateRes FetchMerchantMDRTemplate(MerchantMessages.FetchMerchantMDRTemplateReq paramReq)
        {
            MerchantMessages.FetchMerchantMDRTemplateRes response = SecureExecute(MerchantManagementHelper.Instance.FetchMerchantMDRTemplate, paramReq);
            return response;
        }
        [HttpPost]

        public ActionResult MDRExpTemplateChange(long? merchantSettlementId, long? bankMDRTemplateId, long? bankId, int? terminalTypeId, bool forceUpdate = false)
        {
            // A null bankId becomes the user's profile bank, or 0 when the profile has none.
            if(bankId == null)
                bankId = CurrentUser.Profile.BankId ?? 0;
            // Null ids become 0 so the request always carries a value; terminalTypeId stays
            // nullable and is passed as given.
            bankMDRTemplateId = bankMDRTemplateId ?? 0;
            merchantSettlementId = merchantSettlementId ?? 0;
            var merchantReq = new MerchantMessages.FetchMerchantMDRTemplateReq
            {
                MerchantSettlementId = merchantSettlementId,
                BankMDRTemplateId = bankMDRTemplateId,
                TerminalTypeId = terminalTypeId
            };
            MerchantMessages.FetchMerchantMDRTemplateRes MDRTemplateRes = FetchMerchantMDRTemplate(merchantReq);
            // status is true only for SuccessEnum.Successful, but template and mdrs are sent in
            // every case, so the client should check status first.
            return Json(new { status = MDRTemplateRes.Success == SuccessEnum.Successful, template = MDRTemplateRes.MerchantMDRExpTemplate, mdrs = MDRTemplateRes.MerchantMDRExceptional });
        }
        #region Merchant decisionmaker gride actions
        /// <summary>
        /// Removes every TempData entry except PortalConstants.RequestFromPipeline, so that one
        /// marker survives the cleanup.
        /// </summary>
        public void CleanTempDataWithoutApproval()
        {
            // The keys are copied to a list first because removing entries while enumerating
            // TempData itself would change the collection mid-loop.
            var keyList = TempData.Where(s => s.Key != PortalConstants.RequestFromPipeline).Select(s => s.Key).ToList();
            foreach (var key in keyList)
            {
                TempData.Remove(key);
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckChangeMerchantAccType(long? merchantRefId, long? bankId)
        {
            // Worked out before any lookup so that all three responses carry the same flag.
            var showBACCPopup = PortalResource.Environment == EnvironmentName.Production.ToString();
            if (merchantRefId.HasValue)
            {
                // The profile bank takes precedence over the posted bankId, which is used only
                // when the profile has none; when both are null the id is 0.
                var fetchBalanceReq = new TransactionMessages.FetchMerchantBalanceReq
                {
                    MerchantRefId = merchantRefId.GetValueOrDefault(),
                    BankId = CurrentUser.Profile.BankId != null ? CurrentUser.Profile.BankId.GetValueOrDefault() : bankId.GetValueOrDefault()
                };


                // Called directly rather than through SecureExecute, so the response is checked
                // for null before use.
                var fetchBalanceRes = TransactionManagementHelper.Instance.FetchMerchantBalance(fetchBalanceReq);
                if (fetchBalanceRes != null && fetchBalanceRes.Success == SuccessEnum.Successful)
                {
                    // showPopup is true only for a balance of exactly zero: a balance of 0 gives
                    // true and 12.5 gives false.
                    return Json(new
                    {
                        status = true,
                        showPopup = fetchBalanceRes.MerchantBalance == 0,
                        showBACCPopup
                    }, JsonRequestBehavior.AllowGet);
                }

                // Reached when the balance call fails or returns nothing.
                return Json(new
                {
                    status = false,
                    showPopup = false,
                    showBACCPopup
                }, JsonRequestBehavior.AllowGet);
            }

            // Reached when no merchantRefId was posted.
            return Json(new
            {
                status = false,
                showPopup = false,
                showBACCPopup
            }, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public ActionResult CheckBACCIsRequired()
        {
            var showBACCPopup = PortalResource.Environment == EnvironmentName.Production.ToString();

            return Json(new
            {
                status = true,
                showPopup = showBACCPopup
            }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Defaults are checkSubMerchantCount true and aggregatorPspId null. They change only when
        /// the merchant is found with an AggregatorId, which turns the count check off and returns
        /// that id. A null or 0 merchantRefId keeps the defaults.
        /// </summary>
        public ActionResult CheckTerminalCountForSubMerchantAggregator(int? merchantRefId)
        {
            int? aggregatorPspId = null;
            var checkSubMerchantCount = true;
            if (merchantRefId.HasValue && merchantRefId.Value > 0)
            {
                MerchantMessages.FetchMerchantReq req2 = new MerchantMessages.FetchMerchantReq
                {
                    MerchantRefId = merchantRefId.GetValueOrDefault()
                };
                MerchantMessages.FetchMerchantRes merchantRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, req2);
                if (merchantRes.Merchant != null)
                {
                    if (merchantRes.Merchant.AggregatorId != null)
                    {
                        checkSubMerchantCount = false;
                        aggregatorPspId = merchantRes.Merchant.AggregatorId.GetValueOrDefault();
                    }
                }
            }
            return Json(new
            {
                status = true,
                checkSubMerchantCount,
                aggregatorPspId
            }, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetMerchantLimitForAggregatorSubMerchant(int? merchantRefId)
        {
            // Stays true only in the branch where the merchant is found; every other path returns
            // false.
            var isValidateSubMerchant = true;
            if (merchantRefId.HasValue && merchantRefId.Value > 0)
            {
                MerchantMessages.FetchMerchantReq req2 = new MerchantMessages.FetchMerchantReq
                {
                    MerchantRefId = merchantRefId.GetValueOrDefault()
                };
                MerchantMessages.FetchMerchantRes merchantRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, req2);
                if (merchantRes.Merchant != null)
                {
                    // All limits default to zero, so a merchant with no transaction limit record
                    // still returns every field. subMerchantLimit5 is nullable because
                    // MaxLimitForAggregator is.
                    var subMerchantLimit1 = (decimal)0;
                    var subMerchantLimit2 = (decimal)0;
                    var subMerchantLimit3 = (decimal)0;
                    var subMerchantLimit4 = (decimal)0;
                    var subMerchantLimit6 = 0;
                    var subMerchantLimit5 = (decimal?)0;
                    if (merchantRes.MerchantTransactionLimit != null)
                    {
                        subMerchantLimit1 = merchantRes.MerchantTransactionLimit.MinTxnAmount;
                        subMerchantLimit2 = merchantRes.MerchantTransactionLimit.MaxTxnLimit;
                        subMerchantLimit3 = merchantRes.MerchantTransactionLimit.DailyLimitAmount;
                        subMerchantLimit4 = merchantRes.MerchantTransactionLimit.MonthlyLimitAmount;
                        subMerchantLimit6 = merchantRes.MerchantTransactionLimit.MaxTxnCountDay;
                        subMerchantLimit5 = merchantRes.MerchantTransactionLimit.MaxLimitForAggregator;
                    }
                    // The nested names, numbered 1 to 6, become the JSON keys the client reads.
                    // Limit6 holds the daily transaction count and limit5 the aggregator maximum.
                    return Json(new
                    {
                        status = true,
                        isValidateSubMerchant,
                        subMerchantLimit = new{ subMerchantLimit1, subMerchantLimit2, subMerchantLimit3, subMerchantLimit4, subMerchantLimit6, subMerchantLimit5 }
                    }, JsonRequestBehavior.AllowGet);
                }
            }
            // status remains true here; the client tells the cases apart by isValidateSubMerchant
            // being false.
            return Json(new
            {
                status = true,
                isValidateSubMerchant = false
            }, JsonRequestBehavior.AllowGet);
        }
        //Validate SubMerchants
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ValidateSubMerchants(int merchantRefId, int parentmerchantRefId)
        {
            // Fetches the proposed parent and fails validation when that parent's own
            // MerchantParentId is merchantRefId. For example, with merchantRefId 5 and parent 9,
            // status is false if merchant 9 has parent 5. A missing parent leaves status true.
            bool? subMerchantValidation = true;
            MerchantMessages.FetchMerchantReq req2 = new MerchantMessages.FetchMerchantReq
            {
                MerchantRefId = Convert.ToInt32(parentmerchantRefId)
            };
            MerchantMessages.FetchMerchantRes merchantRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, req2);
            if (merchantRes != null && merchantRes.Merchant != null)
            {
                if (merchantRes.Merchant.MerchantParentId == merchantRefId)
                    subMerchantValidation = false;
            }
            return Json(new
            {
                status = subMerchantValidation
            }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Limited to the BankMerchantsAdministrator role.
        /// </summary>
        [AuthorizeRoles(LookUpLibrary.UserRoles.BankMerchantsAdministrator)]
        public ActionResult BulkMerchantUpload(BulkMerchantUploadViewModel model)
        {
            // Only users without a bank on their profile get a bank picker; bank-bound users get
            // the model back as posted.
            if (!CurrentUser.Profile.BankId.HasValue)
            {
                var req1 = new LookupMessages.FetchLookupReq
                {
                    Entity = LookupEntities.Bank
                };
                var res1 = SecureExecute(LookupManagementHelper.Instance.GetLookup, req1);
                model.BankList = new SelectList(res1.Lookup, "Value", "DisplayName").ToList();
                // Sorted by display text before the placeholder is added, so "Select..." with
                // Value "0" stays first and starts out selected.
                model.BankList = model.BankList.OrderBy(b => b.Text).ToList();
                model.BankList.Insert(0, new SelectListItem
                {
                    Text = "Select...",
                    Value = "0",
                    Selected = true

                });
            }
            // Renders the _FileUpload partial rather than a full page.
            return PartialView("_FileUpload", model);
        }
        #endregion
        #endregion Post Methods
        #endregion
    }
}
