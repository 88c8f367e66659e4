/*
 * Serves two paged transaction reports, AMS transactions and transfer-after-delivery transactions.
 * Each builds a search request from the posted filter model and the signed-in user's profile,
 * sends it through SecureExecute to the transaction helper, and returns one of three results: a
 * JSON export link, a grid partial for AJAX paging, or the full page. The AMS report saves its
 * totals in TempData on every request and reuses them on later pages. The transfer report writes
 * the same TempData["TotalCount"] key. AMSTransaction and MerchantAMSTransaction only set the
 * merchant flag and delegate to GetAMSTransactionReport, and TransferAfterDeliveryTransaction
 * delegates to GetTransferAfterDeliveryTransaction.
 */
namespace Portal.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;
    using Common.Constants;
    using Common.DbPropertyLayer;
    using Common.Message.LookupMessages;
    using Common.Message.MerchantMessages;
    using Common.Message.TransactionMessages;
    using CommunicationHelper;
    using CTMS.Constants;
    using Framework.Definitions;
    using Newtonsoft.Json;
    using SOLRANEX.Utilities;
    using Portal.Base;
    using Portal.Utility;
    using Portal.ViewModels;
    using Resources;
    using TransactionMessages = Common.Message.TransactionMessages;

    /// <summary>
    ///     generic transaction controller
    /// </summary>
    public partial class TransactionsController : BaseController
    {

        /// <summary>
        /// </summary>
        /// <param name="model">
        /// </param>
        /// <returns>
        /// </returns>
        [AuthorizeRoles(SystemRoles.SysRoleMerchant, "AggregatorMerchantAdmin", "AggregatorAccountAdmin", SystemRoles.SysRoleBank, SystemRoles.SysRoleTerminal, SystemRoles.SystemRoleMerchantBranch, SystemRoles.SysRoleMerchantSupervisor, SystemRoles.SysRoleBankHelpDesk,
                    SystemRoles.SysRoleBankAuditor, SystemRoles.SysRoleAccountingAdmin, SystemRoles.SysRoleBankFinancial)]
        public ActionResult GetAMSTransactionReport(AMSTransactionReportModel model)
        {
            // default
            long bankId = this.CurrentUser.Profile.BankId.GetValueOrDefault();

            // The dropdown is rebuilt on every request with a "Select..." placeholder whose value
            // is "0". Later, TransactionTypeId is only sent as a filter when it is above 0, so the
            // placeholder means no type filter.
            model.TransactionTypeList = new List<SelectListItem>();
            model.TransactionTypeList.Add(new SelectListItem { Text = "Select...", Value = "0" });
            // The lookup is ordered by Key, which is also the visible text, so the options appear
            // alphabetically.
            var transactionTypeList = TransactionTypeUtility.TransactionTypeAddWithdrawalLookupList().OrderBy(x => x.Key);
            foreach (var transactionType in transactionTypeList)
            {
                model.TransactionTypeList.Add(new SelectListItem { Text = transactionType.Key, Value = transactionType.Value.ToString() });
            }

            // The status filter maps 1 to Settled, 2 to Non Settled and 3 to Suspect. TypeId is
            // only forwarded when it is above 0, so "Select..." leaves the status unfiltered.
            model.TypeList = new List<SelectListItem>
                             {
                                 new SelectListItem { Text = "Select...", Value = "0" },
                                 new SelectListItem { Text = "Settled", Value = "1" },
                                 new SelectListItem { Text = "Non Settled", Value = "2" },
                                 new SelectListItem { Text = "Suspect", Value = "3" }
                             };


            // Within this user group, only MPICentralAdmin gets a bank picker and can query a bank
            // other than the one on their profile. For everyone else, bankId stays the profile
            // bank, or 0 when the profile has none.
            if (this.CurrentUser.UserType == SystemUserType.MPICentralAdmin || this.CurrentUser.UserType == SystemUserType.MPICentralHelpdeskAdmin
                || this.CurrentUser.UserType == SystemUserType.Bank || ((this.CurrentUser.UserType == SystemUserType.Merchant || this.CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin
                || this.CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin) && this.CurrentUser.IsAggregator)
                || ((this.CurrentUser.UserType == SystemUserType.Merchant || this.CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin
                || this.CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin) && this.CurrentUser.IsParent))
            {
                if (this.CurrentUser.UserType == SystemUserType.MPICentralAdmin)
                {
                    var bankLookupReq = new FetchLookupReq { Entity = LookupEntities.Bank };

                    var banksLookup = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, bankLookupReq);

                    // Each bank lookup entry becomes an option: its Value is the option value and
                    // its DisplayName is the text. The list is then re-sorted by that text.
                    model.BankList = new SelectList(banksLookup.Lookup, "Value", "DisplayName").ToList();

                    model.BankList = model.BankList.OrderBy(b => b.Text).ToList();

                    // An explicitly chosen bank wins. Otherwise the first bank in alphabetical
                    // order is queried. If the lookup returns no banks, the profile bank id is
                    // kept.
                    if (model.BankId > 0)
                    {
                        bankId = model.BankId;
                    }
                    else
                    {
                        var first = model.BankList.FirstOrDefault();
                        if (first != null)
                        {
                            bankId = Convert.ToInt64(first.Value);
                        }
                    }
                }
            }

            var searchlookupReq = new FetchLookupReq { Entity = LookupEntities.DealerId };
            var lookupSearchRes = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, searchlookupReq);

            var dealerList = new List<Lookup>();
            if (lookupSearchRes.Lookup != null)
            {
                dealerList = lookupSearchRes.Lookup;
            }

            // DisplayStart is the zero-based row offset of the requested page. For example, with a
            // grid length of 10, page 1 gives 0 and page 3 gives 30 - 10 = 20.
            var transactionSearchReq = new SearchAMSTransactionReq
            {
                DisplayLength = PortalConstants.GridDisplayLength,
                DisplayStart = PortalConstants.GridDisplayLength * model.grid_page - PortalConstants.GridDisplayLength,
                BankId = bankId
            };

            // Merchant, aggregator-admin and dealer users are scoped to their own merchant
            // reference, but only when their profile carries one.
            if (this.CurrentUser.UserType == SystemUserType.Merchant || this.CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin
                || this.CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin || this.CurrentUser.UserType == SystemUserType.Dealer)
            {
                if (this.CurrentUser.Profile.MerchantRefId != null)
                {
                    transactionSearchReq.MerchantRefID = this.CurrentUser.Profile.MerchantRefId;
                }
            }

            // Aggregator users also get AggregatorId set, taken from CurrentUser.MerchantRefID
            // rather than from the profile. A user flagged both as aggregator and as parent gets
            // AggregatorId and ParentId set together.
            if ((this.CurrentUser.UserType == SystemUserType.Merchant || this.CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || this.CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin ||
                 this.CurrentUser.UserType == SystemUserType.Dealer) && this.CurrentUser.IsAggregator)
                transactionSearchReq.AggregatorId = this.CurrentUser.MerchantRefID;

            if ((this.CurrentUser.UserType == SystemUserType.Merchant || this.CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || this.CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin ||
                 this.CurrentUser.UserType == SystemUserType.Dealer) && this.CurrentUser.IsParent)
                transactionSearchReq.ParentId = this.CurrentUser.MerchantRefID;

            // A merchant picked in the filter is sent as SelectedMerchantRefId, separate from the
            // MerchantRefID scope set above.
            if (model.MerchantRefID > 0)
            {
                transactionSearchReq.SelectedMerchantRefId = model.MerchantRefID;
            }

            // Branch accountants are limited to their own branch.
            if (this.CurrentUser.UserType == SystemUserType.MerchantBranchAccountant)
            {
                transactionSearchReq.MerchantBranchID = this.CurrentUser.MerchantBranchId;
            }

            // The start date defaults to today at midnight and is written back to the model, so
            // the redisplayed form shows it. The end date default (today at 23:59:59) is set only
            // on the request, so model.endDate stays null and the same default is applied again on
            // the next request.
            if (!model.startDate.HasValue) model.startDate = DateTime.Today;

            if (!model.endDate.HasValue) transactionSearchReq.endDate = DateTime.Today.AddDays(1).AddSeconds(-1);

            if (model.startDate.HasValue) transactionSearchReq.startDate = model.startDate;
            if (model.endDate.HasValue) transactionSearchReq.endDate = model.endDate;
            if (model.TrxnId.HasValue) transactionSearchReq.TrxnID = model.TrxnId;
            if (!string.IsNullOrWhiteSpace(model.URN)) transactionSearchReq.URN = model.URN;
            if (model.TransactionTypeId > 0) transactionSearchReq.TransactionTypeId = model.TransactionTypeId;
            if (model.TypeId > 0) transactionSearchReq.TypeId = model.TypeId;

            // An export asks for every row from offset 0 in one call, using int.MaxValue as the
            // page length.
            if (model.IsForExport)
            {
                transactionSearchReq.DisplayLength = int.MaxValue;
                transactionSearchReq.DisplayStart = 0;
            }

            // On the first page, and on every export, DisplayStart is 0, so 0 is sent and the
            // service computes the count. Later pages pass the count cached in TempData.
            // Convert.ToInt32 turns a missing entry into 0.
            transactionSearchReq.TotalCountParam = transactionSearchReq.DisplayStart == 0 ? 0 : Convert.ToInt32(TempData["TotalCount"]);
            transactionSearchReq.IsForExport = model.IsForExport;
            transactionSearchReq.IsForPDFExport = model.IsForPDFExport;

            var transactionSearchRes = this.SecureExecute(TransactionManagementHelper.Instance.SearchAMSTransactions, transactionSearchReq);

            // Exports never render a view. The JSON carries a link only when the call succeeded
            // and returned a non-blank file URL; otherwise it reports Success = false.
            if (model.IsForExport)
            {
                if (transactionSearchRes != null && transactionSearchRes.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(transactionSearchRes.ExportFileUrl))
                {
                    return Json(new { ExportFileUrl = GetExportFileUrl(transactionSearchRes.ExportFileUrl), Success = true }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
            }
            var transactions = new List<AMSTransactionSearch>();
            if (transactionSearchRes.TransactionlList != null)
            {
                transactions = transactionSearchRes.TransactionlList;
            }

            var merchantBal = transactionSearchRes.MerchantBalance;
            var merchantAllBal = transactionSearchRes.MerchantAllBalance;
            // When a merchant filter is present and the search returned a balance that is not
            // positive, the balance is fetched separately. If that call also returns nothing, the
            // balance falls back to 0.
            if (model.MerchantRefID.HasValue)
            {
                if (merchantBal <= 0)
                {
                    var req = new FetchMerchantBalanceReq { MerchantRefId = long.Parse(model.MerchantRefID.ToString()), BankId = CurrentUser.Profile.BankId.GetValueOrDefault() };
                    var res = SecureExecute(TransactionManagementHelper.Instance.FetchMerchantBalance, req);
                    merchantBal = res?.MerchantBalance ?? 0;
                }

                // For parent users, the combined balance is fetched using their own profile
                // merchant reference as both MerchantRefId and ParentId, or 0 when the profile has
                // none.
                if (merchantAllBal <= 0 && CurrentUser.IsParent)
                {
                    var req = new FetchMerchantBalanceReq { MerchantRefId = CurrentUser.Profile.MerchantRefId ?? 0, BankId = CurrentUser.Profile.BankId.GetValueOrDefault(), ParentId = CurrentUser.Profile.MerchantRefId ?? 0 };
                    var res = SecureExecute(TransactionManagementHelper.Instance.FetchMerchantBalance, req);

                    merchantAllBal = res?.MerchantBalance ?? 0;
                }
            }

            model.TransactionQueryResult = transactions;
            model.ItemsCount = transactionSearchRes.TotalCount;
            model.DecimalFraction = transactionSearchRes.DecimalFraction;
            model.CurrentPage = model.grid_page;
            // On the first page the totals come from the search response. On later pages the
            // TempData values from the previous request are used, so the totals shown stay
            // constant while paging. For example, page 2 shows page 1's TotalAmount even if the
            // response holds a different one.
            model.TotalCount = transactionSearchReq.DisplayStart == 0 || TempData["TotalCount"] == null ? transactionSearchRes.TotalCount : Convert.ToInt32(TempData["TotalCount"].ToString());
            model.TotalAmount = transactionSearchReq.DisplayStart == 0 || TempData["TotalAmount"] == null ? transactionSearchRes.TotalAmount : Convert.ToDecimal(TempData["TotalAmount"].ToString());
            model.TotalNetAmount = transactionSearchReq.DisplayStart == 0 || TempData["TotalNetAmount"] == null ? transactionSearchRes.TotalNetAmount : Convert.ToDecimal(TempData["TotalNetAmount"].ToString());
            model.MerchantBalance = merchantBal;
            model.MerchantAllBalance = merchantAllBal;
            // The totals are written back on every request because TempData normally lasts only
            // until the next request reads it. Without this, page 3 would lose the totals cached
            // on page 1.
            TempData["TotalCount"] = model.TotalCount;
            TempData["TotalAmount"] = model.TotalAmount;
            TempData["TotalNetAmount"] = model.TotalNetAmount;
            // Non-settled rows are serialized as {"result": [...]} for the view's script. An empty
            // string is used when there are none.
            var Serialized_Query_Result = transactionSearchRes.TransactionNonSettledList != null && transactionSearchRes.TransactionNonSettledList.Count > 0 ? JsonConvert.SerializeObject(new { result = transactionSearchRes.TransactionNonSettledList }) : string.Empty;
            ViewBag.TxnIdsList = Serialized_Query_Result;

            // Outside the environment named in PortalResource.Environment, aggregator admins also
            // get the manual-settlement flag from their merchant record.
            if (!PortalResource.Environment.Equals("CYDAREL"))
            {
                if (CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
                {
                    var merchantData = this.SecureExecute(MerchantManagementHelper.Instance.GetMerchant, new FetchMerchantReq() { MerchantRefId = this.CurrentUser.MerchantRefID.Value });
                    model.IsManualSettlement = merchantData.Merchant.IsManualSettlement;
                }
            }

            // AJAX paging receives only the grid partial. A full page load also calls
            // DefaultTimeZone before rendering.
            if (Request.IsAjaxRequest()) return PartialView("_ViewAllAMSTransactions", model);

            DefaultTimeZone();
            return View("AMSTransaction", model);
        }



        /// <summary>
        /// after delivery transactions
        /// </summary>
        /// <param name="model">
        /// </param>
        /// <returns>
        /// </returns>
        [AuthorizeRoles(SystemRoles.SysRoleBankFinancial)]
        public ActionResult TransferAfterDeliveryTransaction(TransferAfterDeliveryTransactionModel model)
        {
            // Shares the search logic with the Get action so that both routes render the same
            // page.
            return this.GetTransferAfterDeliveryTransaction(model);
        }



        /// <summary>
        /// gettransfer after delivery transaction
        /// </summary>
        /// <param name="model">
        /// </param>
        /// <returns>
        /// </returns>
        [AuthorizeRoles(SystemRoles.SysRoleBankFinancial)]
        public ActionResult GetTransferAfterDeliveryTransaction(TransferAfterDeliveryTransactionModel model)
        {
            // default
            long bankId = this.CurrentUser.Profile.BankId.GetValueOrDefault();

            // Paging is computed the same way as in the AMS report. This request is scoped only by
            // the profile bank and has no role-based merchant filters.
            var transactionSearchReq = new TransactionMessages.SearchTransferAfterDeliveryTransactionReq
            {
                DisplayLength = PortalConstants.GridDisplayLength,
                DisplayStart = PortalConstants.GridDisplayLength * model.grid_page - PortalConstants.GridDisplayLength,
                BankId = bankId
            };


            // Applies the same date defaults as the AMS report: the model start date is set to
            // today at midnight, and only the request end date gets today at 23:59:59.
            if (!model.startDate.HasValue) model.startDate = DateTime.Today;
            if (!model.endDate.HasValue) transactionSearchReq.endDate = DateTime.Today.AddDays(1).AddSeconds(-1);

            transactionSearchReq.startDate = model.startDate;
            if (model.endDate.HasValue) transactionSearchReq.endDate = model.endDate;
            if (!string.IsNullOrWhiteSpace(model.URN)) transactionSearchReq.URN = model.URN;
            if (!string.IsNullOrWhiteSpace(model.MobileNumber)) transactionSearchReq.MobileNumber = model.MobileNumber;

            transactionSearchReq.IsForExport = model.IsForExport;


            var transactionSearchRes = this.SecureExecute(TransactionManagementHelper.Instance.SearchTransferAfterDeliveryTransaction, transactionSearchReq);

            // Exports return JSON only. Here only Success is checked before the link is built.
            if (model.IsForExport)
            {
                if (transactionSearchRes != null && transactionSearchRes.Success == SuccessEnum.Success)
                {
                    return Json(new { ExportFileUrl = GetExportFileUrl(transactionSearchRes.ExportFileUrl), Success = true }, JsonRequestBehavior.AllowGet);
                }

                return Json(new { Success = false }, JsonRequestBehavior.AllowGet);

            }
            var transferAfterDeliveryList = new List<TransactionMessages.TransferAfterDeliveryTransaction>();
            if (transactionSearchRes.TransferAfterDeliveryList != null)
            {
                transferAfterDeliveryList = transactionSearchRes.TransferAfterDeliveryList;
            }

            // This writes the same TempData["TotalCount"] key that GetAMSTransactionReport reads
            // on pages after the first.
            model.ItemsCount = transactionSearchRes.TotalCount;
            model.CurrentPage = model.grid_page;
            TempData["TotalCount"] = transactionSearchRes.TotalCount;
            model.TransferAfterDeliveryList = transferAfterDeliveryList;
            // AJAX paging returns just the transfer grid partial; a full load sets the default
            // time zone first.
            if (Request.IsAjaxRequest()) return PartialView("_ViewAllTransferAfterDeliveryTransaction", model);

            DefaultTimeZone();
            return View("TransferAfterDeliveryTransaction", model);
        }

        /// <summary>
        ///     method for action of transaction report page
        /// </summary>
        /// <param name="model">
        /// </param>
        /// <returns>
        /// </returns>
        [AuthorizeRoles(SystemRoles.SysRoleAccountingAdmin, SystemRoles.SysRoleBankFinancial, SystemRoles.SysRoleMerchant, "AggregatorMerchantAdmin", "AggregatorAccountAdmin", SystemRoles.SystemRoleMerchantBranch,
                                                        SystemRoles.SysRoleMerchantSupervisor, SystemRoles.SysRoleBank)]
        public ActionResult AMSTransaction(AMSTransactionReportModel model)
        {
            model.IsMerchantAmsTransaction = model.IsMerchantAmsTransaction;
            // The posted IsMerchantAmsTransaction value is passed through unchanged, under the
            // broader role list.
            return this.GetAMSTransactionReport(model);
        }

        [AuthorizeRoles(SystemRoles.SysRoleBankFinancial, SystemRoles.SysRoleMerchant, "AggregatorMerchantAdmin", "AggregatorAccountAdmin", SystemRoles.SystemRoleMerchantBranch)]
        public ActionResult MerchantAMSTransaction(AMSTransactionReportModel model)
        {
            // The merchant entry point always forces the merchant flag on, under a narrower set of
            // roles, before running the same report.
            model.IsMerchantAmsTransaction = true;
            return this.GetAMSTransactionReport(model);
        }
    }
}
