/*
 * Accepts a CSV upload of terminals for a bank and lists the resulting bulk upload batches. The
 * POST action checks the file and the bank choice, then saves the file under a GUID name and runs
 * a scan over the folder. It then parses the rows into a DataTable and runs a series of checks:
 * CSV injection, column structure, invalid rows, empty data, duplicate serials and the 2000-row
 * limit. Rows that pass are turned into JSON and sent for validation, and full success redirects
 * to BulkTerminalMasterSearch. That search action rebuilds its dropdowns, converts page numbers
 * into row offsets, and returns one of three results: a JSON export, a grid partial for AJAX
 * calls, or the full view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using System.Data;
using AntiVirus;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using CommunicationHelper;
using CTMS.Constants;
using CTMS.Helper;
using Framework.Definitions;
using Newtonsoft.Json;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;
using Portal.Models;
using Portal.Utility;
using Portal.ViewModels;
using System.Web;


using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Common.Message.LookupMessages;
using Common.Message.TerminalMessages;



namespace Portal.Areas.TerminalManagement.Controllers
{
    [AuthorizeRoles("Admin", "BankAdmin", "BankMerchantsAdministrator", "Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin", "Bank")]
    public partial class TerminalsController : BaseController

    {
         


        /// <summary>
        /// Every failure path returns the _FileUpload view with model, so the bank dropdown filled
        /// below must be ready before any of those returns.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles("BankMerchantsAdministrator")]
        public ActionResult BulkTerminalUpload(BulkTerminalUploadViewModel model, HttpPostedFileBase attachments)
        {
            long bankId;
            if (attachments != null)
            {
                List<HttpPostedFileBase> files = new List<HttpPostedFileBase>();
                files.Add(attachments);

                // The single posted file is wrapped in a list for IsValidFile, restricted to the
                // .csv extension; a failed check throws instead of re-rendering the form.
                if (!IsValidFile(files, 5, new List<string> { ".csv" }, true))
                {
                    throw new SOLRANEXSystemException("Invalid File");
                }
            }
            // Users whose profile has no bank must pick one, so the bank lookup is loaded for
            // them; the "Select..." item uses Value 0 and is inserted before sorting, so it is
            // ordered by its text along with the bank names.
            if (CurrentUser.Profile.BankId == null)
            {
                FetchLookupReq reqBank = new FetchLookupReq { Entity = LookupEntities.Banks };
                FetchLookupRes resBank = SecureExecute(LookupManagementHelper.Instance.GetLookup, reqBank);
                model.BankList = new SelectList(resBank.Lookup, "Value", "DisplayName").ToList();
                model.BankList.Insert(0, new SelectListItem { Text = "Select...", Value = "0", Selected = true });
                model.BankList = model.BankList.OrderBy(b => b.Text).ToList();
            }
            // A missing file or invalid model state skips all processing and ends at the generic
            // bulk upload error at the bottom.
            if (ModelState.IsValid && attachments != null)
            {
                // A bank on the user's profile overrides the posted selection; with no profile
                // bank and the placeholder left selected, bankId is 0 and the form is returned
                // with the bank error.
                bankId = CurrentUser.Profile.BankId != null ? CurrentUser.Profile.BankId.Value : model.BankId;
                if (bankId <= 0)
                {
                    ViewBag.Error = PortalConstants.ErrorInBankSelect;
                    return View("_FileUpload", model);
                }
                string filEextension = Path.GetExtension(attachments.FileName);
                if (filEextension == ".csv")
                {
                    // The GUID name keeps uploads from overwriting each other while keeping the
                    // original extension, which is .csv at this point.
                    string lastFileName = Guid.NewGuid() + Path.GetExtension(attachments.FileName);
                    string path = Server.MapPath("~/BulkTerminalFiles/") + lastFileName;

                    string FilePath = string.Empty;
                    byte[] fil = null;

                    fil = new byte[attachments.InputStream.Length];


                    string dirPath;

                    dirPath = Path.Combine(Server.MapPath("~/BulkTerminalFiles"));
                    FilePath = Path.Combine(dirPath, lastFileName);
                    attachments.InputStream.Read(fil, 0, (int)attachments.InputStream.Length);

                    // The directory is created if needed before SaveAs, since saving into a
                    // missing folder would fail.
                    if (!System.IO.Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                    attachments.SaveAs(FilePath);

                    // The scan runs on the whole upload directory after the file is written; its
                    // result is not inspected, so only an exception rejects the upload.
                    try
                    {
                        Scanner scanner = new Scanner();
                        ScanResult result = scanner.ScanAndClean(dirPath);
                    }
                    catch (Exception ex)
                    {
                        // The saved file is removed so a rejected upload does not stay in the
                        // folder before the error is raised.
                        System.IO.File.Delete(FilePath);
                        throw new SOLRANEXSystemException("Invalid File");
                    }

                    List<string> cols = new List<string>();
                    bool HasInvalidRows;
                    bool HasEmptyRows;
                    bool HasCSvinejection;
                    // path and FilePath resolve to the same saved file; the out flags report
                    // injection, empty and invalid rows, and cols receives the header names
                    // checked below.
                    DataTable dt = CSVHandler.DataTableFromCSV(path, out cols, out HasInvalidRows, out HasEmptyRows, out HasCSvinejection);

                    // The injection check runs before any structural check, so a file that has
                    // both problems reports injection.
                    if (HasCSvinejection)
                    {
                        ViewBag.Error = "File conatains CSV injection script.";
                        return PartialView("_FileUpload", model);
                    }

                    if (HasEmptyRows || cols.Count == 0 || !CSVHandler.ValidateBulkTerminalCols(cols))
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_FileUpload", model);
                    }

                    if (HasInvalidRows)
                    {
                        ViewBag.Error = "Empty row is not valid.";
                        return PartialView("_FileUpload", model);
                    }

                    if (dt == null || dt.Rows.Count < 1)
                    {
                        ViewBag.Error = "No data in file to save.";
                        return PartialView("_FileUpload", model);
                    }
                    // Rows with a blank TerminalSerial are excluded before grouping, so several
                    // blank serials pass while two rows both holding "A1" form a group of two and
                    // fail.
                    var duplicateTerminals = dt.AsEnumerable().Where(x => !string.IsNullOrWhiteSpace(x["TerminalSerial"].ToString())).GroupBy(r => r["TerminalSerial"]).Where(gr => gr.Count() > 1);

                    if (duplicateTerminals.Any())
                    {
                        ViewBag.Error = "Duplicate Terminal Serial in file.";
                        return PartialView("_FileUpload", model);
                    }
                    // The 2000-row limit is checked after the duplicate check, so a file of 2001
                    // unique rows reaches here and is rejected, while an oversized file with
                    // duplicates reports duplicates.
                    if (dt.Rows.Count > 2000)
                    {
                        ViewBag.Error = "Maximum 2000 Terminal Per File";
                        return PartialView("_FileUpload", model);
                    }


                    string jsonTerminalResult = string.Empty;
                    try
                    {
                        // Each DataRow becomes a dictionary from column name to cell value, giving
                        // one dictionary per terminal in file order; any serialization error is
                        // reported as a bad file structure.
                        List<Dictionary<string, object>> terminalsList = dt.AsEnumerable().Select(r => r.Table.Columns.Cast<DataColumn>().Select(c => new KeyValuePair<string, object>(c.ColumnName, r[c.Ordinal])).ToDictionary(z => z.Key, z => z.Value)).ToList();
                        var jsonSerializer = new DataContractJsonSerializer(terminalsList.GetType());
                        var jsonStream = new MemoryStream();
                        jsonSerializer.WriteObject(jsonStream, terminalsList);
                        jsonTerminalResult = StreamToString(jsonStream);
                    }
                    catch (Exception ex)
                    {
                        ViewBag.Error = "File structure is not valid.";
                        return PartialView("_FileUpload", model);
                    }


                    // The request carries the server path of the saved copy and the user's
                    // original file name, together with the JSON rows and their count.
                    ValidateBulkTerminalReq reqBulk = new ValidateBulkTerminalReq { FileName = attachments.FileName, FilePath = path, BankId = bankId };
                    reqBulk.CurrentUserId = CurrentUser.Profile.UserId;
                    reqBulk.Terminals = jsonTerminalResult;
                    reqBulk.TerminalCount = dt.Rows.Count;
                    reqBulk.IsFromPortal = true;

                    ValidateBulkTerminalRes resBulk = SecureExecute(TerminalManagementHelper.Instance.ValidateBulkTerminal, reqBulk);
                    // Only FullSuccess redirects to the batch list; any other result re-renders
                    // the upload partial without setting ViewBag.Error.
                    if (resBulk.Success == SuccessEnum.FullSuccess)
                    {
                        return RedirectToAction("BulkTerminalMasterSearch");
                    }
                    else
                    {
                        return PartialView("_FileUpload", model);
                    }
                }
                else
                {
                    ViewBag.Error = PortalConstants.FileUpoadFileNotCsv;
                    return PartialView("_FileUpload", model);
                }
            }
            ViewBag.Error = PortalConstants.ErrorInBulkUpload;
            return View("_FileUpload", model);
        }

        /// <summary>
        /// Rewinds the stream first because WriteObject leaves the position at the end, so reading
        /// without the reset would return an empty string.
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
        /// Serves three kinds of response from one action: a normal page load, an AJAX grid
        /// refresh, and an AJAX export.
        /// </summary>
        [AuthorizeRoles("BankMerchantsAdministrator")]
        public ActionResult BulkTerminalMasterSearch(BulkTerminalMasterSearchModel model)
        {
            // Search values stored in TempData replace the bound model entirely, including its
            // paging fields.
            if (TempData["SearchValues"] != null)
            {
                model = (BulkTerminalMasterSearchModel)TempData["SearchValues"];
            }
            model.StatusList = new List<SelectListItem>()
            {
                new SelectListItem { Text ="Select...",Value =""},
                new SelectListItem { Text ="Saved",Value =((int)BulkTerminalStatus.Saved).ToString()},
                new SelectListItem { Text ="Saved with Error",Value =((int)BulkTerminalStatus.SaveWithError).ToString()},
                new SelectListItem { Text ="Invalid",Value =((int)BulkTerminalStatus.Invalid).ToString()},
                new SelectListItem { Text ="Valid",Value =((int)BulkTerminalStatus.Valid).ToString()},
                new SelectListItem { Text ="Processing",Value =((int)BulkTerminalStatus.Processing).ToString()},
                new SelectListItem { Text ="Faild",Value =((int)BulkTerminalStatus.Faild).ToString()},
                new SelectListItem { Text ="Execution Stopped",Value =((int)BulkTerminalStatus.ExecutionStopped).ToString()},
                new SelectListItem { Text ="In Queued",Value =((int)BulkTerminalStatus.InQueued).ToString()}
            };

            // Unlike the upload action, the "Select..." item is inserted after sorting here, so it
            // stays first.
            if (CurrentUser.Profile.BankId == null)
            {
                FetchLookupReq reqBank = new FetchLookupReq { Entity = LookupEntities.Banks };
                var resBank = SecureExecute(LookupManagementHelper.Instance.GetLookup, reqBank);
                model.BankList = new SelectList(resBank.Lookup, "Value", "DisplayName").ToList();
                model.BankList = model.BankList.OrderBy(b => b.Text).ToList();
                model.BankList.Insert(0, new SelectListItem { Text = "Select...", Value = "0", Selected = true });
            }
            SearchBulkTerminalMasterRes resBulkTerminals = null;
            if (model != null)
            {
                // The bank filter takes the profile bank first, then the selected bank, then 0.
                SearchBulkTerminalMasterReq reqBulkTerminals = new SearchBulkTerminalMasterReq { Id = model.Id ?? default(long), BankId = CurrentUser.Profile.BankId ?? model.BankId ?? default(long) };
                reqBulkTerminals.DisplayLength = PortalConstants.GridDisplayLength;
                // Pages are 1-based: with a display length of 10, grid_page 3 gives a start of 10
                // * 3 - 10 = 20.
                reqBulkTerminals.DisplayStart = reqBulkTerminals.DisplayLength * model.grid_page - reqBulkTerminals.DisplayLength;
                reqBulkTerminals.SortCol = model.grid_column;
                reqBulkTerminals.SortDir = model.grid_dir.ToString();
                reqBulkTerminals.Status = model.Status;

                if (model.IsForExport)
                {
                    // Export asks for every matching row starting at 0, ignoring the grid page.
                    reqBulkTerminals.DisplayLength = int.MaxValue;
                    reqBulkTerminals.DisplayStart = 0;
                }

                int page = 0;
                // When CurrentPageIndex is set it replaces grid_page for both the row offset and
                // the page echoed back in the model, except that export still starts at 0.
                if (model.CurrentPageIndex.HasValue)
                {
                    reqBulkTerminals.DisplayStart = model.IsForExport ? 0 : PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault() - PortalConstants.GridDisplayLength;
                    page = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = page;
                }
                else
                {
                    page = model.grid_page;
                }

                resBulkTerminals = SecureExecute(TerminalManagementHelper.Instance.SearchBulkTerminalMaster, reqBulkTerminals);

                if (resBulkTerminals != null)
                {
                    model.BulkTerminalMasters = resBulkTerminals.BulkTerminalMasters;
                    model.ItemsCount = resBulkTerminals.TotalCount;
                    model.CurrentPage = model.grid_page;
                }
            }


            if (Request.IsAjaxRequest())
            {
                if (model.IsForExport)
                {
                    // Export projects each batch to file name, dates and status only, and returns
                    // them as JSON.
                    var exportTerminals = model.BulkTerminalMasters.Select(b => new
                    {
                        b.FileName,
                        b.CreateDate,
                        b.UpdateDate,
                        b.Status
                    });

                    return Json(exportTerminals, JsonRequestBehavior.AllowGet);
                }
                return PartialView("_ViewAllRecordsBulkTerminal", model);
            }
            return View(model);
        }
    }
}
