/*
 * Serves a settlement export screen and an AJAX merchant picker. MerchantSettlement validates the
 * posted dates and settlement type against the user's role, then resolves the bank. It sends
 * either a monthly billing report request or a merchant settlement request, and shows the returned
 * file path as a download notice. Every path that re-renders the view first calls
 * FillMerchantSettlementLookups, which rebuilds the bank, merchant-name and type lists the page
 * needs. GetBankMerchants returns merchant and bank lists as JSON, narrowed by the caller's role,
 * bank and search text.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.LookupMessages;
using Common.Message.MerchantMessages;
using Common.Message.TransactionMessages;
using CommunicationHelper;
using CTMS.Constants;
using CTMS.Helper.HtmlHelpers;
using Framework.Definitions;
using HtmlSanitizationLibrary;
using Newtonsoft.Json;
using SOLRANEX.Utilities;
using Portal.Base;
using Portal.Models;
using Portal.ViewModels;
using PWMS.QRParser;
using Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;

namespace Portal.Controllers
{
    public partial class TransactionsController : BaseController
    {

        [HttpPost]
        [AuthorizeRolesAttribute(Common.Constants.SystemUserType.AccountingAdmin, Common.Constants.SystemUserType.BankFinancial, Common.Constants.SystemUserType.Admin, Common.Constants.SystemUserType.Bank)]

        public ActionResult MerchantSettlement(MerchantSettlementViewModel model)
        {
            // A reversed range stops here before any role check or service call and re-renders the
            // form with an error.
            if (model.DateFrom > model.DateTo)
            {
                ViewBag.Error = "Please select valid dates";
                FillMerchantSettlementLookups(model);
                return View(model);
            }
            else
            {

                // Role and type rules: an AccountingAdmin may request only the two billing types,
                // while users other than BankFinancial and CTMAdmin may request any type except
                // those two. For example, an AccountingAdmin asking for TransactionSettlement, or
                // a Bank user asking for BillingSubscription, ends with IsTransaction false.
                bool IsTransaction = true;

                if (CurrentUser.UserType == Common.Constants.SystemUserType.AccountingAdmin
                    && model.SettlementType != Convert.ToInt32(CTMS.Constants.SettlementType.BillingTransaction)
                    && model.SettlementType != Convert.ToInt32(CTMS.Constants.SettlementType.BillingSubscription))
                    IsTransaction = false;

                else if (CurrentUser.UserType != Common.Constants.SystemUserType.BankFinancial
                        && CurrentUser.UserType != Common.Constants.SystemUserType.CTMAdmin)
                {
                    if (model.SettlementType == Convert.ToInt32(CTMS.Constants.SettlementType.BillingTransaction)
                    || model.SettlementType == Convert.ToInt32(CTMS.Constants.SettlementType.BillingSubscription))
                    {
                        IsTransaction = false;
                    }

                }

                // A role and type mismatch is thrown as DataAuthException rather than shown on the
                // form.
                if (!IsTransaction)
                {
                    string error = $"Data Auth Error - CurrentUser: {CurrentUser.Profile.UserId}";
                    throw new DataAuthException(error);
                }

                // Most users are held to the bank on their own profile. Only Admin and CTMAdmin
                // take the posted bank, which they pick from the list that
                // FillMerchantSettlementLookups fills only for them.
                var bankId = CurrentUser.Profile.BankId;

                if (CurrentUser.UserType == Common.Constants.SystemUserType.Admin || CurrentUser.UserType == Common.Constants.SystemUserType.CTMAdmin)
                {
                    bankId = model.BankId;
                }

                DateTime? fromDate = null, toDate = null;

                // The end date is copied only when a start date exists, so a DateTo sent alone is
                // dropped and both stay null.
                if (model.DateFrom != null)
                {
                    fromDate = model.DateFrom;
                    toDate = model.DateTo;
                }
                if (model.SettlementType == Convert.ToInt32(CTMS.Constants.SettlementType.BillingSubscription) || model.SettlementType == Convert.ToInt32(CTMS.Constants.SettlementType.BillingTransaction))
                {
                    // A billing report covers a whole month, so the start date must exist and be
                    // the 1st. The 15th of any month is rejected here.
                    if (!fromDate.HasValue || fromDate.Value.Day > 1)
                    {
                        ViewBag.Error = "Request by date must be first of month.";
                        FillMerchantSettlementLookups(model);
                        return View(model);
                    }
                    else if (fromDate.Value.Year * 12 + fromDate.Value.Month >= DateTime.Now.Year * 12 + DateTime.Now.Month)
                    {
                        ViewBag.Error = "Request by date must be less than this month.";
                        FillMerchantSettlementLookups(model);
                        return View(model);
                    }
                    else
                    {
                        // The billing fee type follows the posted type, and a null bank id is sent
                        // as 0.
                        FetchBillingReportReq request = new FetchBillingReportReq
                        {
                            ByDate = fromDate.Value,
                            FeesType = model.SettlementType == Convert.ToInt32(CTMS.Constants.SettlementType.BillingTransaction) ? (long)BillingFeeType.Transactional : (long)BillingFeeType.Subscription,
                            BankId = bankId.GetValueOrDefault(),
                            IsSettlementReport = true,
                        };
                        var response = this.SecureExecute(TransactionManagementHelper.Instance.FetchBillingReport, request);
                        // A null response or an empty file path leaves no notice, and the form is
                        // simply shown again.
                        if (response != null && string.IsNullOrEmpty(response.GenerateFilePath) == false)
                        {
                            ViewBag.Info = "The requested export file is going to be generated, you can download it from downloads page";
                            ViewBag.SettlementFile = response.GenerateFilePath;
                        }
                    }

                }
                else
                {
                    FetchMerchantSettlementReq request = new FetchMerchantSettlementReq
                    {
                        DateFrom = fromDate,
                        DateTo = toDate,
                        BankId = bankId.GetValueOrDefault()
                    };
                    // A null merchant id fails this lifted comparison, as does 0, so the
                    // settlement then covers the whole bank.
                    if (model.merchantRefID > 0)
                    {
                        var merRes = this.SecureExecute(MerchantManagementHelper.Instance.GetMerchant,
                            new FetchMerchantReq()
                            {
                                MerchantRefId = model.merchantRefID.Value
                            });
                        // The merchant is loaded first so its bank can be passed to CheckDataAuth
                        // before its id is added to the request.
                        if (merRes.Merchant == null)
                        {
                            ViewBag.Error = "Please select valid merchant";
                            FillMerchantSettlementLookups(model);
                            return View(model);
                        }
                        CheckDataAuth(accessedBankId: merRes.Merchant.BankId);
                        request.MerchantRefId = model.merchantRefID != null ? (long?)model.merchantRefID : null;
                    }

                    if (model.SettlementType == Convert.ToInt32(CTMS.Constants.SettlementType.SubscribtionDTF))
                    {
                        // The Subscription DTF export needs the bank's NCS code. A missing code,
                        // or one outside 1 to 9999, stops the request before any settlement call.
                        var bankCode = ConfParamaterManagementHelper.Instance.GetNCSBankCodeByBankId(bankId.GetValueOrDefault());
                        if (bankCode == null || bankCode.Value <= 0 || bankCode.Value > 9999)
                        {
                            ViewBag.Error = "There is no NCS bank code defined";
                            FillMerchantSettlementLookups(model);
                            return View(model);
                        }
                    }
                    request.SettlementType = model.SettlementType;
                    // A fresh 32-character hex id from a GUID with its dashes removed tags each
                    // request.
                    request.SettlementId = Guid.NewGuid().ToString().Replace("-", "");
                    var response = new FetchMerchantSettlementRes();
                    // The Libya variant is used only for TransactionSettlement, and only when both
                    // resource settings match. ToUpper makes those matches case-insensitive. Every
                    // other case goes to the standard fetch.
                    if (model.SettlementType == Convert.ToInt32(CTMS.Constants.SettlementType.TransactionSettlement) && Resources.PortalResource.Environment.ToUpper().Equals("CTMS") && Resources.PortalResource.IsLibya.ToUpper().Equals("TRUE"))
                        response = this.SecureExecute(TransactionManagementHelper.Instance.FetchMerchantSettlementLibya, request);
                    else
                        response = this.SecureExecute(TransactionManagementHelper.Instance.FetchMerchantSettlement, request);
                    if (response != null && string.IsNullOrEmpty(response.GenerateFilePath) == false)
                    {
                        ViewBag.Info = "The requested export file is going to be generated, you can download it from downloads page";
                        ViewBag.SettlementFile = response.GenerateFilePath;
                    }
                }

                // The view renders from this same model, so its lists are rebuilt on every return
                // path, including the success path.
                FillMerchantSettlementLookups(model);
                return View(model);

            }
        }
        /// <summary>
        /// Fills the model's selection lists and the merchant display name for the current user.
        /// The type list it offers mirrors the role rules enforced in MerchantSettlement.
        /// </summary>
        private void FillMerchantSettlementLookups(MerchantSettlementViewModel model)
        {

            if (CurrentUser.UserType == Common.Constants.SystemUserType.Admin || CurrentUser.UserType == Common.Constants.SystemUserType.CTMAdmin)
            {
                // Only Admin and CTMAdmin get a bank list, which is sorted by display text.
                var bankRes = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, new FetchLookupReq() { Entity = Framework.Definitions.LookupEntities.Bank });
                model.BankList = new SelectList(bankRes.Lookup, "Value", "DisplayName").ToList();
                model.BankList = model.BankList.OrderBy(b => b.Text).ToList();
            }
            var merchantTxt = string.Empty;
            if (model.merchantRefID != null)
            {
                // The posted merchant id is turned back into its display name for the picker. An
                // id with no lookup row shows an empty name.
                merchantTxt = LookupManagementHelper.Instance.GetLookup(Framework.Definitions.LookupEntities.MerchantListMID, merchantRefId: model.merchantRefID).FirstOrDefault()?.DisplayName ?? string.Empty;
            }
            ViewBag.merchantRefID_Name = merchantTxt;

            var typeList = new List<SelectListItem>();

            // Every role except AccountingAdmin gets these four non-billing types. Their values
            // come from SOLRANEX.Utilities.SettlementType, while the action compares posted values
            // with CTMS.Constants.SettlementType, so the numbers in both must match.
            if (CurrentUser.UserType != Common.Constants.SystemUserType.AccountingAdmin)
            {
                typeList.Add(new SelectListItem()
                {
                    Text = SOLRANEX.Utilities.SettlementType.TransactionSettlement.ToString(),
                    Value = Convert.ToInt32(SOLRANEX.Utilities.SettlementType.TransactionSettlement).ToString()
                });

                typeList.Add(new SelectListItem()
                {
                    Text = SOLRANEX.Utilities.SettlementType.SucccessfulInquiry.ToString(),
                    Value = Convert.ToInt32(SOLRANEX.Utilities.SettlementType.SucccessfulInquiry).ToString()
                });

                typeList.Add(new SelectListItem()
                {
                    Text = "Subscription DTF",
                    Value = Convert.ToInt32(SOLRANEX.Utilities.SettlementType.SubscribtionDTF).ToString()
                });

                typeList.Add(new SelectListItem()
                {
                    Text = SOLRANEX.Utilities.SettlementType.FailedTransaction.ToString(),
                    Value = Convert.ToInt32(SOLRANEX.Utilities.SettlementType.FailedTransaction).ToString()
                });

            }

            // Billing types are offered only to the three roles that MerchantSettlement lets
            // request them.
            if (CurrentUser.UserType == Common.Constants.SystemUserType.CTMAdmin || CurrentUser.UserType == Common.Constants.SystemUserType.BankFinancial || CurrentUser.UserType == Common.Constants.SystemUserType.AccountingAdmin)
            {
                typeList.Add(new SelectListItem()
                {
                    Text = "Billing Transaction",
                    Value = ((int)CTMS.Constants.SettlementType.BillingTransaction).ToString()
                });

                typeList.Add(new SelectListItem()
                {
                    Text = "Billing Subscription",
                    Value = ((int)CTMS.Constants.SettlementType.BillingSubscription).ToString()
                });
            }

            model.SettlementTypeList = typeList;
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRolesAttribute(Common.Constants.SystemUserType.Admin,
            Common.Constants.SystemUserType.Merchant,
            Common.Constants.SystemUserType.AggregatorAdmin,
            Common.Constants.SystemUserType.AggregatorAdminAccount,
            Common.Constants.SystemUserType.Bank,
            Common.Constants.SystemUserType.Terminal,
            Common.Constants.SystemUserType.MerchantBranch,
            Common.Constants.SystemUserType.MerchantSupervisor,
            Common.Constants.SystemUserType.BankHelpDesk,
            Common.Constants.SystemUserType.BankAuditor,
            Common.Constants.SystemUserType.AccountingAdmin,
            Common.Constants.SystemUserType.BankFinancial)]
        public ActionResult GetBankMerchants(long? bankId, int? merchantRefId, string searchTxt)
        {
            List<Lookup> lookupRes = new List<Lookup>();
            var model = new List<SelectListItem>();

            var hasBankIdRecord = false;
            List<SelectListItem> bankIdList = new List<SelectListItem>();

            // With a merchant id, only that merchant's lookup is fetched. The bank list then stays
            // empty and hasBankIdRecord stays false.
            if (merchantRefId != null)
            {
                lookupRes = LookupManagementHelper.Instance.GetLookupWithSerach(Framework.Definitions.LookupEntitiesWithSearch.MerchantListMID,
                    merchantRefId: merchantRefId);
            }
            else
            {
                // The bank list is looked up with the bankId as passed, before any role override
                // below changes it.
                var bankRes = LookupManagementHelper.Instance.GetLookup(Framework.Definitions.LookupEntities.BankList, bankId);
                if (bankRes != null)
                {
                    bankIdList = DropDownListHelper.ConvertSelectList(bankRes);
                    hasBankIdRecord = true;
                }
                // Bank and terminal-level roles have any passed bankId replaced by their own
                // profile bank. A missing profile bank becomes 0.
                if (CurrentUser.UserType == Common.Constants.SystemUserType.Terminal || CurrentUser.UserType == Common.Constants.SystemUserType.MerchantBranch ||
                    CurrentUser.UserType == Common.Constants.SystemUserType.MerchantSupervisor || CurrentUser.UserType == Common.Constants.SystemUserType.BankHelpDesk ||
                    CurrentUser.UserType == Common.Constants.SystemUserType.BankAuditor || CurrentUser.UserType == Common.Constants.SystemUserType.Bank ||
                    CurrentUser.UserType == Common.Constants.SystemUserType.BankFinancial)
                {
                    bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
                }

                // Merchant and aggregator users with a merchant id of their own get the aggregator
                // lookup scoped to that id. Everyone else searches the bank's merchant list by
                // text.
                if ((CurrentUser.UserType == Common.Constants.SystemUserType.Merchant || CurrentUser.UserType == Common.Constants.SystemUserType.AggregatorAdmin || CurrentUser.UserType == Common.Constants.SystemUserType.AggregatorAdminAccount)
                    && CurrentUser.MerchantRefID.HasValue)
                {

                    lookupRes = LookupManagementHelper.Instance.GetLookupWithSerach(Framework.Definitions.LookupEntitiesWithSearch.MerchantListAggregatorMID, bankId,
                        merchantRefId: CurrentUser.MerchantRefID.Value, searchKey: searchTxt);
                }
                else
                {
                    lookupRes = LookupManagementHelper.Instance.GetLookupWithSerach(Framework.Definitions.LookupEntitiesWithSearch.MerchantListMID, bankId, searchKey: searchTxt);
                }
            }
            model = lookupRes.Select(x => new SelectListItem
            {
                Text = x.DisplayName,
                Value = x.Value.ToString()
            }).ToList();
            var JsonData = new
            {
                hasBankIdRecord = hasBankIdRecord,
                merchantsList = model,
                banksList = bankIdList
            };
            // Data holds an already serialized string, so JsonResult encodes it again and the
            // client receives a JSON string it must parse. MaxJsonLength is raised to int.MaxValue
            // so large merchant lists are not cut off by the length limit.
            return new JsonResult
            {
                Data = JsonConvert.SerializeObject(JsonData),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }
    }
}
