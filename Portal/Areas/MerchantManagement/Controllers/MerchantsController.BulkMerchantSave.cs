/*
 * Lets bank merchant administrators page through, export and report on the rows of a bulk merchant
 * upload, and start or stop saving it, and lets merchant and aggregator users upload a CSV of R2P
 * requests. The search and report actions build a SearchBulkMerchantDetailsReq, send it through
 * SecureExecute to MerchantManagementHelper, and turn the response into a view, a grid partial,
 * JSON or a CSV download. The save and stop actions post only a master id and return JSON success
 * flags. The upload path stores the file under a generated name, runs a virus scan, parses and
 * checks the CSV, serializes its rows to JSON and submits them for validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.Base;
using CommunicationHelper;
using Common.Message;
using Portal.Utility;
using System.Runtime.Serialization.Json;
using System.IO;
using Common.Constants;
using SOLRANEX.Utilities;
using CTMS.Constants;
using AntiVirus;
using Common.Exceptions;
using System.Data;
using Framework.Definitions;
using Portal.Areas.ViewModels;
using Common.Message.MerchantMessages;
using Common.DbPropertyLayer;
using Portal.Helpers;
using Portal.ViewModels;

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : Portal.Base.BaseController
    {
        /// <summary>
        /// Answers full-page, AJAX grid and AJAX export requests. When TempData holds
        /// "SearchValues", that stored model replaces the bound one entirely, so criteria kept
        /// there by an earlier request override whatever this request posted.
        /// </summary>
        [AuthorizeRolesAttribute(MerchantPortalConstants.Roles.BankMerchantsAdministrator)]
        public ActionResult BulkMerchantDetailsSearch(BulkMerchantDetailsSearchModel model)
        {
            if (TempData["SearchValues"] != null)
                model = (BulkMerchantDetailsSearchModel)TempData["SearchValues"];

            // The status list is rebuilt on every call because it is not part of the posted data;
            // item values are the integer enum values as strings, and the first item has an empty
            // value.
            model.StatusList = new List<SelectListItem>()
            {
                 new SelectListItem {Text="Select...",Value=""},
                 new SelectListItem {Text="Saved",Value=((int)PublicEnums.BulkMerchantDetailsStatusEnum.Saved).ToString()},

                   new SelectListItem {Text="Saving",Value=((int)PublicEnums.BulkMerchantDetailsStatusEnum.Saving).ToString()},

                     new SelectListItem { Text = "Not Saved",Value=((int)PublicEnums.BulkMerchantDetailsStatusEnum.NotSaved).ToString()},
                       
               
            };


            if (model != null)
            {
                // The bank id comes from the user's profile first, then from the model, then 0.
                // The row offset is derived from the 1-based grid page: with a display length of
                // 10 and grid_page 3, DisplayStart is 30 - 10 = 20. This search always sorts
                // ascending and sets ValidRecord to true.
                SearchBulkMerchantDetailsReq objSub = new SearchBulkMerchantDetailsReq
                {
                    BulkMerchantMasterId = model.BulkMerchantMasterId ?? 0,
                    BankId = CurrentUser.Profile.BankId ?? model.BankId ?? 0,
                    MerchantName = model.MerchantName,
                    DisplayLength = CTMS.Constants.PortalConstants.GridDisplayLength,
                    DisplayStart = (CTMS.Constants.PortalConstants.GridDisplayLength * model.grid_page) -
                    CTMS.Constants.PortalConstants.GridDisplayLength,
                    SortCol = model.grid_column,
                    SortDir = SortEnum.asc.ToString(),
                    Status = model.Status,
                    ValidRecord = true,

                };

                // An export asks for every row from the start, so paging is ignored.
                if (model.IsForExport)
                {
                    objSub.DisplayLength = Int32.MaxValue;
                    objSub.DisplayStart = 0;
                }

                int pageNo = 0;

                // When CurrentPageIndex is set, it overrides grid_page for a normal grid request:
                // the offset is recomputed from it and grid_page is updated, so CurrentPage below
                // reports the page actually fetched.
                if (model.CurrentPageIndex != null && !model.IsForExport)
                {
                    objSub.DisplayStart = (CTMS.Constants.PortalConstants.GridDisplayLength * (int)model.CurrentPageIndex) -
                 CTMS.Constants.PortalConstants.GridDisplayLength;

                    pageNo = (int)model.CurrentPageIndex;
                    model.grid_page = pageNo;


                }

                else
                    pageNo = model.grid_page;

                // If the service returns null, the list, master and count on the model keep
                // whatever values they already had.
                var objSubResponse = SecureExecute(MerchantManagementHelper.Instance.SearchBulkMerchantDetails, objSub);
            

                if (objSubResponse != null)
                {
                    model.BulkMerchantDetailsList = objSubResponse.BulkMerchantDetails;
                    model.BulkMerchantMaster = objSubResponse.BulkMerchantMaster;
                    model.ItemsCount = objSubResponse.TotalCount;
                    model.CurrentPage = model.grid_page;
                }


                // CurrentPageIndex is cleared after use so that the rendered model carries only
                // grid_page as its page.
                model.CurrentPageIndex = null;

            }

            // AJAX exports get the bare row list as JSON; other AJAX calls get only the grid
            // partial.
            if (Request.IsAjaxRequest())
            {

                if (model.IsForExport)
                {
                    var items = model.BulkMerchantDetailsList;
                    return Json(items, JsonRequestBehavior.AllowGet);
                }
                else
                    return PartialView("_ViewAllRecordsBulkMerchantDetails", model);
            }
            else



            return View(model);

        }


        /// <summary>
        /// Builds a CSV of every row of one upload, with no paging and ValidRecord false.
        /// isValidationReport picks whether each line carries the validation message or the
        /// insertion message.
        /// </summary>
        [AuthorizeRolesAttribute(MerchantPortalConstants.Roles.BankMerchantsAdministrator)]
        public ActionResult BulkMerchantMasterReport(BulkMerchantDetailsSearchModel model,bool isValidationReport)
        {
            SearchBulkMerchantDetailsReq objSub = new SearchBulkMerchantDetailsReq
            {
                BulkMerchantMasterId = model.BulkMerchantMasterId ?? 0,
                BankId = CurrentUser.Profile.BankId ?? model.BankId ?? 0,
                DisplayLength = Int32.MaxValue,
                DisplayStart = 0,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),
                ValidRecord = false,

            };


            var objSubResponse = SecureExecute(MerchantManagementHelper.Instance.SearchBulkMerchantDetails, objSub);

            if (objSubResponse != null)
            {
                model.BulkMerchantDetailsList = objSubResponse.BulkMerchantDetails;
                model.ItemsCount = objSubResponse.TotalCount;
            }


            // A missing response or a zero count raises a not-authorized exception instead of
            // returning an empty file, so an upload with no rows and one the user cannot see are
            // handled the same way.
            if (objSubResponse == null || objSubResponse.TotalCount == 0)
            {
                throw new SOLRANEXNotAuthorizedException("Not Authorized");
            }

            // Lines are written in upload row order, so the report follows the rows of the
            // original file.
            var validationMessageAndRowNumList = model.BulkMerchantDetailsList.OrderBy(x => x.RowNum).Select(b =>
            new
            {
                b.MerchantName,
                Message = isValidationReport? b.ValidationMessage : b.InsertionMessage,
                b.RowNum
            }).Select(s => new
            {
                s.RowNum,
                s.MerchantName,
                s.Message
            });

            var csv = new StringBuilder();
            csv.AppendLine("Row_Number,Merchant_Name,Message");
            if (validationMessageAndRowNumList.Any())
            {
                if (validationMessageAndRowNumList.ToList().Count > 0)
                {
                    foreach (var v in validationMessageAndRowNumList)
                    {
                        // Each line is RowNum,MerchantName,Message, with both text fields passed
                        // through UnicodeSpecialCharacters. Convert.ToString turns a null merchant
                        // name into an empty string.
                        csv.AppendLine(string.Format("{0},{1},{2}", v.RowNum, Convert.ToString(v.MerchantName).UnicodeSpecialCharacters(), v.Message.UnicodeSpecialCharacters()));
                    }
                }
            }
            // GetBytes does not emit a byte order mark by itself, so the preamble is decoded to a
            // string and prepended; the downloaded file therefore begins with the UTF-8 BOM. The
            // second constructor argument makes encoding throw on invalid characters.
            var uniEncoding = new UTF8Encoding(true, true);
            var preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            // The download name includes the master id.
            return File(uniEncoding.GetBytes(preamble + csv.AddUnicodeDisclaimer(false)), "text/csv; charset=UTF-8", string.Format("Bulk Merchant Upload Report Tikect Id {0}.csv", model.BulkMerchantMasterId.ToString()));
        }

        /// <summary>
        /// Starts saving the given upload through the service. JSON success is true only when a
        /// response came back and its Success is SuccessEnum.Success.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRolesAttribute(MerchantPortalConstants.Roles.BankMerchantsAdministrator)]
        public ActionResult BulkMerchantSave(long bulkMerchantMasterId)
        {

            SaveBulkMerchantReq objSub = new SaveBulkMerchantReq
            {
                BulkMerchantMasterId = bulkMerchantMasterId

            };

            var objSubResponse = SecureExecute(MerchantManagementHelper.Instance.SaveBulkMerchant, objSub);

            if (objSubResponse != null && objSubResponse.Success == SuccessEnum.Success)
            {
                return Json(new { success = true }, JsonRequestBehavior.AllowGet);
            }

            return Json(new { success = false }, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Asks the service to stop saving an upload. Even when the call succeeds, success is
        /// reported only if the response has no Errors collection; otherwise the first error is
        /// returned, and a failed call returns a fixed message.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRolesAttribute(MerchantPortalConstants.Roles.BankMerchantsAdministrator)]
        public ActionResult BulkMerchantSaveStop(long bulkMerchantMasterId)
        {

            StopSaveBulkMerchantReq objSub = new StopSaveBulkMerchantReq
            {
                BulkMerchantMasterId = bulkMerchantMasterId

            };

            var objSubResponse = SecureExecute(MerchantManagementHelper.Instance.StopSaveBulkMerchant, objSub);

            if (objSubResponse != null && objSubResponse.Success == SuccessEnum.Success)
            {
                return Json(new { success = objSubResponse.Errors == null, error = objSubResponse.Errors != null ? objSubResponse.Errors.FirstOrDefault() : "" }, JsonRequestBehavior.AllowGet);
            }

            return Json(new { success = false, error = "An error occured." }, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// GET version of the upload form; CheckR2PAuth runs before the partial is returned.
        /// </summary>
        [AuthorizeRolesAttribute(MerchantPortalConstants.Roles.Merchant, MerchantPortalConstants.Roles.AggregatorMerchantAdmin, MerchantPortalConstants.Roles.AggregatorAccountAdmin)]
        public ActionResult BulkR2PUpload(BulkR2PUploadViewModel model)
        {

            CheckR2PAuth();

            return PartialView("_R2PFileUpload", model);
        }

        /// <summary>
        /// The stream is rewound because the JSON writer leaves its position at the end; reading
        /// from the current position would return an empty string. Disposing the reader also
        /// disposes the stream.
        /// </summary>
        private static string StreamToString(Stream stream)
        {
            stream.Position = 0;
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// POST version of the upload: validates, stores and scans the file, parses the CSV, checks
        /// it and hands the rows to ValidateBulkR2P. Most failures come back as the upload partial
        /// with ViewBag.Error set; the file check and the virus scan throw instead.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRolesAttribute(MerchantPortalConstants.Roles.Merchant, MerchantPortalConstants.Roles.AggregatorMerchantAdmin, MerchantPortalConstants.Roles.AggregatorAccountAdmin)]
        public ActionResult BulkR2PUpload(BulkR2PUploadViewModel model, HttpPostedFileBase attachments)
        {
            CheckR2PAuth();

            // The file is checked against a one-item list allowing only .csv; failure throws
            // rather than showing a form error.
            if (attachments != null)
            {
                var fileList = new List<HttpPostedFileBase>() { attachments };
                if (!IsValidFile(fileList, 5, new List<String> { ".csv" }, true))
                    throw new SOLRANEXSystemException("Invalid File");
            }
            // When the model is invalid or no file was sent, control falls through to the generic
            // bulk-upload error at the end.
            if (ModelState.IsValid && attachments != null)
            {

                var extension = Path.GetExtension(attachments.FileName);

                if (extension == ".csv")
                {
                    //To overcome special characters in File Name -UPLOAD CSV ISSUE , FEATURE 8
                    var fileName = Guid.NewGuid().ToString() + Path.GetExtension(attachments.FileName);
                    // filePath and AVfilePath name the same file in BulkR2PFiles. The folder is
                    // created if it does not exist before SaveAs writes the upload there.
                    var filePath = Server.MapPath("~/BulkR2PFiles/") + fileName;
                    string AVfilePath = string.Empty;
                    byte[] fileContent = null;
                    fileContent = new byte[attachments.InputStream.Length];
                    string folderPath = System.IO.Path.Combine(Server.MapPath("~/BulkR2PFiles"));
                    AVfilePath = Path.Combine(folderPath, fileName);
                    attachments.InputStream.Read(fileContent, 0, (Int32)attachments.InputStream.Length);
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }

                    attachments.SaveAs(AVfilePath);
                    // If the scan throws, the saved file is deleted before the invalid-file
                    // exception is raised, so a rejected upload does not stay on disk.
                    try
                    {
                        var scanner = new Scanner();
                        var results = scanner.ScanAndClean(folderPath);
                    }
                    catch (System.Exception)
                    {
                        System.IO.File.Delete(AVfilePath);
                        throw new SOLRANEXSystemException("Invalid File");
                    }
    
                    var csv = new List<string>();
                    var isEmptyCheck = false;
                    var hasNoDataCols = false;
                    var containsScript = false;
                    // The parser returns the rows as a DataTable and, through out parameters, the
                    // header list and flags for empty rows, missing data columns and script
                    // content. The checks below run in a fixed order and only the first match is
                    // reported: script content, then structure, then empty rows, then no rows,
                    // then more than 10000 rows.
                    var bulkMerchantCSV = Portal.Utility.CSVHandler.DataTableFromCSV(filePath, out csv, out isEmptyCheck, out hasNoDataCols, out containsScript);

                    if (containsScript)
                    {
                        ViewBag.Error = "File conatains CSV injection script.";
                        return PartialView("_R2PFileUpload", model);
                    }
                    else if (hasNoDataCols || csv.Count <= 0 || !Portal.Utility.CSVHandler.ValidateBulkR2PCols(csv))
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_R2PFileUpload", model);
                    }
                    else if (isEmptyCheck)
                    {
                        ViewBag.Error = "Empty row is not valid.";
                        return PartialView("_R2PFileUpload", model);
                    }
                    else if (bulkMerchantCSV == null || bulkMerchantCSV.Rows.Count < 1)
                    {
                        ViewBag.Error = "No data in file to save.";
                        return PartialView("_R2PFileUpload", model);
                    }
                    else if (bulkMerchantCSV.Rows.Count > 10000)
                    {
                        ViewBag.Error = "Maximum 10000 R2P Per File";
                        return PartialView("_R2PFileUpload", model);
                    }

                    string r2pData = string.Empty;

                    try
                    {
                        // Each DataRow becomes a dictionary from column name to cell value, so the
                        // JSON keeps the CSV headers as keys. Any failure while building or
                        // serializing it is reported as an invalid file structure.
                        List<Dictionary<string, object>> rows = bulkMerchantCSV.AsEnumerable()
                     .Select(r => r.Table.Columns.Cast<DataColumn>()
                     .Select(c => new KeyValuePair<string, object>(c.ColumnName, r[c.Ordinal]))
                     .ToDictionary(z => z.Key, z => z.Value)).ToList();

                        var r2p = new DataContractJsonSerializer(rows.GetType());
                        MemoryStream stream1 = new MemoryStream();
                        r2p.WriteObject(stream1, rows);
                        r2pData = StreamToString(stream1);
                    }
                    catch (Exception)
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_R2PFileUpload", model);
                    }

                    // The request carries the user's original file name alongside the path of the
                    // stored copy, the row JSON and row count, the current user id, and the
                    // profile's merchant reference or 0 when it has none.
                    var bulkR2PRequest = new ValidateBulkR2PReq()
                    {
                        FileName = attachments.FileName,
                        FilePath = filePath,
                        R2P = r2pData,
                        R2PCount = bulkMerchantCSV.Rows.Count,
                        CurrentUserId = CurrentUser.Profile.UserId,
                        MerchantRefId =  CurrentUser.Profile.MerchantRefId ?? 0
                    };

                    var serviceResponse = SecureExecute(MerchantManagementHelper.Instance.ValidateBulkR2P, bulkR2PRequest);

                    // On success the user is redirected to the R2P master search; on failure the
                    // form is shown again without setting ViewBag.Error.
                    if (serviceResponse != null && serviceResponse.Success == SuccessEnum.Success)
                    {
                        return RedirectToAction("BulkR2PMasterSearch");
                    }
                    else return PartialView("_R2PFileUpload", model);
                }
                else
                { ViewBag.Error = CTMS.Constants.PortalConstants.FileUpoadFileNotCsv; return PartialView("_R2PFileUpload", model); }

            }

            // Reached only when the model is invalid or no file was posted.
            ViewBag.Error = CTMS.Constants.PortalConstants.ErrorInBulkUpload; return View("_R2PFileUpload", model);

        }
    }
}
