/*
 * Serves the merchant screens' dropdown and autocomplete lookups as JSON and holds two private
 * helpers. Each public action picks a lookup entity and scopes the query by the caller's user
 * type. Admin, accounting, bank financial and bank admin users are scoped by their profile bank
 * id, and the aggregator and bank-merchant administrator types by their profile merchant reference
 * id. Other users pass neither id, or, for parent lookups, the bank id from the request. Results
 * from LookupManagementHelper become SelectListItem entries inside a successful ActionResponse,
 * serialized with Json.NET. GetConfParam reads a configuration parameter by key, and
 * CheckTokenizationFields enforces an all-or-nothing rule on the tokenization account fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.Base;
using CommunicationHelper;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Common.Message.ConfParamaterMessages;
using Framework.Definitions;
using Newtonsoft.Json;
using CTMS.Helper;
using SOLRANEX.Utilities;
using System.Web.Helpers;
using Portal.Controllers;
using Portal.Helpers;
using Console = System.Console;
using Common.Constants;
using HtmlSanitizationLibrary;
using PWMS.QRParser;

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController
    {
        #region Get Lookups
        /// <summary>
        /// Returns merchant id suggestions matching searchTxt, with a "Select..." empty line
        /// requested from the lookup helper; only accepts POST requests carrying a valid
        /// anti-forgery token.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetAllMerchantId(string searchTxt)
        {
            List<SelectListItem> merchantIdsData = new List<SelectListItem>();
            List<Lookup> result = new List<Lookup>();
            ActionResponse<bool, List<SelectListItem>> data;
            //Get System Admin Data
            if ((CurrentUser.UserType == SystemUserType.Admin) || (CurrentUser.UserType == SystemUserType.AccountingAdmin) ||
                (CurrentUser.UserType == SystemUserType.BankFinancial) || (CurrentUser.UserType == SystemUserType.BankAdmin))
            {
                // GetValueOrDefault turns a missing profile BankId into 0, so the lookup still
                // runs with bank id 0 instead of throwing.
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_MerchantId, bankId: CurrentUser.Profile.BankId.GetValueOrDefault(), withEmpyLine: true,
              emptyLineText: "Select...", searchText: searchTxt);
            }
            //Get aggregator Data
            else if ((CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator) ||
                (CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin) || (CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin))
            {
                // Aggregator-type users are scoped by their own merchant reference id, again
                // defaulting to 0 when the profile has none.
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_MerchantId, merchantRefId: CurrentUser.Profile.MerchantRefId.GetValueOrDefault(), withEmpyLine: true,
             emptyLineText: "Select...", searchText: searchTxt);
            }
            //Get Merchant Data
            else
            {
                // Any user type not listed above reaches this branch and passes neither a bank id
                // nor a merchant reference id.
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_MerchantId, withEmpyLine: true,
          emptyLineText: "Select...", searchText: searchTxt);
            }
            // Each lookup entry, including the requested empty line, becomes one SelectListItem
            // with the display name as text and the lookup value as a string.
            merchantIdsData = result.Select(x => new SelectListItem() { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            data = new ActionResponse<bool, List<SelectListItem>>(true, merchantIdsData);
            // Data holds an already serialized string, so the response body is a JSON-encoded
            // string that the client must parse a second time; MaxJsonLength is raised to
            // int.MaxValue so large lookup lists are not rejected by the serializer's length
            // limit.
            return new JsonResult()
            {
                Data = JsonConvert.SerializeObject(data),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Same flow as GetAllMerchantId, but searches the merchant name lookup, so the text shown
        /// and matched is the merchant name.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetAllMerchantName(string searchTxt)
        {
            List<SelectListItem> merchantNameData = new List<SelectListItem>();
            List<Lookup> result = new List<Lookup>();
            ActionResponse<bool, List<SelectListItem>> data;

            //Get System Admin Data
            if ((CurrentUser.UserType == SystemUserType.Admin) || (CurrentUser.UserType == SystemUserType.AccountingAdmin) ||
                (CurrentUser.UserType == SystemUserType.BankFinancial) || (CurrentUser.UserType == SystemUserType.BankAdmin))
            {
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_MerchantName, bankId: CurrentUser.Profile.BankId.GetValueOrDefault(), withEmpyLine: true,
                emptyLineText: "Select...", searchText: searchTxt);
            }
            //Get aggregator Data
            else if ((CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator) ||
                (CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin) || (CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin))
            {
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_MerchantName, merchantRefId: CurrentUser.Profile.MerchantRefId.GetValueOrDefault(), withEmpyLine: true,
                emptyLineText: "Select...", searchText: searchTxt);
            }
            //Get Merchant Data
            else
            {
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_MerchantName, withEmpyLine: true,
                emptyLineText: "Select...", searchText: searchTxt);
            }
            merchantNameData = result.Select(x => new SelectListItem() { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            data = new ActionResponse<bool, List<SelectListItem>>(true, merchantNameData);
            return new JsonResult()
            {
                Data = JsonConvert.SerializeObject(data),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };

        }
        /// <summary>
        /// Same flow again, for the merchant id assigned by the acquirer.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetAllMerchantAcquirerId(string searchTxt)
        {
            List<SelectListItem> merchantAcquirerIdData = new List<SelectListItem>();
            List<Lookup> result = new List<Lookup>();
            ActionResponse<bool, List<SelectListItem>> data;
            //Get System Admin Data
            if ((CurrentUser.UserType == SystemUserType.Admin) || (CurrentUser.UserType == SystemUserType.AccountingAdmin) ||
                (CurrentUser.UserType == SystemUserType.BankFinancial) || (CurrentUser.UserType == SystemUserType.BankAdmin))
            {
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_AcquirerMerchantId, bankId: CurrentUser.Profile.BankId.GetValueOrDefault(), withEmpyLine: true,
                emptyLineText: "Select...", searchText: searchTxt);
            }
            //Get aggregator Data
            else if ((CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator) ||
                (CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin) || (CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin))
            {
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_AcquirerMerchantId, merchantRefId: CurrentUser.Profile.MerchantRefId.GetValueOrDefault(), withEmpyLine: true,
                emptyLineText: "Select...", searchText: searchTxt);
            }
            //Get Merchant Data
            else
            {
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_AcquirerMerchantId, withEmpyLine: true,
                emptyLineText: "Select...", searchText: searchTxt);
            }
            merchantAcquirerIdData = result.Select(x => new SelectListItem() { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            data = new ActionResponse<bool, List<SelectListItem>>(true, merchantAcquirerIdData);
            return new JsonResult()
            {
                Data = JsonConvert.SerializeObject(data),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Returns candidate parent merchants; merchantRefId pins the result to one known merchant,
        /// currentMerchantRefId removes the merchant being edited, bankId scopes only the fallback
        /// branch, and isSearch switches to the search-screen lookup.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetAllMerchantParentId(string searchTxt,int? bankId, int? merchantRefId, int? currentMerchantRefId, bool? isSearch)
        {
            List<SelectListItem> merchantParentIdData = new List<SelectListItem>();
            List<Lookup> result = new List<Lookup>();
            // isSearch is nullable, so only an explicit true selects the search variant; null and
            // false both use Merchants_ParentId.
            LookupEntitiesWithSearch lookup = isSearch == true ? LookupEntitiesWithSearch.Merchants_SearchPatentId : LookupEntitiesWithSearch.Merchants_ParentId;
            ActionResponse<bool, List<SelectListItem>> data;

            // When a merchant reference id is supplied, the user type and searchTxt are ignored
            // entirely and the lookup is made by that id.
            if (merchantRefId.HasValue)
            {
                result = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants_MerchantRefId, merchantRefId: merchantRefId, withEmpyLine: true, emptyLineText: "Select...");
                // Keeps only the entry whose value equals the requested id, e.g. merchantRefId 42
                // keeps the entry with Value "42" and drops the rest, including the empty line
                // unless its value also matches.
                result = result.Where(s => s.Value == merchantRefId.ToString()).ToList();
            }
            else
            {
                //Get System Admin Data
                if ((CurrentUser.UserType == SystemUserType.Admin) || (CurrentUser.UserType == SystemUserType.AccountingAdmin) ||
                    (CurrentUser.UserType == SystemUserType.BankFinancial) || (CurrentUser.UserType == SystemUserType.BankAdmin))
                {
                    result = LookupManagementHelper.Instance.GetLookupWithSerach(lookup, bankId: CurrentUser.Profile.BankId.GetValueOrDefault(), withEmpyLine: true,
                    emptyLineText: "Select...", searchText: searchTxt);
                }
                //Get aggregator Data
                else if ((CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator) ||
                    (CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin) || (CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin))
                {
                    // Unlike the other actions, aggregator users here pass both the profile bank
                    // id and the raw nullable MerchantRefId (not defaulted to 0) together with the
                    // isAggregator flag.
                    result = LookupManagementHelper.Instance.GetLookupWithSerach(lookup, bankId: CurrentUser.Profile.BankId.GetValueOrDefault(), withEmpyLine: true, isAggregator: true, merchantRefId: CurrentUser.Profile.MerchantRefId,
                    emptyLineText: "Select...", searchText: searchTxt);
                }
                //Get Merchant Data
                else
                {
                    // For the remaining user types the bank id comes from the request, so it may
                    // be null.
                    result = LookupManagementHelper.Instance.GetLookupWithSerach(lookup, bankId: bankId, withEmpyLine: true,
                    emptyLineText: "Select...", searchText: searchTxt);
                }
            }
            // Removes the merchant currently being edited so it is not offered as its own parent,
            // e.g. currentMerchantRefId 7 drops the entry with Value "7"; this runs after both
            // branches above.
            if (currentMerchantRefId.HasValue)
                result = result.Where(s => s.Value != currentMerchantRefId.ToString()).ToList();
            merchantParentIdData = result.Select(x => new SelectListItem() { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            data = new ActionResponse<bool, List<SelectListItem>>(true, merchantParentIdData);
            return new JsonResult()
            {
                Data = JsonConvert.SerializeObject(data),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }
        /// <summary>
        /// Fetches one configuration parameter by its key through SecureExecute and returns the
        /// ConfParam of the response.
        /// </summary>
        private ConfParameter GetConfParam(string paramKey)
        {
            FetchConfParamReq request = new FetchConfParamReq();
            request.Id = 0; // get by param key
            request.ParamKey = paramKey;
            var result = SecureExecute(ConfParamaterManagementHelper.Instance.FetchConfParamater, request);
            return result.ConfParam;
        }
        #endregion
        #region Validate Tokenization Fields
        /// <summary>
        /// Returns true when the four tokenization fields are either all empty or all filled, and
        /// false when only some are filled; TokenizationAccount must not be null or the first check
        /// throws.
        /// </summary>
        private bool CheckTokenizationFields(MerchantViewModel model)
        {
            // Counts filled fields: the three strings count when neither null nor empty, and
            // TokenId counts when it has a value.
            int count = 0;
            if (!string.IsNullOrEmpty(model.TokenizationAccount.OperatorId)) count++;
            if (!string.IsNullOrEmpty(model.TokenizationAccount.SecretKey)) count++;
            if (!string.IsNullOrEmpty(model.TokenizationAccount.ApiKey)) count++;
            if (model.TokenizationAccount.TokenId.HasValue) count++;
            // A count of 0 (nothing entered) or 4 (everything entered) passes; e.g. OperatorId and
            // ApiKey set with SecretKey empty and no TokenId gives count 2 and fails.
            if (count != 0 && count < 4) return false;
            return true;
        }

        #endregion
    }
}
