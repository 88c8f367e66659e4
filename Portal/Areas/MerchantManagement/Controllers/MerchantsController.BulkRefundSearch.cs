/*
 * Handles bulk refund CSV uploads and three paged searches: bulk refund batches, the rows inside
 * one batch, and merchant balances. An upload passes through file checks, is saved under
 * BulkRefundFiles with a GUID name, goes through an antivirus scan and is parsed into a DataTable.
 * It then runs ordered content checks, and its rows are sent as a JSON string in a
 * ValidateBulkRefundReq through SecureExecute. The search actions follow one pattern: take the
 * model from TempData["SearchValues"] when present, turn the page number into a row offset, widen
 * to every row when exporting, and call the helper. They then answer with JSON for an Ajax export,
 * a partial grid for other Ajax calls, or the full view.
 */
using AntiVirus;
using CTMS.Constants;
using CTMS.Helper;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.MerchantMessages;
using CommunicationHelper;
using Framework.Definitions;
using Portal.Base;
using Portal.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Mvc;
using Portal.ViewModels;
using Portal.Areas.MerchantManagement.ViewModels;

namespace Portal.Areas.MerchantManagement.Controllers
{
    [AuthorizeRoles(Roles = "Admin,BankAdmin,BankFinancial,BankMerchantsAdministrator,AccountingAdmin,Merchant,AggregatorAccountAdmin,AggregatorMerchantAdmin,BankMerchantReviewer,Bank")]

    public partial class MerchantsController : BaseController
    {

        /// <summary>
        /// Only BankFinancial users may upload, a narrower set than the class-level roles. Content
        /// problems are reported through ViewBag.Error on the _RefundFileUpload partial, while
        /// file-check and scan failures throw SOLRANEXSystemException.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(Roles = "BankFinancial")]
        public ActionResult BulkRefundUpload(BulkRefundUploadViewModel model, HttpPostedFileBase attachments)
        {
            // The file check runs only when a file was posted, and a failure throws instead of
            // returning the form; a missing file falls through to the ErrorInBulkUpload message at
            // the end.
            if (attachments != null)
            {
                var Files = new List<HttpPostedFileBase> { attachments };
                if (!this.IsValidFile(Files, 5, new List<string>() { ".csv" }, true))
                    throw new SOLRANEXSystemException("Invalid File");
            }
            // An invalid model or a missing file skips all processing and reaches the final return
            // below.
            if (ModelState.IsValid && attachments != null)
            {
                var extension = Path.GetExtension(attachments.FileName);
                // Only an exact ".csv" extension is processed; any other extension gets the
                // FileUpoadFileNotCsv message.
                if (extension == ".csv")
                {
                    // The GUID name keeps uploads from overwriting one another. ReturnPath and
                    // savedFileName name the same file, built by concatenation and Path.Combine
                    // respectively; ReturnPath is the one parsed and sent to the backend.
                    string ext = Guid.NewGuid().ToString() + Path.GetExtension(attachments.FileName);
                    string ReturnPath = Server.MapPath("~/BulkRefundFiles/") + ext;

                    String savedFileName = string.Empty;
                    byte[] fileData = null;
                    fileData = new byte[attachments.InputStream.Length];
                    string FilePath = Path.Combine(Server.MapPath("~/BulkRefundFiles"));
                    savedFileName = Path.Combine(FilePath, ext);
                    attachments.InputStream.Read(fileData, 0, (int)attachments.InputStream.Length);
                    // The folder must exist before SaveAs writes into it, so it is created on
                    // first use.
                    if (!Directory.Exists(FilePath))
                        Directory.CreateDirectory(FilePath);
                    attachments.SaveAs(savedFileName);

                    try
                    {
                        // The scan is given the whole BulkRefundFiles folder, not just the new
                        // file. An exception from the scanner is what rejects the upload here, and
                        // the saved file is deleted before rethrowing as "Invalid File".
                        AntiVirus.Scanner scanner = new AntiVirus.Scanner();
                        ScanResult result = scanner.ScanAndClean(FilePath);
                    }
                    catch (Exception ex)
                    {
                        System.IO.File.Delete(savedFileName);
                        throw new SOLRANEXSystemException("Invalid File");
                    }

                    List<string> columnNames = new List<string>();
                    bool isEmptyRow;
                    bool hasLessRows;
                    bool hasInjectionScripr;
                    // The parser returns the rows and fills the column names and three flags,
                    // which the branches below test in a fixed order.
                    var dt = CSVHandler.DataTableFromCSV(ReturnPath, out columnNames, out isEmptyRow, out hasLessRows, out hasInjectionScripr);
                    // Checks run in this order, and the first failure wins: injection content,
                    // structure, empty row, no data rows, then the row limit. A file with both an
                    // injection hit and a bad header reports only the injection message.
                    if (hasInjectionScripr)
                    {
                        ViewBag.Error = "File conatains CSV injection script.";
                        return PartialView("_RefundFileUpload", model);
                    }
                    else if (!(!hasLessRows && columnNames.Count > 0) || !CSVHandler.ValidateBulkRefundCols(columnNames))
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_RefundFileUpload", model);
                    }
                    else if (isEmptyRow)
                    {
                        ViewBag.Error = "Empty row is not valid.";
                        return PartialView("_RefundFileUpload", model);
                    }
                    else if (dt == null || dt.Rows.Count < 1)
                    {
                        ViewBag.Error = "No data in file to save.";
                        return PartialView("_RefundFileUpload", model);
                    }
                    else if (dt.Rows.Count > 10000)
                    {
                        ViewBag.Error = "Maximum 10000 Refund Per File";
                        return PartialView("_RefundFileUpload", model);
                    }



                    var refund = string.Empty;

                    try
                    {
                        // Each DataRow becomes a dictionary from column name to cell value, so a
                        // file with columns A and B gives one two-entry dictionary per row.
                        // DataContractJsonSerializer writes such dictionaries as arrays of
                        // Key/Value objects.
                        var serializedList = dt.AsEnumerable()
                       .Select(r => r.Table.Columns.Cast<DataColumn>().Select(
                   c => new KeyValuePair<string, object>(c.ColumnName, r[c.Ordinal])
               ).ToDictionary(z => z.Key, z => z.Value)
           ).ToList();


                        DataContractJsonSerializer ser = new DataContractJsonSerializer(serializedList.GetType());

                        MemoryStream stream = new MemoryStream();
                        ser.WriteObject(stream, serializedList);
                        refund = StreamToString(stream);

                    }
                    catch (Exception ex)
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_RefundFileUpload", model);
                    }


                    // The request carries the user's original file name, the server path of the
                    // saved copy, the user and bank, the JSON rows and the row count. BankId.Value
                    // throws when the profile has no bank id.
                    var request = new ValidateBulkRefundReq
                    {
                        FileName = attachments.FileName,
                        FilePath = ReturnPath,
                        CurrentUserId = CurrentUser.Profile.UserId,
                        BankId = CurrentUser.Profile.BankId.Value,
                        Refund = refund,
                        Count = dt.Rows.Count

                    };

                    // On success the user is sent to the batch list. Otherwise the form is shown
                    // again, and this action sets no ViewBag.Error for that case.
                    var response = SecureExecute(MerchantManagementHelper.Instance.ValidateBulkRefund, request);
                    if (response.Success == SuccessEnum.Successful)
                        return RedirectToAction("BulkRefundMasterSearch");
                    else return PartialView("_RefundFileUpload", model);
                }
                ViewBag.Error = CTMS.Constants.PortalConstants.FileUpoadFileNotCsv;
                return PartialView("_RefundFileUpload", model);
            }
            // This return uses View rather than PartialView, unlike the other failure returns in
            // this action.
            ViewBag.Error = CTMS.Constants.PortalConstants.ErrorInBulkUpload;
            return View("_RefundFileUpload", model);
        }

        /// <summary>
        /// Lists bulk refund batches for the current user's bank, filtered by Id and Status.
        /// </summary>
        [AuthorizeRoles(Roles = "BankFinancial")]
        public ActionResult BulkRefundMasterSearch(BulkRefundMasterSearchModel model)
        {
            // Values in TempData replace the posted model entirely, so a search carried over from
            // another action wins over query values.
            if (TempData["SearchValues"] != null)

            {
                model = (BulkRefundMasterSearchModel)TempData["SearchValues"];
            }

            // The status list is rebuilt on every request. Its first entry has an empty Value,
            // which stands for no status filter.
            model.StatusList = new List<SelectListItem>()
                {
                    new SelectListItem() { Text = "Select...", Value ="" },
                     new SelectListItem() { Text ="Valid", Value = ((int)BulkRefundStatusEnum.Valid).ToString() },
                      new SelectListItem() { Text ="Sent", Value = ((int)BulkRefundStatusEnum.Sent).ToString() },
                       new SelectListItem() { Text ="Sent with Error", Value = ((int)BulkRefundStatusEnum.Sent_With_Error).ToString() },
                      new SelectListItem() { Text ="Invalid", Value =((int)BulkRefundStatusEnum.Invalid).ToString() },
                      new SelectListItem() { Text ="Processing", Value = ((int)BulkRefundStatusEnum.Processing).ToString() },
                      new SelectListItem() { Text ="Uploading", Value = ((int)BulkRefundStatusEnum.Uploding).ToString() },
                      new SelectListItem() { Text ="Error", Value = ((int)BulkRefundStatusEnum.Error).ToString() },
                      new SelectListItem() { Text ="Excecution Stoped", Value = ((int)BulkRefundStatusEnum.ExecutionStoped).ToString() },
                      new SelectListItem() { Text ="Partial Valid", Value = ((int)BulkRefundStatusEnum.PartialValid).ToString() }
                };

            if (model != null)
            {
                // The offset is GridDisplayLength × page − GridDisplayLength, so page 1 starts at
                // 0. With a length of 10, page 3 starts at row 20 and shows rows 21–30. A missing
                // Id or BankId is sent as 0.
                var request = new SearchBulkRefundMasterReq
                {
                    Id = model.Id.GetValueOrDefault(),
                    BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                    DisplayLength = PortalConstants.GridDisplayLength,
                    DisplayStart = PortalConstants.GridDisplayLength * model.grid_page - PortalConstants.GridDisplayLength,
                    SortCol = model.grid_column,
                    SortDir = model.grid_dir.ToString(),
                    Status = model.Status,
                };
                // An export asks for every row from the start, replacing the paging values set
                // above.
                if (model.IsForExport)
                {
                    request.DisplayLength = (int.MaxValue);
                    request.DisplayStart = 0;
                }
                var currentIndex = 0;
                // CurrentPageIndex, when given and not exporting, overrides grid_page. It is
                // written back to grid_page so the returned CurrentPage matches the page that was
                // fetched.
                if (model.CurrentPageIndex != null && !model.IsForExport)
                {
                    request.DisplayStart = (PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault()) - PortalConstants.GridDisplayLength;
                    currentIndex = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = currentIndex;
                }
                else
                {
                    currentIndex = model.grid_page;
                }
                // When SecureExecute returns null, the model keeps its earlier list and count.
                var result = SecureExecute(MerchantManagementHelper.Instance.SearchBulkRefundMaster, request);

                if (result != null)
                {
                    model.BulkRefundMasters = result.BulkRefundMasters;
                    model.ItemsCount = result.TotalCount;
                    model.CurrentPage = model.grid_page;
                }
            }

            // Ajax calls get either export JSON or the grid partial; other requests get the full
            // page.
            if (Request.IsAjaxRequest())
            {
                if (model.IsForExport)
                {
                    // The export keeps only file name, dates and status for each batch.
                    var exportedData = model.BulkRefundMasters.Select(b => new
                    {
                        b.FileName,
                        b.CreateDate,
                        b.UpdateDate,
                        b.Status
                    });
                    return Json(exportedData, JsonRequestBehavior.AllowGet);
                }
                return PartialView("_ViewAllRecordsBulkRefund", model);
            }

            return View(model);
        }

        /// <summary>
        /// Lists the rows of one bulk refund batch, chosen by BulkRefundMasterId, with optional
        /// status and system reference filters.
        /// </summary>
        [AuthorizeRoles(Roles = "BankFinancial")]
        public ActionResult BulkRefundDetailsSearch(BulkRefundDetailsSearchModel model)
        {
            if (TempData["SearchValues"] != null)

            {
                model = (BulkRefundDetailsSearchModel)TempData["SearchValues"];
            }

            // "Not Sent" carries the literal value "2", while the other options take their values
            // from BulkRefundDetailesStatusEnum.
            model.StatusList = new List<SelectListItem>()
                {
                    new SelectListItem() { Text = "Select...", Value ="" },
                     new SelectListItem() { Text ="Sending", Value = ((int)BulkRefundDetailesStatusEnum.Sending).ToString() },
                      new SelectListItem() { Text ="Sent", Value = ((int)BulkRefundDetailesStatusEnum.Sent).ToString() },
                     new SelectListItem() { Text ="Not Sent", Value ="2" },
                     new SelectListItem() { Text ="Error", Value = ((int)BulkRefundDetailesStatusEnum.Error).ToString() }
                };

            if (model != null)
            {
                // The paging offset uses the same formula as the batch search. No sort column is
                // sent, only a direction.
                var request = new SearchBulkRefundDetailsReq
                {
                    BulkRefundMasterId = model.BulkRefundMasterId.GetValueOrDefault(),
                    DisplayLength = PortalConstants.GridDisplayLength,
                    DisplayStart = PortalConstants.GridDisplayLength * model.grid_page - PortalConstants.GridDisplayLength,
                    SortDir = model.grid_dir.ToString(),
                    Status = model.Status
                };
                // The system reference filter is added only when the text is not blank, so spaces
                // alone do not filter.
                if (!string.IsNullOrWhiteSpace(model.SystemReference)) request.SystemReference = model.SystemReference;
                if (model.IsForExport)
                {
                    request.DisplayLength = (int.MaxValue);
                    request.DisplayStart = 0;
                }
                var currentIndex = 0;

                // The same page override as the batch search applies, including the write-back to
                // grid_page.
                if (model.CurrentPageIndex != null && !model.IsForExport)
                {
                    request.DisplayStart = (PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault()) - PortalConstants.GridDisplayLength;
                    currentIndex = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = currentIndex;
                }
                else
                {
                    currentIndex = model.grid_page;
                }

                var result = SecureExecute(MerchantManagementHelper.Instance.SearchBulkRefundDetails, request);

                if (result != null)
                {
                    // Besides the rows and count, the response fills in the parent batch record
                    // and an expected execution time for display.
                    model.BulkRefundDetailsList = result.BulkRefundDetails;
                    model.BulkRefundMaster = result.BulkRefundMaster;
                    model.ItemsCount = result.TotalCount;
                    model.CurrentPage = currentIndex;
                    model.ExepectedExecutionTime = result.ExepectedExecutionTime;
                }
            }

            if (Request.IsAjaxRequest())
            {
                if (model.IsForExport)
                {
                    // Unlike the other exports, the detail rows are returned whole, with no
                    // projection.
                    var exportedData = model.BulkRefundDetailsList;
                    return Json(exportedData, JsonRequestBehavior.AllowGet);
                }
                return PartialView("_ViewAllRecordsBulkRefundDetails", model);
            }
            return View(model);
        }

        /// <summary>
        /// Lists merchant balances, paged and sortable. BankMerchantsAdministrator users can also
        /// reach this action.
        /// </summary>
        [AuthorizeRoles(Roles = "BankMerchantsAdministrator,BankFinancial")]
        public ActionResult MerchantBalanceReport(MerchantBalanceSearchModel model)
        {
            if (TempData["SearchValues"] != null)
            {
                model = (MerchantBalanceSearchModel)TempData["SearchValues"];
            }
            if (model != null)
            {
                // A missing MerchantRefId is sent as 0. The offset follows the same page formula
                // as the other searches.
                var request = new SearchMerchantBalanceReq()
                {
                    MerchantRefId = model.MerchantRefId.GetValueOrDefault(),
                    DisplayLength = PortalConstants.GridDisplayLength,
                    DisplayStart = PortalConstants.GridDisplayLength * model.grid_page - PortalConstants.GridDisplayLength,
                    SortCol = model.grid_column,
                    SortDir = model.grid_dir.ToString()
                };

                if (model.IsForExport)
                {
                    request.DisplayLength = (int.MaxValue);
                    request.DisplayStart = 0;
                }

                var currentIndex = 0;

                // CurrentPageIndex overrides grid_page here too, unless the request is an export.
                if (model.CurrentPageIndex != null && !model.IsForExport)
                {
                    request.DisplayStart = (PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault()) - PortalConstants.GridDisplayLength;
                    currentIndex = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = currentIndex;
                }
                else
                {
                    currentIndex = model.grid_page;
                }

                var result = SecureExecute(MerchantManagementHelper.Instance.SearchMerchantBalance, request);

                if (result != null)
                {
                    model.MerchantBalances = result.MerchantBalances;
                    model.ItemsCount = result.TotalCount;
                    model.CurrentPage = model.grid_page;
                }
            }

            if (Request.IsAjaxRequest())
            {
                if (model.IsForExport)
                {
                    // The export joins id and name with a colon, so merchant 12 named Shop becomes
                    // "12:Shop", followed by the shadow and AMS balances.
                    var exportedData = model.MerchantBalances.Select(b => new
                    {
                        MerchantIdAndName = $"{b.MerchantId}:{b.MerchantName}",
                        b.shadowBalance,
                        b.amsBalance
                    });
                    return Json(exportedData, JsonRequestBehavior.AllowGet);
                }
                return PartialView("_ViewAllRecordsMerchantBalance", model);
            }
            return View(model);
        }

    }
}
