/*
 * Serves the bank-side merchant screens: a negative-balance report that pages or exports, starting
 * and stopping a bulk refund batch, a CSV report for one refund batch, a merchant lookup flag,
 * merchant document downloads, and two checks on the MDR pricing sections of a merchant form. Each
 * action builds a request object and sends it through SecureExecute to
 * MerchantManagementHelper.Instance, then turns the response into a view, a partial view, JSON
 * with a status flag, or a file. The two MDR checks are private, take the same MerchantViewModel,
 * and return false at the first section that breaks their rule.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.MerchantMessages;
using CommunicationHelper;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.ViewModels;
using CTMS.Constants;
using Portal.Base;
using Portal.Helpers;
using SOLRANEX.Security;
using Framework.Definitions.Transform;
using SOLRANEX.Utilities;

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController
    {
        /// <summary>
        /// Serves both the first page load and later grid paging, sorting and export requests. When
        /// the request asks for an export, it answers with JSON before any view is rendered.
        /// </summary>
        [AuthorizeRoles(new string[] { "BankMerchantsAdministrator", "BankFinancial" })]
        public ActionResult MerchantNegativeBalanceReport(MerchantNegativeBalanceSearchModel model)
        {
            // A search model saved in TempData before a redirect replaces whatever the binder
            // built from the query string. Reading it this way also marks the TempData entry for
            // removal at the end of the request.
            if (TempData["SearchValues"] != null)
            {
                model = (MerchantNegativeBalanceSearchModel)TempData["SearchValues"];
            }

            if (model != null)
            {
                // Missing ids fall back to 0. The bank always comes from the signed-in user's
                // profile and never from the request.
                var fetchReq = new SearchMerchantNegativeBalanceReq()
                {
                    MerchantRefId = model.MerchantRefId ?? 0,
                    BankId = CurrentUser.Profile.BankId ?? 0,
                    DisplayLength = PortalConstants.GridDisplayLength,
                };

                // Turns a 1-based page number into a row offset. For example, a page length of 10
                // and grid_page 3 give 30 - 10 = 20 rows skipped.
                fetchReq.DisplayStart = fetchReq.DisplayLength * model.grid_page - fetchReq.DisplayLength;
                fetchReq.SortCol = model.grid_column;
                fetchReq.SortDir = model.grid_dir.ToString();

                // An export asks for every row from the start in one request, so it ignores the
                // page and sort offset worked out above.
                if (model.IsForExport)
                {
                    fetchReq.DisplayLength = int.MaxValue;
                    fetchReq.DisplayStart = 0;
                    fetchReq.IsForExport = true;
                }

                int currentPageIndex = 0;

                // An explicit CurrentPageIndex wins over grid_page for on-screen paging. It is
                // copied back into grid_page so that CurrentPage, set after the search, shows the
                // page that was actually fetched.
                if (model.CurrentPageIndex != null && !model.IsForExport)
                {
                    fetchReq.DisplayStart = PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault() - PortalConstants.GridDisplayLength;
                    currentPageIndex = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = currentPageIndex;
                }
                else
                {
                    currentPageIndex = model.grid_page;
                }

                var fetchRes = SecureExecute(MerchantManagementHelper.Instance.SearchMerchantNegativeBalance, fetchReq);

                // When there is no response, the model keeps whatever lists and counts it was
                // bound with.
                if (fetchRes != null)
                {
                    model.MerchantBalances = fetchRes.MerchantBalances;
                    model.ItemsCount = fetchRes.TotalCount;
                    model.CurrentPage = model.grid_page;
                }

                if (model.IsForExport)
                {
                    // Success needs three things: a response, a Success status and a non-blank
                    // ExportFileUrl. The URL passes through GetExportFileUrl before it is
                    // returned; any other outcome gives status false.
                    if (fetchRes != null && fetchRes.Success == Framework.Definitions.SuccessEnum.Success && !string.IsNullOrWhiteSpace(fetchRes.ExportFileUrl))
                    {
                        return Json(new
                        {
                            url = GetExportFileUrl(fetchRes.ExportFileUrl),
                            status = true
                        }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new
                        {
                            status = false
                        }, JsonRequestBehavior.AllowGet);
                    }
                }
            }

            // Ajax grid requests get only the records partial, so the page can swap the grid
            // without reloading the whole layout.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_ViewAllRecordsMerchantNegativeBalance", model);
            }

            return View(model);
        }

        /// <summary>
        /// Asks the service to process the bulk refund batch with the given master id. The JSON
        /// status is true only when a response arrives and it reports Success; a null response or
        /// any other status gives false.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "BankFinancial" })]
        public ActionResult BulkRefundSave(long bulkRefundMasterId)
        {
            var req = new SaveBulkRefundReq { BulkRefundMasterId = bulkRefundMasterId };

            var res = SecureExecute(MerchantManagementHelper.Instance.SaveBulkRefund, req);

            if (res != null && res.Success == Framework.Definitions.SuccessEnum.Success)
            {
                return Json(new { status = true }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { status = false }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Stops a bulk refund batch. A successful call can still return status false: when Errors
        /// is not null, the first error goes back as the message. For example, a Success response
        /// with Errors ["x"] gives status false with message "x", and a null Errors gives status
        /// true with an empty message.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new string[] { "BankFinancial" })]
        public ActionResult BulkRefundSaveStop(long bulkRefundMasterId)
        {
            var req = new StopSaveBulkRefundReq { BulkRefundMasterId = bulkRefundMasterId };

            var res = SecureExecute(MerchantManagementHelper.Instance.StopSaveBulkRefund, req);

            if (res != null && res.Success == Framework.Definitions.SuccessEnum.Success)
            {
                return Json(new { status = res.Errors == null, message = res.Errors != null ? res.Errors.FirstOrDefault() : ""}, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { status = false, message = "An error occured." }, JsonRequestBehavior.AllowGet);
            }
        }



        /// <summary>
        /// Builds a CSV for one bulk refund batch. isValidationReport picks between two layouts:
        /// the upload validation report and the execution report.
        /// </summary>
        [AuthorizeRoles(new string[] { "BankFinancial" })]
        public ActionResult BulkRefundMasterReport(BulkRefundDetailsSearchModel model, bool isValidationReport)
        {
            // Asks for every detail row in one page, starting at row 0. A null BulkRefundMasterId
            // is sent as 0.
            var fetchReq = new SearchBulkRefundDetailsReq()
            {
                DisplayLength = int.MaxValue,
                DisplayStart = 0,
                BulkRefundMasterId = model.BulkRefundMasterId ?? 0,

            };


            fetchReq.SortCol = model.grid_column;
            fetchReq.SortDir = model.grid_dir.ToString();

            var fetchRes = SecureExecute(MerchantManagementHelper.Instance.SearchBulkRefundDetails, fetchReq);

            if (fetchRes != null)
            {
                model.BulkRefundDetailsList = fetchRes.BulkRefundDetails;
                model.ItemsCount = fetchRes.TotalCount;
            }

            // This is a deferred LINQ query. The Any, ToList and foreach calls below each
            // enumerate it again, and the Where filter applied in the validation branch wraps it.
            // Rows come out in RowNum order.
            var resultMerchants =
                     model.BulkRefundDetailsList.OrderBy(x => x.RowNum).Select((b) =>
                      new
                      {
                          Status = b.Status,
                          SystemReference = b.SystemReference,
                          Message = b.Message,
                          TransactionAmount = b.TransactionAmount,
                          RowNum = b.RowNum,
                          ExternalTxnId = b.ExternalTxnId

                      });

            StringBuilder sb = new StringBuilder();
            var csvMerchantValidationReport = string.Empty;

            // The validation layout keeps only rows whose Status is 1 and writes three columns.
            // The execution layout keeps every row and writes five columns, including amount and
            // external id.
            if (isValidationReport)
            {
                csvMerchantValidationReport = $"{"Bulk Refund Upload Report Tikect Id"}{model.BulkRefundMasterId}.csv";
                resultMerchants = resultMerchants.Where(x => x.Status == 1);

                sb.AppendLine("Row_Number,SystemReference,Message");

                if (resultMerchants.Any())
                {
                    if (resultMerchants.ToList().Count > 0)
                    {
                        foreach (var merchant in resultMerchants)
                        {
                            // Values are joined with commas as they are, with no quoting or
                            // escaping, so the header line fixes the column order.
                            sb.AppendLine($"{merchant.RowNum},{merchant.SystemReference},{merchant.Message}");
                        }
                    }
                }
            }
            else
            {
                csvMerchantValidationReport = $"{"Bulk Refund Execution Report Tikect Id"}{model.BulkRefundMasterId}.csv";

                sb.AppendLine("Row_Number,SystemReference,Amount,ExternalTxnId,Message");

                if (resultMerchants.Any())
                {
                    if (resultMerchants.ToList().Count > 0)
                    {
                        foreach (var merchant in resultMerchants)
                        {
                            sb.AppendLine($"{merchant.RowNum},{merchant.SystemReference},{merchant.TransactionAmount},{merchant.ExternalTxnId},{merchant.Message}");
                        }
                    }
                }

            }

            // Encoding.GetBytes does not add a preamble on its own. Putting the BOM character in
            // front of the text makes the file start with the UTF-8 byte order mark, which tells
            // CSV readers the encoding. The second constructor argument makes GetBytes throw on
            // invalid surrogate characters.
            UTF8Encoding utf8 = new UTF8Encoding(true, true);
            var byteOrderMark = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            return File(utf8.GetBytes(byteOrderMark + sb.AddUnicodeDisclaimer(false)), "text/csv; charset=UTF-8", csvMerchantValidationReport);
        }

        /// <summary>
        /// Returns hasmVisa true only when a merchant comes back and its mVisaAccountId is not
        /// null. A null response or a missing merchant returns false.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CheckMerchantHasmVisa(int merchantRefId)
        {
            bool hasmVisa = false;
            var fetchReq = new FetchMerchantReq { MerchantRefId = merchantRefId };
            var fetchRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, fetchReq);
            if (fetchRes != null)
            {
                if (fetchRes.Merchant != null)
                {
                    hasmVisa = fetchRes.Merchant.mVisaAccountId != null;
                }
            }
            return Json(new { hasmVisa = hasmVisa }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// urlData is an encrypted relative path to a merchant document. The file is served only
        /// after the merchant's data access check and a folder match.
        /// </summary>
        public ActionResult DownloadDocument(string urlData)
        {
            if (!string.IsNullOrWhiteSpace(urlData))
            {
                try
                {
                    var data = RC4DataEncryption.DecryptData(urlData);
                    var urlSplitted = (data.Split('/'));

                    var fetchMerchantReq = new FetchMerchantReq()
                    {
                        MerchantId = Convert.ToInt64(urlSplitted[urlSplitted.Length - 2]),
                    };
                    var fetchMerchantRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, fetchMerchantReq);
                    // Runs the data authorization check with the owning merchant's bank and
                    // reference id before anything is read from disk.
                    CheckDataAuth(fetchMerchantRes.Merchant.BankId, fetchMerchantRes.Merchant.MerchantRefId);

                    var fileName = urlSplitted[urlSplitted.Length - 1];

                    // The MIME type comes from the file extension of the decrypted path and is
                    // prefixed with "data:".
                    var type = "data:" + MimeMapping.GetMimeMapping(data);

                    // Both sides go through Path.GetFullPath, so any ".." segments are resolved
                    // before the comparison. The file's parent directory must equal the merchant's
                    // folder exactly, which means files in subfolders also fall through to the
                    // FileArchived view. The file must also exist.
                    var merchantFolder = Path.GetFullPath(Server.MapPath(MerchantDocumentsFolder + "/" + urlSplitted[urlSplitted.Length - 2]));
                    if (Path.GetDirectoryName(Path.GetFullPath(Server.MapPath(data))) == merchantFolder && System.IO.File.Exists(Server.MapPath(data)))
                    {
                        return File(Server.MapPath(data), type, fileName);
                    }
                    else
                    {
                        return View("FileArchived");
                    }
                    
                }
                catch (Exception)
                {
                }

            }
            // A blank urlData, or any exception from decryption, parsing, the merchant fetch or
            // the file checks, ends here. MVC turns a null action result into an empty response.
            return null;
        }

        /// <summary>
        /// Rejects negative MDRFlat, MinMDRLimits, MaxMDRLimits or MDRValue in any non-null section
        /// and returns false at the first such section. Zero is allowed, and sections that are null
        /// are skipped.
        /// </summary>
        private bool CheckeMDRValues(MerchantViewModel model)
        {
            if (model._MDRVisa_MasterCardWebTerminal != null)
                if (model._MDRVisa_MasterCardWebTerminal.MDRFlat < 0 || model._MDRVisa_MasterCardWebTerminal.MinMDRLimits < 0 || model._MDRVisa_MasterCardWebTerminal.MaxMDRLimits < 0 || model._MDRVisa_MasterCardWebTerminal.MDRValue < 0)
                    return false;

            if (model._MDRVisa_MasterCardVPOSCardPresent != null)
                if (model._MDRVisa_MasterCardVPOSCardPresent.MDRFlat < 0 || model._MDRVisa_MasterCardVPOSCardPresent.MinMDRLimits < 0 || model._MDRVisa_MasterCardVPOSCardPresent.MaxMDRLimits < 0 || model._MDRVisa_MasterCardVPOSCardPresent.MDRValue < 0)
                    return false;

            if (model._MDRVisa_MasterCardVPOSCardNotPresent != null)
                if (model._MDRVisa_MasterCardVPOSCardNotPresent.MDRFlat < 0 || model._MDRVisa_MasterCardVPOSCardNotPresent.MinMDRLimits < 0 || model._MDRVisa_MasterCardVPOSCardNotPresent.MaxMDRLimits < 0 || model._MDRVisa_MasterCardVPOSCardNotPresent.MDRValue < 0)
                    return false;

            if (model._MDRVisa_MasterCardPOS != null)
                if (model._MDRVisa_MasterCardPOS.MDRFlat < 0 || model._MDRVisa_MasterCardPOS.MinMDRLimits < 0 || model._MDRVisa_MasterCardPOS.MaxMDRLimits < 0 || model._MDRVisa_MasterCardPOS.MDRValue < 0)
                    return false;

            if (model._MDRVisa_MasterCardMPOS != null)
                if (model._MDRVisa_MasterCardMPOS.MDRFlat < 0 || model._MDRVisa_MasterCardMPOS.MinMDRLimits < 0 || model._MDRVisa_MasterCardMPOS.MaxMDRLimits < 0 || model._MDRVisa_MasterCardMPOS.MDRValue < 0)
                    return false;

            if (model._MDRDomesticCardVPOSCardPresent != null)
                if (model._MDRDomesticCardVPOSCardPresent.MDRFlat < 0 || model._MDRDomesticCardVPOSCardPresent.MinMDRLimits < 0 || model._MDRDomesticCardVPOSCardPresent.MaxMDRLimits < 0 || model._MDRDomesticCardVPOSCardPresent.MDRValue < 0)
                    return false;

            if (model._MDRDomesticCardVPOSCardNotPresent != null)
                if (model._MDRDomesticCardVPOSCardNotPresent.MDRFlat < 0 || model._MDRDomesticCardVPOSCardNotPresent.MinMDRLimits < 0 || model._MDRDomesticCardVPOSCardNotPresent.MaxMDRLimits < 0 || model._MDRDomesticCardVPOSCardNotPresent.MDRValue < 0)
                    return false;

            if (model._MDRDomesticCardWebTerminal != null)
                if (model._MDRDomesticCardWebTerminal.MDRFlat < 0 || model._MDRDomesticCardWebTerminal.MinMDRLimits < 0 || model._MDRDomesticCardWebTerminal.MaxMDRLimits < 0 || model._MDRDomesticCardWebTerminal.MDRValue < 0)
                    return false;

            if (model._MDRDomesticCardMPOS != null)
                if (model._MDRDomesticCardMPOS.MDRFlat < 0 || model._MDRDomesticCardMPOS.MinMDRLimits < 0 || model._MDRDomesticCardMPOS.MaxMDRLimits < 0 || model._MDRDomesticCardMPOS.MDRValue < 0)
                    return false;

            if (model._MDRDomesticCardPOS != null)
                if (model._MDRDomesticCardPOS.MDRFlat < 0 || model._MDRDomesticCardPOS.MinMDRLimits < 0 || model._MDRDomesticCardPOS.MaxMDRLimits < 0 || model._MDRDomesticCardPOS.MDRValue < 0)
                    return false;

            if (model._MDRDomesticCardQR != null)
                if (model._MDRDomesticCardQR.MDRFlat < 0 || model._MDRDomesticCardQR.MinMDRLimits < 0 || model._MDRDomesticCardQR.MaxMDRLimits < 0 || model._MDRDomesticCardQR.MDRValue < 0)
                    return false;

            if (model._MDRmVisaQR != null)
                if (model._MDRmVisaQR.MDRFlat < 0 || model._MDRmVisaQR.MinMDRLimits < 0 || model._MDRmVisaQR.MaxMDRLimits < 0 || model._MDRmVisaQR.MDRValue < 0)
                    return false;

            if (model._MDRmVisaPOS != null)
                if (model._MDRmVisaPOS.MDRFlat < 0 || model._MDRmVisaPOS.MinMDRLimits < 0 || model._MDRmVisaPOS.MaxMDRLimits < 0 || model._MDRmVisaPOS.MDRValue < 0)
                    return false;

            if (model._MDRmVisaMPOS != null)
                if (model._MDRmVisaMPOS.MDRFlat < 0 || model._MDRmVisaMPOS.MinMDRLimits < 0 || model._MDRmVisaMPOS.MaxMDRLimits < 0 || model._MDRmVisaMPOS.MDRValue < 0)
                    return false;

            if (model._MDRmVisaWebTerminal != null)
                if (model._MDRmVisaWebTerminal.MDRFlat < 0 || model._MDRmVisaWebTerminal.MinMDRLimits < 0 || model._MDRmVisaWebTerminal.MaxMDRLimits < 0 || model._MDRmVisaWebTerminal.MDRValue < 0)
                    return false;

            if (model._MDRWallet_TahweelQR != null)
                if (model._MDRWallet_TahweelQR.MDRFlat < 0 || model._MDRWallet_TahweelQR.MinMDRLimits < 0 || model._MDRWallet_TahweelQR.MaxMDRLimits < 0 || model._MDRWallet_TahweelQR.MDRValue < 0)
                    return false;

            if (model._MDRWallet_TahweelMPOS != null)
                if (model._MDRWallet_TahweelMPOS.MDRFlat < 0 || model._MDRWallet_TahweelMPOS.MinMDRLimits < 0 || model._MDRWallet_TahweelMPOS.MaxMDRLimits < 0 || model._MDRWallet_TahweelMPOS.MDRValue < 0)
                    return false;

            if (model._MDRWallet_TahweelPOS != null)
                if (model._MDRWallet_TahweelPOS.MDRFlat < 0 || model._MDRWallet_TahweelPOS.MinMDRLimits < 0 || model._MDRWallet_TahweelPOS.MaxMDRLimits < 0 || model._MDRWallet_TahweelPOS.MDRValue < 0)
                    return false;

            if (model._MDRWallet_TahweelWebTerminal != null)
                if (model._MDRWallet_TahweelWebTerminal.MDRFlat < 0 || model._MDRWallet_TahweelWebTerminal.MinMDRLimits < 0 || model._MDRWallet_TahweelWebTerminal.MaxMDRLimits < 0 || model._MDRWallet_TahweelWebTerminal.MDRValue < 0)
                    return false;


            return true;
        }

        /// <summary>
        /// Requires MaxMDRLimits to be at least MinMDRLimits in each non-null section it lists. For
        /// example, Min 5 and Max 3 fail, while Min 5 and Max 5 pass. The set of sections here is
        /// not the same as in CheckeMDRValues, so a new section has to be added to each method
        /// separately.
        /// </summary>
        private bool IsValidMDR(MerchantViewModel model)
        {
            if (model._MDRVisa_MasterCardWebTerminal != null)
                if (model._MDRVisa_MasterCardWebTerminal.MaxMDRLimits < model._MDRVisa_MasterCardWebTerminal.MinMDRLimits)
                    return false;

            if (model._MDRVisa_MasterCardVPOSCardPresent != null)
                if (model._MDRVisa_MasterCardVPOSCardPresent.MaxMDRLimits < model._MDRVisa_MasterCardVPOSCardPresent.MinMDRLimits)
                    return false;

            if (model._MDRVisa_MasterCardVPOSCardNotPresent != null)
                if (model._MDRVisa_MasterCardVPOSCardNotPresent.MaxMDRLimits < model._MDRVisa_MasterCardVPOSCardNotPresent.MinMDRLimits)
                    return false;

            if (model._MDRVisa_MasterCardQR != null)
                if (model._MDRVisa_MasterCardQR.MaxMDRLimits < model._MDRVisa_MasterCardQR.MinMDRLimits)
                    return false;

            if (model._MDRVisa_MasterCardMPOS != null)
                if (model._MDRVisa_MasterCardMPOS.MaxMDRLimits < model._MDRVisa_MasterCardMPOS.MinMDRLimits)
                    return false;

            if (model._MDRVisa_MasterCardPOS != null)
                if (model._MDRVisa_MasterCardPOS.MaxMDRLimits < model._MDRVisa_MasterCardPOS.MinMDRLimits)
                    return false;

            if (model._MDRDomesticCardVPOSCardPresent != null)
                if (model._MDRDomesticCardVPOSCardPresent.MaxMDRLimits < model._MDRDomesticCardVPOSCardPresent.MinMDRLimits)
                    return false;

            if (model._MDRDomesticCardVPOSCardNotPresent != null)
                if (model._MDRDomesticCardVPOSCardNotPresent.MaxMDRLimits < model._MDRDomesticCardVPOSCardNotPresent.MinMDRLimits)
                    return false;

            if (model._MDRDomesticCardWebTerminal != null)
                if (model._MDRDomesticCardWebTerminal.MaxMDRLimits < model._MDRDomesticCardWebTerminal.MinMDRLimits)
                    return false;

            if (model._MDRDomesticCardMPOS != null)
                if (model._MDRDomesticCardMPOS.MaxMDRLimits < model._MDRDomesticCardMPOS.MinMDRLimits)
                    return false;

            if (model._MDRDomesticCardPOS != null)
                if (model._MDRDomesticCardPOS.MaxMDRLimits < model._MDRDomesticCardPOS.MinMDRLimits)
                    return false;

            if (model._MDRDomesticCardQR != null)
                if (model._MDRDomesticCardQR.MaxMDRLimits < model._MDRDomesticCardQR.MinMDRLimits)
                    return false;

            if (model._MDRmVisaQR != null)
                if (model._MDRmVisaQR.MaxMDRLimits < model._MDRmVisaQR.MinMDRLimits)
                    return false;

            if (model._MDRmVisaMPOS != null)
                if (model._MDRmVisaMPOS.MaxMDRLimits < model._MDRmVisaMPOS.MinMDRLimits)
                    return false;

            if (model._MDRmVisaPOS != null)
                if (model._MDRmVisaPOS.MaxMDRLimits < model._MDRmVisaPOS.MinMDRLimits)
                    return false;

            if (model._MDRmVisaWebTerminal != null)
                if (model._MDRmVisaWebTerminal.MaxMDRLimits < model._MDRmVisaWebTerminal.MinMDRLimits)
                    return false;

            if (model._MDRWallet_TahweelQR != null)
                if (model._MDRWallet_TahweelQR.MaxMDRLimits < model._MDRWallet_TahweelQR.MinMDRLimits)
                    return false;

            if (model._MDRWallet_TahweelMPOS != null)
                if (model._MDRWallet_TahweelMPOS.MaxMDRLimits < model._MDRWallet_TahweelMPOS.MinMDRLimits)
                    return false;

            if (model._MDRWallet_TahweelPOS != null)
                if (model._MDRWallet_TahweelPOS.MaxMDRLimits < model._MDRWallet_TahweelPOS.MinMDRLimits)
                    return false;

            if (model._MDRWallet_TahweelWebTerminal != null)
                if (model._MDRWallet_TahweelWebTerminal.MaxMDRLimits < model._MDRWallet_TahweelWebTerminal.MinMDRLimits)
                    return false;
            return true;
        }
    }
}
