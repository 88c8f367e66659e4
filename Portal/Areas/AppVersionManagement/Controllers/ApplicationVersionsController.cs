/*
 * Manages terminal application versions: it lists and exports them, checks version numbers for
 * duplicates, uploads and stores version files, edits, soft-deletes and assigns versions to
 * terminals. A user whose profile has a bank id is limited to that bank: the profile's bank
 * replaces any posted bank, and CheckDataAuth is called with the record's bank before reading or
 * changing a stored record. DeleteRecord and AssignAppToTerminals put the caller's grid state into
 * TempData["SearchValues"] before redirecting, and Index reads it back. The edit and save actions
 * re-render the "_Update" partial with the bank list and template-type list rebuilt each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using AdvancedAuditing.Models;
using Common.DbPropertyLayer;
using Common.Message;
using CommunicationHelper;
using CTMS.Constants;
using Framework.Definitions;
using SOLRANEX.Utilities;
using Portal.Areas.AppVersionManagement.ViewModels;
using Portal.Base;
using Telerik.Web.Mvc.UI;
using System.Web.Script.Serialization;
using AppVersionMessages = Common.Message.AppVersionMessages;
using BankMessages = Common.Message.BankMessages;
using TerminalMessages = Common.Message.TerminalMessages;
namespace Portal.Areas.AppVersionManagement.Controllers
{
    /// <summary>
    /// Only these three groups reach any action; per-record bank checks are added inside the
    /// actions through CheckDataAuth.
    /// </summary>
    [AuthorizeRoles(UserGroup.Admin, UserGroup.BankAdmin, UserGroup.BankMerchantsAdministrator)]
    public class ApplicationVersionsController : BaseController
    {
        #region Get Application Versions
        /// <summary>
        /// Returns one grid page of versions for the view, or, when IsForExport is set, every
        /// matching row as a CSV file download.
        /// </summary>
        [Audit(AuditingLevel = 1)]
        public ActionResult Index(AppVersionSearchViewModel model)
        {
            // After a delete or an assignment, the redirect arrives with no search input, so the
            // grid state stored by those actions replaces the incoming model and the user returns
            // to the same page and sort.
            if (TempData["SearchValues"] != null)
                model = (AppVersionSearchViewModel)TempData["SearchValues"];

            // 0 is sent as the bank filter when the profile has no bank id.
            var bankId = 0L;
            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = CurrentUser.Profile.BankId.Value;
            }

            if (model != null)
            {
                // DisplayStart is the zero-based offset of the requested page: with a display
                // length of 10, grid_page 3 gives 10*3-10 = 20.
                var request = new AppVersionMessages.SearchAppVersionReq
                {
                    DisplayLength = PortalConstants.GridDisplayLength,
                    DisplayStart = ((PortalConstants.GridDisplayLength * model.grid_page) -
                                    PortalConstants.GridDisplayLength),
                    SortCol = model.grid_column,
                    SortDir = model.grid_dir.ToString(),
                    BankId = bankId,
                };
                // An export ignores paging: offset 0 with Int32.MaxValue as length asks for every
                // row in one request.
                if (model.IsForExport)
                {
                    request.DisplayStart = 0;
                    request.DisplayLength = Int32.MaxValue;
                }
                var response = SecureExecute(AppVersionManagementHelper.Instance.SearchAppVersion, request);
                // With a null response the model's list and counts are left as bound.
                if (response != null)
                {
                    model.AppVesions = response.AppVersions;
                    model.ItemsCount = response.TotalCount;
                    model.CurrentPage = model.grid_page;
                }
            }
            if (model.IsForExport)
            {
                // The five projected fields are written in the same order as the header row below,
                // so each column lines up with its heading.
                var data = model.AppVesions.Select(v => new
                {
                    v.VersionNo,
                    v.ApplicationFile,
                    v.UploadDate,
                    v.BankName,
                    v.VersionMd5
                });
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("VersionNo,File_Name,Upload_Date,Bank,Hash_Value");
                if (data.Any())
                {
                    if (data.ToList().Count > 0)
                    {
                        int rowIndex = 0;
                        foreach (
                            var item in
                                data)
                        {
                            rowIndex++;
                            stringBuilder.AppendLine(String.Format("{0},{1},{2},{3},{4}", item.VersionNo,
                                item.ApplicationFile,
                                item.UploadDate,
                                item.BankName,
                                item.VersionMd5));
                        }
                    }
                }
                // The UTF-8 preamble is turned into a string and placed at the start of the text,
                // so the encoded bytes begin with the byte-order mark that spreadsheet tools use
                // to detect UTF-8. The second constructor argument makes GetBytes throw on invalid
                // characters.
                var utf8WithoutBom = new UTF8Encoding(true, true);
                var preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
                return File(utf8WithoutBom.GetBytes(preamble + stringBuilder.AddUnicodeDisclaimer(false)), "text/csv; charset=UTF-8", String.Format(" Application Version Report.csv", "1"));
            }
            else
            {
                return View(model);
            }
        }

        #region is Application Version Already Exist

        /// <summary>
        /// Answers an AJAX check with JSON: status is true when no other version of the bank has
        /// the same VersionNo, otherwise false with a message.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult checkAppVersion(int id, string versionNo, long? bankId)
        {
            var _status = false;
            var _Msg = "";
            // A null bankId becomes 0, and a bank user's own bank replaces whatever was posted.
            var _bankid = bankId != null ? bankId.Value : 0;
            if (CurrentUser.Profile.BankId.HasValue)
            {
                _bankid = CurrentUser.Profile.BankId.Value;
            }
            AppVersionMessages.FetchAppVersionRes responseModel = null;
            // For an existing id the stored record is fetched only to choose a branch; both
            // branches apply the same duplicate test.
            if (id > 0)
            {
                var request = new AppVersionMessages.FetchAppVersionReq
                {
                    AppVersionId = id,
                };
                responseModel = AppVersionManagementHelper.Instance.GetAppVersion(request);
            }
            var reqModel = new AppVersionMessages.FetchAllAppVersionReq
            {
                BankId = _bankid,
            };
            var apps = SecureExecute(AppVersionManagementHelper.Instance.GetAllAppVersions, reqModel);
            if (responseModel != null && responseModel.AppVersion != null)
            {
                // The test excludes the record's own id, so an edit may keep its number. Example:
                // stored {Id 5, "1.2"}; checking id 5 with "1.2" gives status true, while id 0
                // with "1.2" gives false with the message. The comparison is an exact,
                // case-sensitive string match.
                if (!apps.AppVersions.Any(m => m.VersionNo == versionNo && m.Id != id))
                {
                    _status = true;
                }
                else
                {
                    _status = false;
                    _Msg = "This Version already Exist";
                }
            }
            else
            {
                if (!apps.AppVersions.Any(m => m.VersionNo == versionNo && m.Id != id))
                {
                    _status = true;
                }
                else
                {
                    _Msg = "This Version already Exist";
                }
            }
            return Json(new { status = _status, Msg = _Msg });
        }
        #endregion

        #endregion

        /* *********************** START : Edit/Delete/Update Application Version records *********************** */

        #region Edit Records
        public void LookUpTemplateTypes(AppVersionViewModel obj)
        {
            // Fills TemplateTypes with the VersionType lookup entries as drop-down items; it is
            // called before every render of "_Update" so the form keeps its list after a
            // validation error.
            var LookupManagementHelperInstance = LookupManagementHelper.Instance;
            var entity = LookupEntities.VersionType;
            var lstTemplateTypes = LookupManagementHelperInstance.GetLookup(entity, null, true, true, "Select...");
            obj.TemplateTypes = new List<SelectListItem>();
            obj.TemplateTypes.AddRange(lstTemplateTypes.ConvertAll(x => new SelectListItem
            {
                Text = x.DisplayName,
                Value = x.Value
            }));
        }


        /// <summary>
        /// Method to save/Edit Application Version
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveApplicationVersions(
            AppVersionViewModel obj, HttpPostedFileBase attachments)
        {
            // When editing, the stored record's bank, not the posted one, is passed to
            // CheckDataAuth before any other work.
            if (obj.AppVersion.Id > 0)
            {
                var request = new AppVersionMessages.FetchAppVersionReq
                {
                    AppVersionId = obj.AppVersion.Id,
                };
                var response = SecureExecute(AppVersionManagementHelper.Instance.GetAppVersion, request);
                CheckDataAuth(response.AppVersion.BankId);
            }
            byte[] fileData = null;
            string fileName = string.Empty;
            string filePath = string.Empty;
            string FileHash = string.Empty;
            var banksRequest = new BankMessages.FetchAllBankReq();
            // The bank list is fetched up front because every error return below must rebuild
            // BankList for the form.
            var banks = SecureExecute(BankManagementHelper.Instance.GetAllBanks, banksRequest);
            // A bank user's own bank overwrites the posted BankId, so new and edited records stay
            // in that bank.
            if (CurrentUser.Profile.BankId != null)
            {
                obj.AppVersion.BankId = CurrentUser.Profile.BankId;
            }

            // The top-level TerminalTypeId fills in the record's terminal type only when the
            // record has none and the value is positive.
            if (obj.AppVersion.TerminalType_Id == null && obj.TerminalTypeId > 0)
            {
                obj.AppVersion.TerminalType_Id = obj.TerminalTypeId;
            }

            if (attachments != null)
            {
                var attachmentsList = new List<HttpPostedFileBase>();
                attachmentsList.Add(attachments);
                // Only .bin, .gz and .asc files that pass IsValidFile go further; otherwise the
                // base class's errorMessageDescription is shown on the redisplayed form.
                if (!IsValidFile(attachmentsList, 50, new List<string> { ".bin", ".gz", ".asc" }, false))
                {
                    ModelState.AddModelError(string.Empty, errorMessageDescription);
                    obj.BankList = new SelectList(banks.Banks, "Id", "Name");
                    LookUpTemplateTypes(obj);
                    return PartialView("_Update", obj);
                }
                // Spaces are removed from the uploaded name before it is stored.
                var raw = Path.GetFileName(attachments.FileName).Replace(" ", string.Empty);

                // "upgrader.asc" (any case) keeps its exact name inside a new GUID-named
                // subfolder; any other file gets a GUID prefixed to its name, e.g. "app v2.bin"
                // becomes "<guid>appv2.bin".
                if (raw.ToLower() == "upgrader.asc")
                {
                    fileName = Path.Combine(Guid.NewGuid().ToString(), raw);
                }
                else
                {
                    fileName = Guid.NewGuid().ToString() + raw;
                }

                // The whole upload is read into memory once; the same bytes feed the hash and the
                // compressed copy.
                fileData = new byte[attachments.InputStream.Length];
                filePath = Path.Combine(Server.MapPath("~/TerminalsApplications"), fileName);
                attachments.InputStream.Read(fileData, 0, (int)attachments.InputStream.Length);
                // The hash is compared with VersionMd5 of the bank's existing versions, so a file
                // already stored under another version is rejected before anything is written to
                // disk.
                FileHash = DataUtility.GetHashFromFile(fileData);
                var request2 = new AppVersionMessages.FetchAllAppVersionReq
                {
                    BankId = obj.AppVersion.BankId ?? 0,
                };
                var apps = SecureExecute(AppVersionManagementHelper.Instance.GetAllAppVersions, request2);
                var checkForDuplicateFile = apps.AppVersions.ToList()
                .Where(m => m.VersionMd5 == FileHash)
                .FirstOrDefault();
                if (checkForDuplicateFile != null)
                {
                    ModelState.AddModelError("", "This file is already assigned to Version No " + checkForDuplicateFile.VersionNo);
                    obj.BankList = new SelectList(banks.Banks, "Id", "Name");
                    LookUpTemplateTypes(obj);
                    return PartialView("_Update", obj);
                }
                // Creates the GUID subfolder needed for the upgrader.asc case; for other names the
                // target folder is the application folder itself.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                attachments.SaveAs(filePath);
                // Any exception from scanning deletes the file just saved and ends the request
                // with "Invalid File".
                try
                {
                    AntiVirus.Scanner scanner = new AntiVirus.Scanner();
                    AntiVirus.ScanResult isClean = scanner.ScanAndClean(filePath);
                }
                catch
                {
                    System.IO.File.Delete(filePath);
                    throw new Common.Exceptions.SOLRANEXSystemException("Invalid File");
                }
                // A compressed copy is written beside the stored file, with ".gz" added to its
                // full name.
                var fileCompressed = filePath + ".gz";
                var compressedBytes = fileData.Compressdata();
                System.IO.File.WriteAllBytes(fileCompressed, compressedBytes);
            }
            AppVersionMessages.FetchAppVersionRes previousAppVersion = null;
            if (obj.AppVersion.Id > 0)
            {
                var request = new AppVersionMessages.FetchAppVersionReq
                {
                    AppVersionId = obj.AppVersion.Id,
                };
                previousAppVersion = SecureExecute(AppVersionManagementHelper.Instance.GetAppVersion, request);
            }
            // Update path: only VersionNo, BankId and TerminalType_Id come from the form. The file
            // fields, VersionDate, UploadDate and a new VersionGuid change only when a new file is
            // uploaded; otherwise the stored values stay.
            if (obj != null && previousAppVersion != null && previousAppVersion.AppVersion != null)
            {
                var dbVersion = previousAppVersion.AppVersion;
                dbVersion.VersionNo = obj.AppVersion.VersionNo;
                dbVersion.BankId = obj.AppVersion.BankId;
                dbVersion.TerminalType_Id = obj.AppVersion.TerminalType_Id;
                if (attachments != null)
                {
                    dbVersion.VersionDate = obj.AppVersion.VersionDate;
                    dbVersion.ApplicationFile = fileName;
                    dbVersion.VersionMd5 = FileHash;
                    dbVersion.UploadDate = DateTime.Now;
                    dbVersion.VersionGuid = Guid.NewGuid();
                }
                var modifyReq = new AppVersionMessages.SaveAppVersionReq()
                {
                    AppVersion = dbVersion,
                };
                if (modifyReq.AppVersion != null)
                {
                    ConvertToSafeHtmlFragment(typeof(Common.DbPropertyLayer.ApplicationVersion), modifyReq.AppVersion);
                }
                SecureExecute(AppVersionManagementHelper.Instance.DoSaveAppVersion, modifyReq);
                ModelState.Clear();
            }
            else
            {
                // A new record cannot be created without a file, so the form is shown again with
                // an error.
                if (attachments == null)
                {
                    ModelState.AddModelError("", "Please select application file to be uploaded");
                    obj.BankList = new SelectList(banks.Banks, "Id", "Name");
                    LookUpTemplateTypes(obj);
                    return PartialView("_Update", obj);
                }
                // Upload date, GUID, hash and file name are set by the server, and the new record
                // starts as not deleted.
                obj.AppVersion.UploadDate = DateTime.Now;
                obj.AppVersion.VersionGuid = Guid.NewGuid();
                obj.AppVersion.VersionMd5 = FileHash;
                obj.AppVersion.ApplicationFile = fileName;
                obj.AppVersion.IsDeleted = false;
                var createReq = new AppVersionMessages.SaveAppVersionReq()
                {
                    AppVersion = obj.AppVersion,
                };
                SecureExecute(AppVersionManagementHelper.Instance.DoSaveAppVersion, createReq);
                ModelState.Clear();
            }
            return (RedirectToAction("Index"));
        }

        /// <summary>
        /// Method to edit a record
        /// </summary>
        /// <param name="">applicationVersion Id</param>
        /// <returns></returns>
        public ActionResult EditRecord(int editID)
        {

            // An editID of -1 or lower yields a blank form for a new version; any other id loads
            // the record after its bank passes CheckDataAuth.
            var viewModelUpdate = new AppVersionViewModel();
            viewModelUpdate.AppVersion = new ApplicationVersion();
            if (editID > -1)
            {
                var request = new AppVersionMessages.FetchAppVersionReq
                {
                    AppVersionId = editID,
                };
                var response = SecureExecute(AppVersionManagementHelper.Instance.GetAppVersion, request);
                viewModelUpdate.AppVersion = response.AppVersion;
                CheckDataAuth(response.AppVersion.BankId);
                viewModelUpdate.TerminalTypeName = response.TerminalTypeName;
                // The id is kept in the session and in ViewBag for later requests and for the
                // partial view.
                Session["appId"] = editID;
                ViewBag.id = editID;
            }
            var banksRequest = new BankMessages.FetchAllBankReq();
            var banks = SecureExecute(BankManagementHelper.Instance.GetAllBanks, banksRequest);
            viewModelUpdate.BankList = new SelectList(banks.Banks, "Id", "Name");
            LookUpTemplateTypes(viewModelUpdate);
            return PartialView("_Update", viewModelUpdate);
        }

        /// <summary>
        /// Method to delete a record
        /// </summary>
        /// <param name="">record id in int type</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int editID, string searchValues)
        {
            // The grid state posted as JSON is stored for Index, so after the redirect the grid
            // shows the same page and sort.
            JavaScriptSerializer jsr = new JavaScriptSerializer();
            AppVersionSearchViewModel objView = jsr.Deserialize<AppVersionSearchViewModel>(searchValues);
            TempData["SearchValues"] = objView;
            if (editID > -1)
            {
                var request = new AppVersionMessages.FetchAppVersionReq
                {
                    AppVersionId = editID,
                };
                var response = SecureExecute(AppVersionManagementHelper.Instance.GetAppVersion, request);
                CheckDataAuth(response.AppVersion.BankId);
                // Soft delete: the record is saved again with IsDeleted true rather than removed.
                var dbVersion = response.AppVersion;
                dbVersion.IsDeleted = true;
                var saveReq = new AppVersionMessages.SaveAppVersionReq()
                {
                    AppVersion = dbVersion,
                };
                SecureExecute(AppVersionManagementHelper.Instance.DoSaveAppVersion, saveReq);
            }
            return RedirectToAction("Index");
        }
        #endregion


        /* *********************** START : Assign Application Version and its records *********************** */
        #region [Assign app.]

        /// <summary>
        /// Method to edit assigned terminals for application version
        /// </summary>
        /// <param name="">application id</param>
        /// <returns></returns>
        public ActionResult EditAssignedTerminals(int editID)
        {

            // The tree is scoped to the user's bank unless the version is found, in which case the
            // version's own bank is used and checked with CheckDataAuth.
            long? loginUserBankId = CurrentUser.Profile.BankId;
            ApplicationVersion app = new ApplicationVersion();
            if (editID > -1)
            {
                var request = new AppVersionMessages.FetchAppVersionReq
                {
                    AppVersionId = editID,
                };
                var response = SecureExecute(AppVersionManagementHelper.Instance.GetAppVersion, request);
                app = response.AppVersion;
                if (app != null)
                {
                    loginUserBankId = app.BankId;
                    CheckDataAuth(loginUserBankId);
                }
            }
            // Terminals already on this version give the NodeIds that start out checked in the
            // tree; a null list leaves none checked.
            var terminalsRequest = new TerminalMessages.FetchAllTerminalReq { AppVersionId = editID };
            var terminals = SecureExecute(TerminalManagementHelper.Instance.FetchAllTerminals, terminalsRequest);
            var terminalIds = new List<int>();
            if (terminals.Terminals != null)
            {
                terminalIds = terminals.Terminals.Select(m => m.NodeId).ToList();
            }
            var viewModel = new AssignVersionToTerminalsViewModel()
            {
                TermianlTree = new TerminalsTreeViewModel(terminalIds, loginUserBankId),
                AppVersion = app
            };
            return PartialView("_UpdateTerminals", viewModel);
        }

        /// <summary>
        /// Method to save assigned terminals for application
        /// </summary>
        /// <param name="app">Application version parameter</param>
        /// <param name="TreeView_checkedNodes">Terminals' list parameter</param>
        /// <param name="IsUpdateNow">update now boolean parameter</param>
        /// <param name="UpdateStartDate">Start date parameter</param>
        /// <param name="UpdateTimeFrom">Time from parameter</param>
        /// <param name="UpdateTimeTo">Time to parameter</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AssignAppToTerminals(AssignVersionToTerminalsViewModel app,
            List<TreeViewItem> TreeView_checkedNodes, bool IsUpdateNow,
            DateTime? UpdateStartDate, DateTime? UpdateTimeFrom, DateTime? UpdateTimeTo, string searchValues)
        {
            // The posted bank id is checked first; bank users are also checked against the stored
            // record's bank, because the posted value comes from the form.
            var appbankid = app.AppVersion.BankId;
            CheckDataAuth(appbankid);
            if (CurrentUser.Profile.BankId != null)
            {
                var request = new AppVersionMessages.FetchAppVersionReq
                {
                    AppVersionId = app.AppVersion.Id,
                };
                AppVersionMessages.FetchAppVersionRes response = SecureExecute(AppVersionManagementHelper.Instance.GetAppVersion, request);
                if (response != null && response.AppVersion != null && response.AppVersion.BankId != null)
                {
                    CheckDataAuth(response.AppVersion.BankId ?? 0);
                }
            }
            JavaScriptSerializer jsr = new JavaScriptSerializer();
            AppVersionSearchViewModel objView = jsr.Deserialize<AppVersionSearchViewModel>(searchValues);
            // Only checked items whose value starts with "t-" become terminals, so other tree
            // nodes are skipped; "t-42" gives node id 42, and a non-numeric remainder makes
            // int.Parse throw.
            if (TreeView_checkedNodes != null && TreeView_checkedNodes.Count > 0)
            {
                List<Terminal> CheckedTerms = new List<Terminal>();
                foreach (TreeViewItem item in TreeView_checkedNodes)
                {
                    if (item != null && item.Checked == true)
                    {
                        if (item.Value.StartsWith("t-"))
                        {
                            int id = int.Parse(item.Value.Replace("t-", ""));
                            var request = new TerminalMessages.FetchTerminalReq
                            {
                                NodeId = id,
                            };
                            // Each checked terminal is fetched with its own request before the
                            // whole list is sent.
                            var response = SecureExecute(TerminalManagementHelper.Instance.FetchTerminal, request);
                            CheckedTerms.Add(response.Terminal);
                        }
                    }
                }
                // The chosen terminals and the schedule are sent together in one assignment
                // request for this version.
                var assignAppReq = new AppVersionMessages.AssignAppVersionToTerminalsReq
                {
                    AppVersionId = app.AppVersion.Id,
                    Terminals = CheckedTerms,
                    IsUpdateNow = IsUpdateNow,
                    UpdateStartDate = UpdateStartDate,
                    UpdateTimeFrom = UpdateTimeFrom,
                    UpdateTimeTo = UpdateTimeTo
                };
                SecureExecute(AppVersionManagementHelper.Instance.AssignAppVersionToterminals, assignAppReq);
            }
            else
            {
                // When nothing is checked, the terminals on this version are fetched and
                // ApplicationVersionId is cleared on the returned objects.
                var request = new TerminalMessages.FetchAllTerminalReq { AppVersionId = app.AppVersion.Id };
                var terminals = SecureExecute(TerminalManagementHelper.Instance.FetchAllTerminals, request);
                if (terminals.Terminals != null && terminals.Terminals.Count > 0)
                {
                    foreach (var term in terminals.Terminals.ToList())
                    {
                        term.ApplicationVersionId = null;
                    }
                }
            }
            ModelState.Clear();

            // Grid state is handed to Index through TempData, as in DeleteRecord.
            TempData["SearchValues"] = objView;
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Points a terminal at App only if it is on another version, and resets IsUpdated to
        /// false. Update-now clears the whole schedule. Otherwise each schedule field is replaced
        /// only when a value is supplied, and times keep only their time of day, so an input of
        /// 14:30 on any date stores 14:30.
        /// </summary>
        private void AssignAppToTerminal(ApplicationVersion App, Terminal node, bool IsUpdateNow,
            DateTime? UpdateStartDate, DateTime? UpdateTimeFrom, DateTime? UpdateTimeTo)
        {
            if (node.ApplicationVersionId != App.Id)
            {
                node.ApplicationVersionId = App.Id;
                node.IsUpdated = false;
                if (IsUpdateNow)
                {
                    node.IsUpdateNow = true;
                    node.UpdateStartDate = null;
                    node.UpdateTimeFrom = null;
                    node.UpdateTimeTo = null;                   
                }
                else
                {
                    node.IsUpdateNow = false;
                    if (UpdateStartDate.HasValue)
                        node.UpdateStartDate = UpdateStartDate;
                    if (UpdateTimeFrom.HasValue)
                        node.UpdateTimeFrom = UpdateTimeFrom.Value.TimeOfDay;
                    if (UpdateTimeTo.HasValue)
                        node.UpdateTimeTo = UpdateTimeTo.Value.TimeOfDay;                   
                }
            }
        }

        #endregion
    }
}
