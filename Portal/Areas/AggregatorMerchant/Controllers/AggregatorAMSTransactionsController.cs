 /*
  * Serves the aggregator AMS transaction screens: a transaction list the user can mark for
  * withdrawal, the withdrawal submission, the withdrawal history and its details, and a merchant
  * lookup. Index fetches the full transaction list for the signed-in merchant or aggregator and
  * stores it in TempData under "WithdrawalAmount". UpdateWithdrawalAmount then flips IsWithdrawal
  * flags on that stored list, and AMSMerchantWithdrawal submits the flagged total. Because of
  * this, Index has to run before the other two in the same browsing flow, and each step has to
  * keep the TempData entry alive. The history actions are paged grids that can also return an
  * export file instead of a view.
  */
 using CommunicationHelper;
using CTMS.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Security.Policy;
using Portal.Areas.AggregatorMerchant.ViewModels;
using Portal.Base;
using Framework.Definitions;
using Framework.Definitions.Transform;
using PortalResource = Resources.PortalResource;
using Common.Message;
using Common.Message.TransactionMessages;
using Common.Constants;
using Newtonsoft.Json;
using Common.DbPropertyLayer;
using SOLRANEX.Security;
namespace Portal.Areas.AggregatorMerchant.Controllers
{
    /// <summary>
    /// The class-level role list applies to every action; some actions add their own role attribute
    /// as well.
    /// </summary>
    [AuthorizeRolesAttribute("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
    public class AggregatorAMSTransactionsController : BaseController
    {
        // Returns transactions (Aggregator) view
        public ActionResult Index(AggregatorAMSTransactionModel model)
        {
            // Both ids start at 0, so a user outside the three merchant roles, or one with no
            // MerchantRefId, searches with bank 0 and aggregator 0.
            long? bankId = 0;
            int? merchantId = 0;



            if ((CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin) && CurrentUser.Profile.MerchantRefId != null)
            {
                bankId = CurrentUser.Profile.BankId ?? 0;
                merchantId = CurrentUser.Profile.MerchantRefId ?? 0;

            }
            // The request asks for every row from offset 0, so the list later put in TempData
            // covers the whole result and not just one grid page; grid_page is only echoed back as
            // CurrentPage.
            var req = new SearchAggAMSTransactionReq
            {
                DisplayLength = int.MaxValue,
                DisplayStart = 0,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),
                BankId = bankId,
            };

            // The merchant filter is applied only for a positive id; 0 or null leaves the search
            // open across merchants.
            if (model.MerchantRefID > 0)
                req.MerchantRefID = model.MerchantRefID;



            // The default window runs from midnight ten days ago to 23:59:59 today, so a request
            // on day D covers D-10 00:00:00 through D 23:59:59.
            if (model.startDate == null) { model.startDate = System.DateTime.Today.AddDays(-10); }
            if (model.endDate == null) { model.endDate = System.DateTime.Today.AddDays(1).AddSeconds(-1); }
            if (model.startDate != null)
                req.startDate = model.startDate;
            if (model.endDate != null)
                req.endDate = model.endDate;

            // merchantId is never null at this point, so the aggregator id is the profile's
            // MerchantRefId or 0.
            req.AggregatorId = Convert.ToInt64(merchantId);
            // For both aggregator admin roles the date filter is dropped from the request, even
            // though the model still shows the defaulted dates.
            if (CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
            {
                req.endDate = null;
                req.startDate = null;
            }


            // Amount filters are sent in minor units by multiplying by 10 raised to BankCurrency;
            // with BankCurrency 2, an entry of 12.50 becomes 1250. Zero or negative entries leave
            // that bound unset.
            if (model.AmountFrom > 0)
                req.AmountFrom = model.AmountFrom * (Convert.ToDecimal(System.Math.Pow(10, Convert.ToInt32(CurrentUser.BankCurrency))));

            if (model.AmountTo > 0)
                req.AmountTo = model.AmountTo * (Convert.ToDecimal(System.Math.Pow(10, Convert.ToInt32(CurrentUser.BankCurrency))));

            if (model.DueFrom > 0)
                req.DueFrom = model.DueFrom * (Convert.ToDecimal(System.Math.Pow(10, Convert.ToInt32(CurrentUser.BankCurrency))));

            if (model.DueTo > 0)
                req.DueTo = model.DueTo * (Convert.ToDecimal(System.Math.Pow(10, Convert.ToInt32(CurrentUser.BankCurrency))));



            // Export keeps the whole result set and asks the backend for a file instead of grid
            // rows.
            if (model.IsForExport)
            {
                req.IsForExport = true;
                req.DisplayLength = int.MaxValue;
                req.DisplayStart = 0;

            }

            var resp = SecureExecute(TransactionManagementHelper.Instance.SearchAMSTransactions, req);
            List <AggAMSTransactionSearch> transactions = new List<AggAMSTransactionSearch>();


            if ((resp.TransactionlList != null) && (resp.TransactionlList.Any()))
            {

                foreach (var value in resp.TransactionlList)
                {
                    // Settlement account numbers are decrypted in place, so the list stored in
                    // TempData and shown in the grid holds the decrypted values. Blank ones are
                    // left as they are.
                    if (!string.IsNullOrWhiteSpace(value.SettBankAccNumber))
                    {
                        value.SettBankAccNumber = RC4DataEncryption.DecryptData(value?.SettBankAccNumber?.Trim());
                    }
                }
                transactions = resp.TransactionlList;
            }
            // An empty or missing result still stores an empty list, so later withdrawal steps see
            // zero rows rather than stale data.
            TempData["WithdrawalAmount"] = transactions;
            // The model gets the same list instance that TempData holds, not a copy.
            model.TransactionQueryResult = (List<AggAMSTransactionSearch>)TempData["WithdrawalAmount"];
            model.ItemsCount = resp.TotalTransactionCount;
            model.CurrentPage = model.grid_page;
            model.TotalTransactionCount = resp.TotalTransactionCount;
            model.TotalTransactionAmount = resp.TotalTransactionAmount;
            model.DecimalFraction = resp.DecimalFraction;
            model.TotalTransactionNetAmount = resp.TotalTransactionNetAmount;

            //Keep data in Temp
            TempData.Keep();
            // Export replies carry the file name with errorOccured set to true only when the
            // search succeeded and returned a URL; any other outcome returns errorOccured false
            // and no file.
            if (model.IsForExport)
            {
                if (resp != null && resp.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(resp.ExportFileUrl))
                {
                    return Json(new { fileName = GetExportFileUrl(resp.ExportFileUrl), errorOccured = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { errorOccured = false }, JsonRequestBehavior.AllowGet);
                }

            }
            else if (Request.IsAjaxRequest())
                return PartialView("_ViewAllAggregatorAMSTransactions", model);

            // Ajax requests get only the grid partial; full page loads get the whole Index view.
            return View(nameof(Index), model);
        }

        /// <summary>
        /// Submits a withdrawal built from the list Index left in TempData, with flags as set by
        /// UpdateWithdrawalAmount. Nothing calls Keep here, so the entry is gone after this
        /// request.
        /// </summary>
        [AuthorizeRolesAttribute("Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AMSMerchantWithdrawal()
        {

            List<AggAMSTransactionSearch> transactions = new List<AggAMSTransactionSearch>();
            // If TempData has expired, the request goes out with an empty list and a withdrawal
            // amount of 0.
            if (TempData["WithdrawalAmount"] != null)
                transactions = (List<AggAMSTransactionSearch>)TempData["WithdrawalAmount"];
            // The amount sent is the sum of WithdrawalAmount over flagged rows only, while the
            // whole list, flagged and unflagged, is sent as the balance data.
            var requestMessage = new AggMerchantWithdrawalReq
            {
                WithdrawalAmount = transactions.Where(x => x.IsWithdrawal == true).Sum(x => x.WithdrawalAmount),
                AggAMSMerchantBalance= transactions,
                AggregatorId = CurrentUser.Profile.MerchantRefId != null ? (long?)CurrentUser.Profile.MerchantRefId : null,
            };

            var response = CommunicationHelper.TransactionManagementHelper.Instance.AggMerchantWithdrawal(requestMessage); ;

            // Any non-success reply shows the error view with a generic model error; success shows
            // the response in the success view.
            if (response.Success != SuccessEnum.Success)
            {
                ModelState.AddModelError("Error", "Invalid Request");
                return View("AMSMerchantWithdrawalError");
            }
           
            return View("AMSMerchantWithdrawalSuccess", response);
        }

        /// <summary>
        /// Called as the user ticks rows. It updates the stored list and returns the new selected
        /// total.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UpdateWithdrawalAmount(long? amount, bool? isChecked, long? merchantRefID)
        {
            List<AggAMSTransactionSearch> transactions = new List<AggAMSTransactionSearch>();
            decimal totalAmount = 0;
            if (TempData["WithdrawalAmount"] != null)
                transactions = (List<AggAMSTransactionSearch>)TempData["WithdrawalAmount"];
            // When both amount and merchantRefID are given, only rows whose MerchantRefID string
            // equals the number's text change; merchantRefID 42 matches "42". Otherwise every row
            // is set, which acts as select or clear all. amount is only tested for presence and
            // never summed. A null isChecked counts as false.
            if (amount != null && merchantRefID!=null)
                transactions.Where(x => x.MerchantRefID == merchantRefID.GetValueOrDefault().ToString()).ToList().ForEach(s => s.IsWithdrawal = isChecked.GetValueOrDefault());
            else
                transactions.ForEach(s => s.IsWithdrawal = isChecked.GetValueOrDefault());
            totalAmount = transactions.Where(x => x.IsWithdrawal == true).Sum(x => x.WithdrawalAmount);
            // The changed list is written back and kept, so AMSMerchantWithdrawal sees these flags
            // on the next request.
            TempData["WithdrawalAmount"] = transactions;
            TempData.Keep();
            // The total is returned through ConvertFromPiaster with the same BankCurrency value
            // Index used to scale amounts into minor units.
            return Json( new { result = true, SelectedAmount = totalAmount.ConvertFromPiaster(Convert.ToInt32(CurrentUser.BankCurrency)) }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists past withdrawals for the current aggregator, one grid page at a time or as an
        /// export.
        /// </summary>
        [AuthorizeRolesAttribute("AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult WithdrawalHistory(WithdrawalHistoryModel model)
        {
            var req = new SearchWithdrawalHistoryReq
            {
                DisplayLength = int.MaxValue,
                DisplayStart = 0,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),
                AggregatorId = (long?)CurrentUser.Profile.MerchantRefId.GetValueOrDefault()

            };


            // With no dates given, the history covers only today, from 00:00:00 to 23:59:59.
            if (model.startDate == null) { model.startDate = System.DateTime.Today; }
            if (model.endDate == null) { model.endDate = System.DateTime.Today.AddDays(1).AddSeconds(-1); }
            if (model.startDate != null)
                req.startDate = model.startDate;
            if (model.endDate != null)
                req.endDate = model.endDate;

            // The page offset is length × page − length, so a length of 10 on page 3 starts at 20
            // and page 1 starts at 0.
            req.DisplayLength = PortalConstants.GridDisplayLength;
            req.DisplayStart = (req.DisplayLength * model.grid_page) - req.DisplayLength;

            if (model.IsForExport)
            {
                req.IsForExport = true;
                req.DisplayLength = int.MaxValue;
                req.DisplayStart = 0;
            }

            var resp = SecureExecute(TransactionManagementHelper.Instance.SearchWithdrawalHistory, req);

            // A null response leaves the result, count and page fields of the model unset.
            if (resp != null)
            {

                model.TransactionQueryResult = resp.TransactionlList;
                model.DecimalFraction = resp.DecimalFraction;
                model.ItemsCount = resp.TotalCount;
                model.CurrentPage = model.grid_page;
            }

            req.DisplayLength = PortalConstants.GridDisplayLength;
            req.DisplayStart = (req.DisplayLength * model.grid_page) - req.DisplayLength;

            // The export reply follows the same errorOccured rule as Index.
            if (model.IsForExport)
            {
                if (resp != null && resp.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(resp.ExportFileUrl))
                {
                    return Json(new { fileName = GetExportFileUrl(resp.ExportFileUrl), errorOccured = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { errorOccured = false }, JsonRequestBehavior.AllowGet);
                }

            }
            else if (Request.IsAjaxRequest())
                return PartialView("_ViewAllWithdrawalHistory", model);

            return View("WithdrawalHistory", model);
        }
        /// <summary>
        /// Shows the rows of one withdrawal, chosen by model.Id, optionally narrowed to one
        /// merchant.
        /// </summary>
        [AuthorizeRolesAttribute("AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
        public ActionResult WithdrawalHistoryDetails(WithdrawalHistoryDetailsModel model)
        {
            var req = new SearchWithdrawalHistoryDetailsReq
            {
                DisplayLength = int.MaxValue,
                DisplayStart = 0,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),
                WithdrawalHistoryId = (long?)model.Id,
            };

            // As in Index, the merchant filter is sent only when the id is positive.
            if (model.MerchantRefID > 0)
                req.MerchantRefId = model.MerchantRefID;

            // Paging follows the same length × page − length rule, and export overrides it to
            // return every row.
            req.DisplayLength = PortalConstants.GridDisplayLength;
            req.DisplayStart = (req.DisplayLength * model.grid_page) - req.DisplayLength;

            if (model.IsForExport)
            {
                req.IsForExport = true;
                req.DisplayLength = int.MaxValue;
                req.DisplayStart = 0;
            }

            var resp = SecureExecute(TransactionManagementHelper.Instance.SearchWithdrawalHistoryDetails, req);

            if (resp != null)
            {
                model.TransactionQueryResult = resp.TransactionlList;
                model.DecimalFraction = resp.DecimalFraction;
                model.ItemsCount = resp.TotalCount;
                model.CurrentPage = model.grid_page;
            }

            if (model.IsForExport)
            {
                if (resp != null && resp.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(resp.ExportFileUrl))
                {
                    return Json(new { fileName = GetExportFileUrl(resp.ExportFileUrl), errorOccured = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { errorOccured = false }, JsonRequestBehavior.AllowGet);
                }

            }
            else if (Request.IsAjaxRequest())
                return PartialView("_ViewAllWithdrawalHistoryDetails", model);

            return View("WithdrawalHistoryDetails", model);
        }
    /// <summary>
    /// Returns merchants matching searchTxt as select items for a lookup control.
    /// </summary>
    [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankMerchants(string searchTxt)
        {
            long? bankId = null;
            // Only the three SuperUser types, Support and SupportSupervisor are scoped to their
            // profile's bank, with 0 when it has none; every other user type passes a null bank
            // id.
            if (!(CurrentUser.UserType != SystemUserType.SuperUser_Functional
                && CurrentUser.UserType != SystemUserType.SuperUser
                && CurrentUser.UserType != SystemUserType.SuperUser_Highest
                && CurrentUser.UserType != SystemUserType.Support)
                || CurrentUser.UserType == SystemUserType.SupportSupervisor)
            {
                bankId = CurrentUser.Profile.BankId ?? 0;
            }

            // The lookup is asked for merchant entries under the current user's MerchantRefId,
            // filtered by the search text, with "Select..." as the placeholder entry; each entry
            // becomes a SelectListItem.
            var data = CommunicationHelper.LookupManagementHelper.Instance.GetLookupWithSerach(
                Framework.Definitions.LookupEntitiesWithSearch.Merchant,
                bankId,
                true,
                false,
                "Select...",
                null,
                null,
                null,
                SupportChannel.All,
                CurrentUser.Profile.MerchantRefId,
                null,
                null,
                searchTxt,
                null)
                .Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() })
                .ToList();

            var truncateddata = new
            {
                Result = true,
                Values = data
            };
            // Sets the JSON Config to allow MaxJsonLength
            JsonResult result = new JsonResult()
            {
                Data = JsonConvert.SerializeObject(truncateddata),
                MaxJsonLength = int.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
            // Data is already a serialized string, so the client receives that JSON text as a JSON
            // string and must parse it a second time. The raised MaxJsonLength keeps long merchant
            // lists from being rejected.
            return result;

        }


    }
}
