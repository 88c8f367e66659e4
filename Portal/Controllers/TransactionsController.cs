/*
 * Prepares the transaction report page: the Index action first stores a bank's UTC hour offset
 * setting in the ViewBag, then returns the result of GetTransactionReport. DefaultTimeZone reads
 * that setting through a configuration-parameter search. It does so only in the CTMS environment
 * and only for users who are not foreign-bank users.
 */
using Common.Constants;
using Common.Message.ConfParamaterMessages;
using Common.Message.TransactionMessages;
using CommunicationHelper;
using CTMS.Constants;
using Framework.Definitions;
using Portal.Base;
using Portal.Helpers;
using Portal.ViewModels;
using PWMS.QRParser;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Portal.Controllers
{
    [AuthorizeRoles("Merchant",
                    "AggregatorMerchantAdmin",
                    "AggregatorAccountAdmin",
                    "Bank",
                    "Terminal",
                    "MerchantBranch",
                    "MerchantSupervisor",
                    "BankHelpDesk",
                    "BankAuditor",
                    "AccountingAdmin",
                    "BankFinancial",
                    "Admin")]
    public partial class TransactionsController : BaseController
    {


        /// <summary>
        /// Index accepts a wider set of roles than the class attribute does, adding BankReporting,
        /// MerchantManager and MerchantUser.
        /// </summary>
        [AdvancedAuditing.Models.Audit(AuditingLevel = AdvancedAuditing.Enums.AuditingLevel.Info, OperationType = AdvancedAuditing.Enums.OperationType.None)]
        [OverrideAuthorization] // the class's users and those HomeController lands here (Index only)
        [AuthorizeRoles("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Bank", "Terminal", "MerchantBranch", "MerchantSupervisor", "BankHelpDesk",
                        "BankAuditor", "AccountingAdmin", "BankFinancial", "Admin", "BankReporting", "MerchantManager", "MerchantUser")]
        public ActionResult Index(TransactionGridModel model)
        {
            DefaultTimeZone();
            return GetTransactionReport(model);
        }
        public void DefaultTimeZone()
        {
            // Outside CTMS, or for foreign-bank users, ViewBag.DefaultAddedHourToTimezoneUTC is
            // never assigned, so the view sees it unset rather than empty.
            if (Resources.PortalResource.Environment.Equals(SOLRANEX.Utilities.Enums.EnvironmentValue.CTMS))
            {
                if (CurrentUser.UserType != SystemUserType.ForeignBank)
                {
                    // A user without a bank id searches with BankId 0. Start 0 with length
                    // int.MaxValue asks for every match in a single page.
                    var result = this.SecureExecute(CommunicationHelper.ConfParamaterManagementHelper.Instance.SearchConfParamater,
                    new SearchConfParamReq
                    {
                        BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                        ParamKey = ApplicationConstants.DefaultAddedHourToTimezoneUTC,
                        DisplayLength = int.MaxValue,
                        DisplayStart = 0,
                        SystemConfig = false
                    });

                    if (result != null)
                    {
                        // Only the first matching parameter's value is used. With no match, or a
                        // null search result, the offset becomes an empty string.
                        ViewBag.DefaultAddedHourToTimezoneUTC = result.ConfParams.Any() ? result.ConfParams.FirstOrDefault().ParamValue : "";
                    }
                    else
                    {
                        ViewBag.DefaultAddedHourToTimezoneUTC = "";
                    }
                }

            }

        }

    }
}
