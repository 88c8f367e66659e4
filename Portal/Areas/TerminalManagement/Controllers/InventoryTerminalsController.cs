/*
 * Serves the portal pages for managing terminal hardware inventory: a searchable, pageable list, a
 * create and edit form, soft delete, a per-terminal history view with CSV export, and bulk CSV
 * upload. Each action builds a request object, sends it through SecureExecute to
 * TerminalManagementHelper, and copies the response back onto a view model. Dropdowns come from
 * LookupManagementHelper and FetchAllTerminalType, and the terminal model list is loaded per
 * terminal type by GetTerminalModel. Bank and aggregator users are pinned to their profile's bank,
 * and fetched records pass their bank to CheckDataAuth before being shown, changed or deleted.
 * DeleteRecord hands the current search to Index through TempData across its redirect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.LookupMessages;
using Common.Message.TerminalMessages;
using CommunicationHelper;
using CTMS.Constants;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using Portal.Areas.ViewModels;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;
using System.IO;
using System.Text;
using AdvancedAuditing.Models;

namespace Portal.Areas.TerminalManagement.Controllers
{
    /// <summary>
    /// The class-level roles admit Merchant and the aggregator roles to every action, while
    /// individual actions below narrow the list further.
    /// </summary>
    [AuthorizeRoles(new[] { SystemRoles.Admin, SystemRoles.BankAdmin, SystemRoles.BankMerchantsAdministrator, SystemRoles.Merchant, SystemRoles.AggregatorMerchantAdmin, SystemRoles.AggregatorAccountAdmin })]


    public class InventoryTerminalsController : BaseController
    {
        #region public
        [Audit(AuditingLevel = AuditingLevels.L2)]
        [AuthorizeRoles(new[] { SystemRoles.Admin, SystemRoles.BankAdmin, SystemRoles.BankMerchantsAdministrator, SystemRoles.AggregatorAccountAdmin })]
        public ActionResult Index(InventoryTerminalsViewModel model)
        {
            // DeleteRecord stores the deserialized search criteria under this key before
            // redirecting here, so the grid comes back with the same filters and page instead of
            // the empty bound model.
            if (TempData["SearchValues"] != null)
            {
                model = (InventoryTerminalsViewModel)TempData["SearchValues"];
            }
            // The returned model is not used here; the lists and search results are written onto
            // the model object that is passed in.
            PrepareIndexModel(model);
            // Errors from other actions arrive in TempData keyed by this controller's type name,
            // which lets them survive a redirect.
            if (!String.IsNullOrWhiteSpace(Convert.ToString(TempData[GetType().ToString()])))
            {
                ViewBag.Error = TempData[GetType().ToString()];
            }
            // For an export, PrepareIndexModel has already asked for every row with IsForExport
            // set, and the service answers with a file location rather than a page of rows; the
            // client gets JSON with success false when no location came back.
            if (model.IsForExport)
            {
                if (model != null && !string.IsNullOrWhiteSpace(model.ExportFileUrl))
                    return Json(new { FileMessage = GetExportFileUrl(model.ExportFileUrl), success = true }, JsonRequestBehavior.AllowGet);

                return Json(new { success = false }, JsonRequestBehavior.AllowGet);

            }

            // Ajax calls, such as grid paging and sorting, only need the records partial rather
            // than the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_ViewAllRecords", model);
            }
            return View(model);
        }

        // Turns the grid and filter fields into a SearchInventoryTerminalReq, runs the search, and
        // fills the dropdown lists the index view needs.
        private InventoryTerminalsViewModel PrepareIndexModel(InventoryTerminalsViewModel model)
        {
            if (model == null)
            {
                model = new InventoryTerminalsViewModel();
            }
            if (model != null)
            {
                var req = new SearchInventoryTerminalReq();
                req.DisplayLength = model.DispalyLength;
                // Converts the page number into a row offset, for example DispalyLength 10 and
                // grid_page 3 give DisplayStart 20, while page 1 gives 0.
                req.DisplayStart = req.DisplayLength * model.grid_page - req.DisplayLength;
                // With no sort column chosen, the grid defaults to Id descending, which also
                // writes the default back onto the model so the view shows it.
                if (string.IsNullOrEmpty(model.grid_column))
                {
                    model.grid_column = "Id";
                    model.grid_dir = SortEnum.desc;
                }
                req.SortCol = model.grid_column;
                req.SortDir = model.grid_dir.ToString();

                if (!string.IsNullOrWhiteSpace(model.TerminalSerial))
                {
                    req.TerminalSerial = model.TerminalSerial;
                }

                // Zero is the value of the "Select..." entries, so a zero filter means no filter
                // and the request field is left unset.
                if (model.StatusId != 0)
                {
                    req.StatusID = model.StatusId;
                }
                if (model.TerminaltypeId != 0)
                {
                    req.TerminalTypeId = model.TerminaltypeId;
                }
                if (model.TerminalModelId != 0)
                {
                    req.TerminalModelId = model.TerminalModelId;
                }
                req.StartDate = model.startDate;
                req.EndDate = model.endDate;

                if (model.BankId > 0)
                {
                    req.BankId = model.BankId;
                }
                // For bank and aggregator users, the bank from their profile replaces any bank
                // picked in the filter, so their search stays limited to that bank. The aggregator
                // filter is set only when the profile has a MerchantRefId.
                if (CurrentUser.UserType == SystemUserType.BankAdmin ||
                   CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator ||
                   CurrentUser.UserType == SystemUserType.Merchant ||
                   CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin ||
                   CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
                {
                    req.BankId = CurrentUser.Profile.BankId;
                    if (CurrentUser.Profile.MerchantRefId != null)
                    {
                        req.AggregatorId = CurrentUser.Profile.MerchantRefId;
                    }
                }

                // An export asks for all matching rows from offset 0, overriding the paging
                // computed above.
                if (model.IsForExport)
                {
                    req.DisplayLength = int.MaxValue;
                    req.DisplayStart = 0;
                }
                req.IsForExport = model.IsForExport;
                SearchInventoryTerminalRes res = SecureExecute(TerminalManagementHelper.Instance.SearchInventoryTerminal, req);

                // When the search returns null, the result fields stay as bound, but the dropdowns
                // below are still filled.
                if (res != null)
                {
                    model.InventoryTerminalList = res.InventoryTerminals;
                    model.ItemsCount = res.TotalCount;
                    model.CurrentPage = model.grid_page;
                    model.TotalActive = res.TotalActive;
                    model.TotalInMaintainence = res.TotalInMaintainence;
                    model.TotalStock = res.TotalStock;
                    model.TotalTerminatedLost = res.TotalTerminatedLost;
                    model.ExportFileUrl = res.ExportFileUrl;
                }
            }
            
                var statuslookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.InvetoryItemStatus, null, true, true, "Select...", "0");
                model.StatustypeList = new List<SelectListItem>();
                model.StatustypeList.AddRange(statuslookup.ConvertAll(x =>
                    new SelectListItem
                    {
                        Text = x.DisplayName,
                        Value = x.Value
                    }));

            var req1 = new FetchAllTerminalTypeReq()
            {
                InvetoryAllowed = true
            };
            FetchAllTerminalTypeRes res1 = TerminalManagementHelper.Instance.FetchAllTerminalType(req1);
            model.TerminalTypeList = new List<SelectListItem>();
            // Only terminal types flagged with InvetoryAllowed are offered. The "Select..." entry
            // with value 0 is inserted afterwards at the front so it is the default choice.
            model.TerminalTypeList.AddRange(res1.TerminalTypes.ConvertAll(x =>
                new SelectListItem
                {
                    Text = x.TypeName,
                    Value = x.Id.ToString()
                }));

            var selectListItem = new SelectListItem();
            selectListItem.Value = "0";
            selectListItem.Text = "Select...";
            model.TerminalTypeList.Insert(0, selectListItem);

            // The model list holds only the placeholder here; models for a chosen type are fetched
            // through GetTerminalModel.
            model.TerminalModelList = new List<SelectListItem>();
            model.TerminalModelList.Add(new SelectListItem() { Text = "Select...", Value = "0" });

            var lookups = LookupManagementHelper.Instance.GetLookup(LookupEntities.Bank, null, true, true, "Select...", "0");

            var ddlBanks=lookups.ConvertAll(x =>
                new SelectListItem
                {
                    Text = x.DisplayName,
                    Value = x.Value
                });
            model.BankList = ddlBanks;
            return model;
        }

        // Fills the dropdowns and display names for the edit form. It expects
        // model.EditInventoryTerminal to be set, because it reads and may write that object's
        // BankId and TerminalTypeId.
        private void FillLookups(InventoryTerminalViewModel model, int? terminalTypeId)
        {
            var lookups = LookupManagementHelper.Instance.GetLookup(LookupEntities.InvetoryItemStatus);


            model.InventoryItemStatusList = new List<SelectListItem>();
            model.InventoryItemStatusList.AddRange(lookups.ConvertAll(x =>
                new SelectListItem
                {
                    Text = x.DisplayName,
                    Value = x.Value
                }));
           
            var req1 = new FetchAllTerminalTypeReq()
            {
                InvetoryAllowed = true
            };
            FetchAllTerminalTypeRes res1 = TerminalManagementHelper.Instance.FetchAllTerminalType(req1);
            model.TerminalTypeList = new List<SelectListItem>();
            model.TerminalTypeList.AddRange(res1.TerminalTypes.ConvertAll(x =>
                new SelectListItem
                {
                    Text = x.TypeName,
                    Value = x.Id.ToString()
                }));

            var selectListItem = new SelectListItem();
            selectListItem.Value = "0";
            selectListItem.Text = "Select...";
            model.TerminalTypeList.Insert(0, selectListItem);

            // Models are loaded only when a terminal type is known, so a new record starts with
            // just the placeholder.
            if (terminalTypeId != null)
            {
                model.TerminalModelList = GetTerminalModelSelectListItems(terminalTypeId.Value);
            }

            if (model.TerminalModelList == null)
            {
                model.TerminalModelList = new List<SelectListItem>();
            }

            // Unlike the index filters, the placeholder here has an empty value, so an unselected
            // model posts as empty rather than 0.
            model.TerminalModelList.Insert(0, new SelectListItem() { Text = "Select...", Value = string.Empty });



            var banklookups = LookupManagementHelper.Instance.GetLookup(LookupEntities.Bank);

            var banklookup = banklookups.ConvertAll(x =>
                new SelectListItem
                {
                    Text = x.DisplayName,
                    Value = x.Value
                });

            // Sorting by bank name happens before the placeholder is inserted, so "Select..."
            // stays first.
            banklookup = banklookup.OrderBy(b => b.Text).ToList();
            banklookup.Insert(0, new SelectListItem() { Text = "Select...", Value = string.Empty });
            model.BanksList = banklookup;
            //Setting a default value for the BankName and BankId if logged in user is BankAdmin

            if (CurrentUser.UserType == SystemUserType.BankAdmin ||
                CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator ||
                CurrentUser.UserType == SystemUserType.Merchant ||
                CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin ||
                CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin)
            {
                model.EditInventoryTerminal.BankId = CurrentUser.Profile.BankId;
            }

            // BankName and TerminalTypeName are looked up by matching the id's string form against
            // the option values, and they stay unset when nothing matches.
            if (model.EditInventoryTerminal.BankId != null)
            {
                var bankName = banklookup.FirstOrDefault(f => f.Value == Convert.ToString(model.EditInventoryTerminal.BankId));
                if (bankName != null)
                {
                    model.BankName = bankName.Text;
                }
            }
            if (model.EditInventoryTerminal.TerminalTypeId > 0)
            {
                var terminalType = model.TerminalTypeList.FirstOrDefault(f => f.Value == Convert.ToString(model.EditInventoryTerminal.TerminalTypeId));
                if (terminalType != null)
                {
                    model.TerminalTypeName = terminalType.Text;
                }
            }
        }
        // Converts the TerminalModel lookup for one terminal type into dropdown options;
        // FillLookups and GetTerminalModel both call it.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public List<SelectListItem> GetTerminalModelSelectListItems(int terminalTypeId)
        {
            var modellookups = LookupManagementHelper.Instance.GetLookup(LookupEntities.TerminalModel, terminaltypeId: terminalTypeId);
            var modellookup = new List<SelectListItem>();
            modellookup.AddRange(modellookups.ConvertAll(x => new SelectListItem
            {
                Text = x.DisplayName,
                Value = x.Value
            }));
            return modellookup;
        }
  
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult GetTerminalModel(int terminalTypeId)
        {
            var modellookup = GetTerminalModelSelectListItems(terminalTypeId);
            var data = new { obj = modellookup };
            // Data is already a JSON string, so the response body is that string encoded again as
            // a JSON string literal and the client has to parse it a second time to reach obj. The
            // maximum length is raised so large model lists are not cut off.
            JsonResult json = new JsonResult
            {
                Data = JsonConvert.SerializeObject(data),
                MaxJsonLength = Int32.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
            return json;
        }

        // editID -1 opens an empty form for a new terminal; any other value loads that record.
        [AuthorizeRoles(new[] { SystemRoles.Admin, SystemRoles.BankAdmin, SystemRoles.BankMerchantsAdministrator, SystemRoles.AggregatorMerchantAdmin, SystemRoles.AggregatorAccountAdmin })]
        public ActionResult EditRecord(int editID)
        {
            int? terminalTypeId = null;

            var model = new InventoryTerminalViewModel();
            // A new record defaults its purchase date to the current time; for an existing record
            // this object is replaced by the fetched one.
            model.EditInventoryTerminal = new InventoryTerminal { PurchasedDate = DateTime.Now };

            if (editID > -1)
            {
                var req = new FetchInventoryTerminalReq
                {
                    Id = editID
                };
                FetchInventoryTerminalRes res = SecureExecute(TerminalManagementHelper.Instance.FetchInventoryTerminal, req);
                model.EditInventoryTerminal = res.InventoryTerminal;
                
                
                if (model.EditInventoryTerminal.BankId != null)
                {
                    // The stored record's bank goes through CheckDataAuth before the form is
                    // built.
                    CheckDataAuth(model.EditInventoryTerminal.BankId);
                }
                if (res.InventoryTerminal != null)
                {
                    terminalTypeId = res.InventoryTerminal.TerminalTypeId;
                }
            }

            FillLookups(model, terminalTypeId);

            // A new terminal starts in the status whose display text is "Stock", matched
            // case-insensitively; if there is no such entry or its value is not an integer,
            // StatusId stays 0.
            if (editID == -1)
            {
                var status = 0;

                if (model.InventoryItemStatusList != null)
                {
                    var selectListItem = model.InventoryItemStatusList.FirstOrDefault(s => s.Text.ToLower() == "Stock".ToLower());

                    if (selectListItem != null)
                        int.TryParse(selectListItem.Value,
                            out status);
                }

                model.EditInventoryTerminal.StatusId = status;
            }

            return PartialView("_Update", model);
        }

        // Soft delete: the stored record is fetched, checked against its bank, flagged IsDeleted
        // and saved again rather than removed. The current search comes in as a JSON string so
        // Index can restore it after the redirect.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int deleteID, string searchValues)
        {

            var js = new System.Web.Script.Serialization.JavaScriptSerializer();
            var criteria = js.Deserialize<InventoryTerminalsViewModel>(searchValues);

            TempData["SearchValues"] = criteria;

            TerminalManagementHelper tmHelper = TerminalManagementHelper.Instance;

            var req = new FetchInventoryTerminalReq
            {
                Id = deleteID
            };
            FetchInventoryTerminalRes res = SecureExecute(tmHelper.FetchInventoryTerminal, req);


            InventoryTerminal inventoryTerminal = res.InventoryTerminal;
            if (inventoryTerminal == null)
            {
                // A missing record stops the delete before any save is attempted.
                throw new DataNotFoundException();
            }
            CheckDataAuth(res.InventoryTerminal.BankId);
            inventoryTerminal.IsDeleted = true;

            var req1 = new SaveInventoryTerminalReq
            {
                InventoryTerminal = inventoryTerminal,
                UserId = CurrentUser.Profile.UserId
            };

            SaveInventoryTerminalRes res1 = SecureExecute(tmHelper.SaveInventoryTerminal, req1);

            // Both outcomes redirect to Index.
            if (res1.Success == SuccessEnum.True)
            {
                TempData.Add(GetType().ToString(), ViewBag.Error);
                return RedirectToAction("Index");
            }

            return RedirectToAction("Index");
        }

        // Saves a new or edited terminal from the edit form and returns the refreshed form on
        // success.
        [HttpPost]
        [ValidateAntiForgeryToken]

        public ActionResult UpdateInventoryTerminal(InventoryTerminalViewModel model)
        {
            int? terminalTypeId = null;

            // For an existing record, the stored copy is loaded and its bank checked, so a record
            // cannot be edited just by posting its id under another bank.
            if (model.EditInventoryTerminal.Id > 0)
            {
                var req = new FetchInventoryTerminalReq
                {
                    Id = model.EditInventoryTerminal.Id
                };
                FetchInventoryTerminalRes res = SecureExecute(TerminalManagementHelper.Instance.FetchInventoryTerminal, req);

                InventoryTerminal invTerminal = res.InventoryTerminal;
                if (invTerminal == null)
                {
                    throw new DataNotFoundException();
                }
                CheckDataAuth(res.InventoryTerminal.BankId);
            }

            // Here only BankAdmin users have the bank forced to their profile's bank, while
            // FillLookups applies that default to all five bank and aggregator user types.
            if (CurrentUser.UserType == SystemUserType.BankAdmin)
            {
                model.EditInventoryTerminal.BankId = CurrentUser.Profile.BankId;
            }
            terminalTypeId = null;
            if (model.EditInventoryTerminal != null)
            {
                terminalTypeId = model.EditInventoryTerminal.TerminalTypeId;
            }
            // The bank being saved is checked as well, which covers new records and a record moved
            // to another bank.
            CheckDataAuth(model.EditInventoryTerminal.BankId);

            var req1 = new SaveInventoryTerminalReq();
            req1.InventoryTerminal = model.EditInventoryTerminal;
            req1.UserId = CurrentUser.Profile.UserId;
            SaveInventoryTerminalRes res1 = SecureExecute(TerminalManagementHelper.Instance.SaveInventoryTerminal, req1);
            // On success the lookups are rebuilt because the posted model carries only the form
            // values. On failure the posted values are dropped and the user is sent back to the
            // list.
            if (res1.Success == SuccessEnum.True)
            {
                FillLookups(model, terminalTypeId);
                return PartialView("_Update", model);
            }
            else
            {
                ModelState.Clear();
                return RedirectToAction("Index");
            }
        }

        // Shows the change history of one terminal, either as a paged partial or, with
        // IsForExport, as a CSV download.
        [AuthorizeRoles(new[] { SystemRoles.Admin, SystemRoles.BankAdmin, SystemRoles.BankMerchantsAdministrator, SystemRoles.AggregatorMerchantAdmin, SystemRoles.AggregatorAccountAdmin })]
        public ActionResult TerminalHistory(InventoryTerminalHistoryViewModel model)
        {
            FetchInventoryTerminalReq reqT = new FetchInventoryTerminalReq { Id = model.editID };
            FetchInventoryTerminalRes resT = SecureExecute(TerminalManagementHelper.Instance.FetchInventoryTerminal, reqT);

            InventoryTerminal invTerminal = resT.InventoryTerminal;
            if (invTerminal == null)
            {
                throw new DataNotFoundException();
            }
            // The terminal itself is fetched first so its bank can be checked and its serial
            // number shown above the history.
            CheckDataAuth(resT.InventoryTerminal.BankId);

            model.TerminalSerial = invTerminal.SerialNumber;

            var req = new SearchInventoryTerminalHistoryReq();
            req.DisplayLength = model.DispalyLength;
            // Same offset rule as the index grid, page 2 with length 25 gives 50, but there is no
            // default sort column here.
            req.DisplayStart = req.DisplayLength * (model.grid_page) - req.DisplayLength;

            req.SortCol = model.grid_column;
            req.SortDir = model.grid_dir.ToString();
            req.InventoryId = model.editID;

            // Export ignores paging and asks for every history row from offset 0.
            if (model.IsForExport)
            {
                req.DisplayLength = int.MaxValue;
                req.DisplayStart = 0;
            }

            SearchInventoryTerminalHistoryRes res = SecureExecute(TerminalManagementHelper.Instance.SearchInventoryTerminalHistory, req);

            model.InventoryTerminalHistoryList = res.InventoryTerminalHistory;
            model.ItemsCount = res.TotalCount;
            model.CurrentPage = model.grid_page;
            if (model.IsForExport)
            {
                var InventoryTerminalHistoryDetails = model.InventoryTerminalHistoryList;
                var csv = new StringBuilder();
                csv.AppendLine("Action,ActionDate,Status,Creator,Notes");

                if ((InventoryTerminalHistoryDetails.Any()) && (InventoryTerminalHistoryDetails.ToList().Count > 0))
                {
                    var i = 0;
                    foreach (var item in InventoryTerminalHistoryDetails)
                    {
                        i++;
                        // Fields are joined with plain commas; only UserName and Notes pass
                        // through UnicodeSpecialCharacters, while Action, ActionDate and Status
                        // are written unchanged.
                        csv.AppendLine(String.Format("{0},{1},{2},{3},{4}", item.Action, item.ActionDate, item.Status, item.UserName.UnicodeSpecialCharacters(), item.Notes.UnicodeSpecialCharacters()));

                    }
                }

                var utf8 = new UTF8Encoding(true, true);
                // Decoding the UTF-8 preamble gives the byte order mark as a character; putting it
                // at the start makes the encoded file begin with the BOM bytes.
                var encodedUri = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
                var fileDownloadName = " Terminal Hardware History.csv";

                return File(utf8.GetBytes(encodedUri + csv.AddUnicodeDisclaimer(true)), "text/csv; charset=UTF-8", String.Format(fileDownloadName, "1"));
            }
            return PartialView("_ViewHistory", model);
        }

        // Fills the bank dropdown from the Bank lookup, using Value as the option value and
        // DisplayName as the text, with no placeholder entry.
        public void FillBanklist(InventoryTerminalsFileUploadViewModel model)
        {
            var req = new FetchLookupReq
            {
                Entity = LookupEntities.Bank
            };
            var bankList = new SelectList(LookupManagementHelper.Instance.GetLookup(req).Lookup, "Value", "DisplayName").ToList();
            model.BankList = bankList;
        }
        // Only SuperAdmin users get a bank list, because everyone else uploads into the bank from
        // their profile.
        public ActionResult FileUpload()
        {
            var model = new InventoryTerminalsFileUploadViewModel();
            // UserType on the profile is a string, so it is compared with the enum name.
            if (CurrentUser.Profile.UserType == SystemUserType.SuperAdmin.ToString())
                FillBanklist(model);

            return PartialView("_FileUpload", model);
        }

        // Reads an uploaded CSV of terminals and hands its whole text to SaveBulkInventoryTerminal
        // for the chosen bank.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UpdateBulkInventoryTerminal(long? bankId, HttpPostedFileBase attachments)
        {
            var isAdmin = CurrentUser.Profile.UserType == SystemUserType.SuperAdmin.ToString();
            var model = new InventoryTerminalsFileUploadViewModel();

            if (ModelState.IsValid && attachments != null)
            {
                long bankid = 0;
                if (isAdmin)
                {
                    // A SuperAdmin must pick a bank; a missing value or 0 returns the upload form
                    // with an error before the file is read.
                    if (bankId == null || bankId == 0)
                    {
                        ViewBag.Error = PortalConstants.MustChooseBank;
                        FillBanklist(model);
                        return PartialView("_FileUpload", model);
                    }
                    bankid = (long)bankId;
                }
                else
                {
                    // Non-admin users upload into their profile's bank, and bankid stays 0 when
                    // the profile has none.
                    if (CurrentUser.Profile.BankId != null)
                        bankid = (long)CurrentUser.Profile.BankId;
                }
                var ext = Path.GetExtension(attachments.FileName);
                // The extension check is case-sensitive, so a file ending in ".CSV" takes the
                // not-CSV branch.
                if (ext == ".csv")
                {
                    // The file is read fully into memory as UTF-8 text and sent as one string.
                    var fileStream = new StreamReader(attachments.InputStream, Encoding.UTF8).ReadToEnd();
                    var req = new SaveBulkInventoryTerminalReq
                    {
                        FileContent = fileStream,
                        BankId = bankid
                    };
                    SaveBulkInventoryTerminalRes res = SecureExecute(TerminalManagementHelper.Instance.SaveBulkInventoryTerminal, req);
                    if (res.Success == SuccessEnum.True)
                    {
                        if (isAdmin)
                            FillBanklist(model);

                        return PartialView("_FileUpload", model);
                    }
                }
                else
                {
                    ViewBag.Error = PortalConstants.FileUpoadFileNotCsv;
                    if (isAdmin)
                        FillBanklist(model);

                    return PartialView("_FileUpload", model);

                }
                // Reached only when the bulk save does not report success.
                return RedirectToAction("Index");
            }
            // Reached when model validation fails or no file was posted.
            ViewBag.Error = PortalConstants.ErrorInBulkUpload;
            if (isAdmin)
                FillBanklist(model);

            return View("_FileUpload", model);
        }
        #endregion
    }
}
