/*
 * Manages paper roll inventory records per bank: searching and exporting the list, creating and
 * editing records, adding or deducting stock, showing a record's history with CSV export, and soft
 * deleting. Each action builds a request message, runs it through SecureExecute against
 * TerminalManagementHelper, and copies the response into a view model. Before returning or saving
 * a record, actions pass its bank id to CheckDataAuth. POST actions deserialize the grid's JSON
 * search state and put it in TempData, so the Index they redirect to restores the same filters and
 * page.
 */
namespace Portal.Areas.TerminalManagement.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web.Mvc;
    using System.Web.Script.Serialization;

    using Common.Constants;
    using Common.DbPropertyLayer;
    using Common.Message;
    using Common.Message.TerminalMessages;

    using CommunicationHelper;

    using CTMS.Constants;

    using Framework.Definitions;

    using Portal.Areas.ViewModels;
    using Portal.Areas.TerminalManagement.ViewModels;
    using Base;
    using Portal.Models;
    using SOLRANEX.Utilities;

    using AdvancedAuditing.Models;

    using SOLRANEX.Utilities;

    /// <summary>
    /// These roles apply to every action; Index, PaperRollHistory and DeleteRecord narrow them to
    /// the three admin roles.
    /// </summary>
    [AuthorizeRoles(new[] { "Admin", "BankAdmin", "BankMerchantsAdministrator", "Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin" })]
    public class InventoryTerminalsPaperRollsController : BaseController
    {
        #region Actions

        // GET: TerminalManagement/InventoryTerminalsPaperRolls
        [Audit(AuditingLevel = AuditingLevelEnum.High)] 
        [AuthorizeRoles(new[] { "Admin", "BankAdmin", "BankMerchantsAdministrator" })]
        public ActionResult Index(InventoryPaperRollListViewModel model)
        {
            // After a POST action redirects here, the saved search state replaces whatever was
            // bound from the request, so the grid returns to its previous filters and page.
            if (TempData["SearchValues"] != null)
            {
                model = (InventoryPaperRollListViewModel)TempData["SearchValues"];
            }

            SearchInventoryPaperRollReq request = new SearchInventoryPaperRollReq();

            SystemUserModel user = new SystemUserModel(base.User);
            // Bank admins and bank merchants administrators always have the bank filter
            // overwritten with their profile bank, so a posted BankId cannot widen their search to
            // another bank.
            if (user.UserType == SystemUserType.BankAdmin  || CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                model.BankId = user.Profile.BankId;
            }

            if (!string.IsNullOrWhiteSpace(model.Location))
            {
                request.Location = model.Location;
            }

            // Zero is the value of the "Select..." placeholder added below, so only a positive id
            // filters by bank.
            if (model.BankId != null && model.BankId > 0)
            {
                request.BankId = model.BankId.Value;
            }

            Common.Message.LookupMessages.FetchLookupReq lookupRequest = new Common.Message.LookupMessages.FetchLookupReq();
            lookupRequest.Entity = Framework.Definitions.LookupEntities.Banks;

            List<SelectListItem> banks = new SelectList(LookupManagementHelper.Instance.GetLookup(lookupRequest).Lookup, "Value", "DisplayName").ToList();
            // The placeholder's value "0" is what the BankId > 0 check above treats as "no bank
            // selected".
            banks.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
            model.BankList = banks;

            request.DisplayLength = PortalConstants.GridDisplayLength;
            // grid_page is 1-based: with a display length of 10 and page 3 this gives 30 - 10 =
            // 20, skipping the first two pages.
            request.DisplayStart = request.DisplayLength * model.grid_page - request.DisplayLength;
            // Without a column from the grid, the list is sorted by the inventory id column under
            // its "IIPR" alias; the direction falls back to descending when blank.
            request.SortCol = !String.IsNullOrEmpty(model.grid_column) ? model.grid_column : "IIPR.Id";
            request.SortDir = !String.IsNullOrWhiteSpace(model.grid_dir.ToString()) ? model.grid_dir.ToString() : SortEnum.desc.ToString();

            // An export asks for every matching row in one page starting at offset 0, instead of
            // the current grid page.
            if (model.IsForExport)
            {
                request.DisplayLength = Int32.MaxValue;
                request.DisplayStart = 0;
            }

            request.IsForExport = model.IsForExport;

            SearchInventoryPaperRollRes searchInventoryPaperRollRes = SecureExecute<SearchInventoryPaperRollReq, SearchInventoryPaperRollRes>(TerminalManagementHelper.Instance.SearchInventoryPaperRoll, request);

            model.InventoryPaperRolls = searchInventoryPaperRollRes.InventoryPaperRolls;
            model.ItemsCount = searchInventoryPaperRollRes.TotalCount;
            model.CurrentPage = model.grid_page;

            // An export returns JSON rather than a view. The client gets a path built by
            // GetExportFileUrl only when the search succeeded and produced a non-blank file URL;
            // otherwise it gets Success = false.
            if (model.IsForExport)
            {
                if (searchInventoryPaperRollRes != null && searchInventoryPaperRollRes.Success == SuccessEnum.Yes &&
                    !string.IsNullOrWhiteSpace(searchInventoryPaperRollRes.ExportFileUrl))
                {
                    return Json(
                        new
                        {
                            ReportPath = GetExportFileUrl(searchInventoryPaperRollRes.ExportFileUrl),
                            Success = true
                        },
                        JsonRequestBehavior.AllowGet);
                }
                return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
            }

            // AJAX paging and sorting redraw just the grid partial; a normal request renders the
            // full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_ViewAllRecords", model);
            }

            return View(model);
        }

        // An editId of -1 or lower opens an empty form for a new record. Any other id loads that
        // record and checks its bank before it is shown.
        public ActionResult AddRecord(int editId)
        {
            InventoryPaperRollViewModel inventoryPaperRollViewModel = new InventoryPaperRollViewModel();

            if (editId > -1)
            {
                FetchInventoryPaperRollReq request = new FetchInventoryPaperRollReq();
                request.InventoryId = editId;

                FetchInventoryPaperRollRes response = SecureExecute<FetchInventoryPaperRollReq, FetchInventoryPaperRollRes>(TerminalManagementHelper.Instance.FetchInventoryPaperRoll, request);

                CheckDataAuth(response.InventPaperRoll.BankId);

                inventoryPaperRollViewModel.InventoryPaperRoll = response.InventPaperRoll;
            }

            Common.Message.LookupMessages.FetchLookupReq fetchLookupAreaReq = new Common.Message.LookupMessages.FetchLookupReq();
            fetchLookupAreaReq.Entity = Framework.Definitions.LookupEntities.Banks;

            List<SelectListItem> BankList = new SelectList(LookupManagementHelper.Instance.GetLookup(fetchLookupAreaReq).Lookup, "Value", "DisplayName").ToList();
            inventoryPaperRollViewModel.BankList = BankList;
            // This placeholder posts an empty value, unlike the "0" used by Index, so an
            // unselected bank reaches the model as empty.
            inventoryPaperRollViewModel.BankList.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
            return PartialView("_Update", inventoryPaperRollViewModel);
        }

        // For an existing record (Id > 0), the stored record is fetched first so its current bank
        // is checked before the save. A user therefore cannot take over another bank's record by
        // posting a different BankId.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveRecord(InventoryPaperRollViewModel model, string searchValues)
        {
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            // searchValues holds the list grid's filter and paging state as JSON; it is handed
            // back to Index through TempData at the end.
            InventoryPaperRollListViewModel viewModel = jsSerializer.Deserialize<InventoryPaperRollListViewModel>(searchValues);

            if (model.InventoryPaperRoll.Id > 0)
            {
                FetchInventoryPaperRollReq request = new FetchInventoryPaperRollReq();
                request.InventoryId = model.InventoryPaperRoll.Id;

                FetchInventoryPaperRollRes fetchResponse = SecureExecute<FetchInventoryPaperRollReq, FetchInventoryPaperRollRes>(TerminalManagementHelper.Instance.FetchInventoryPaperRoll, request);
                CheckDataAuth(fetchResponse.InventPaperRoll.BankId);
            }

            SystemUserModel user = new SystemUserModel(User);
            var modelRequest = new SaveInventoryPaperRollReq();

            if (model.InventoryPaperRoll != null)
            {
                modelRequest.InventPaperRoll = model.InventoryPaperRoll;
            }

            // Bank-scoped users always save under their own profile bank, whatever bank was
            // posted.
            if (user.UserType == SystemUserType.BankAdmin || CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                if (model.InventoryPaperRoll != null) model.InventoryPaperRoll.BankId = user.Profile.BankId;
            }

            // The posted or forced bank is checked as well, which covers new records that had no
            // stored bank to check above.
            if (model.InventoryPaperRoll != null)
            {
                CheckDataAuth(model.InventoryPaperRoll.BankId);
            }

            modelRequest.UserId = user.Profile.UserId;
            // The entered quantity is also sent as the added or deducted amount, so the save
            // carries the quantity change alongside the new stock level.
            if (model.InventoryPaperRoll != null) modelRequest.AddedDeductedQty = model.InventoryPaperRoll.Qty;
            SaveInventoryPaperRollRes response = SecureExecute<SaveInventoryPaperRollReq, SaveInventoryPaperRollRes>(TerminalManagementHelper.Instance.SaveInventoryPaperRoll, modelRequest);

            // Clearing ModelState before the redirect keeps posted values and errors from carrying
            // into the reloaded list.
            ModelState.Clear();
            TempData["SearchValues"] = viewModel;
            return RedirectToAction("Index");
        }

        // Loads the record for an add or deduct dialog. Qty is reset to 0 so the form field holds
        // the amount to change rather than the current stock, and isAdd tells the form which
        // direction applies.
        public ActionResult Editqty(int editId, bool isAdd)
        {
            InventoryPaperRollViewModel viewModel = new InventoryPaperRollViewModel();

            if (editId > -1)
            {
                FetchInventoryPaperRollReq request = new FetchInventoryPaperRollReq();
                request.InventoryId = editId;

                FetchInventoryPaperRollRes response = SecureExecute<FetchInventoryPaperRollReq, FetchInventoryPaperRollRes>(TerminalManagementHelper.Instance.FetchInventoryPaperRoll, request);
                CheckDataAuth(response.InventPaperRoll.BankId);

                viewModel.InventoryPaperRoll = response.InventPaperRoll;
                if (viewModel.InventoryPaperRoll != null)
                {
                    viewModel.InventoryPaperRoll.Qty = 0;
                    viewModel.IsAdd = isAdd;
                }
            }

            return PartialView("_UpdateQty", viewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Updateqty(InventoryPaperRollViewModel inventoryPaperRollViewModel, string searchValues)
        {
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            InventoryPaperRollListViewModel viewModel = jsSerializer.Deserialize<InventoryPaperRollListViewModel>(searchValues);

            // The saved record is rebuilt from the stored one. BankId, IsDeleted and Location come
            // from the database, so only the quantity comes from the posted form.
            if (inventoryPaperRollViewModel != null)
            {
                FetchInventoryPaperRollReq getRequest = new FetchInventoryPaperRollReq();
                getRequest.InventoryId = inventoryPaperRollViewModel.InventoryPaperRoll.Id;
                FetchInventoryPaperRollRes response = SecureExecute<FetchInventoryPaperRollReq, FetchInventoryPaperRollRes>(TerminalManagementHelper.Instance.FetchInventoryPaperRoll, getRequest);

                if (response.InventPaperRoll != null)
                {
                    CheckDataAuth(response.InventPaperRoll.BankId);

                    var request = new SaveInventoryPaperRollReq();
                    request.InventPaperRoll = new InventoryItemsPaperRoll
                                              {
                                                  Id = inventoryPaperRollViewModel.InventoryPaperRoll.Id,
                                                  BankId = response.InventPaperRoll.BankId,
                                                  IsDeleted = response.InventPaperRoll.IsDeleted,
                                                  Location = response.InventPaperRoll.Location
                                              };
                    // The posted Qty is a delta applied to the stored quantity: with 50 stored and
                    // 20 entered, an add saves 70 and a deduct saves 30.
                    if (inventoryPaperRollViewModel.IsAdd)
                    {
                        request.InventPaperRoll.Qty = inventoryPaperRollViewModel.InventoryPaperRoll.Qty + response.InventPaperRoll.Qty;
                        request.TrxType = "Add";
                    }
                    else
                    {
                        request.InventPaperRoll.Qty = response.InventPaperRoll.Qty - inventoryPaperRollViewModel.InventoryPaperRoll.Qty;
                        request.TrxType = "Deduct";
                    }
                    // The reason, user, transaction type and delta go with the save, which gives
                    // the history view its Action, Reason and Qty columns.
                    request.HistoryReason = inventoryPaperRollViewModel.Reason;
                    request.UserId = CurrentUser.Profile.UserId;
                    request.AddedDeductedQty = inventoryPaperRollViewModel.InventoryPaperRoll.Qty;

                    SaveInventoryPaperRollRes saveResponse = SecureExecute<SaveInventoryPaperRollReq, SaveInventoryPaperRollRes>(TerminalManagementHelper.Instance.SaveInventoryPaperRoll, request);
                }
            }

            ModelState.Clear();
            TempData["SearchValues"] = viewModel;
            return RedirectToAction("Index");
        }

        // Fetches the inventory record first so its bank passes CheckDataAuth, then searches
        // history by the fetched record's id.
        [AuthorizeRoles(new[] { "Admin", "BankAdmin", "BankMerchantsAdministrator" })]
        public ActionResult PaperRollHistory(InventoryPaperRollHistoryListViewModel model)
        {
            FetchInventoryPaperRollReq request = new FetchInventoryPaperRollReq();
            request.InventoryId = model.InventoryId;

            FetchInventoryPaperRollRes response = SecureExecute<FetchInventoryPaperRollReq, FetchInventoryPaperRollRes>(TerminalManagementHelper.Instance.FetchInventoryPaperRoll, request);
            CheckDataAuth(response.InventPaperRoll.BankId);


            var inventoryPaperRollHistoryRequest = new SearchInventoryPaperRollHistoryReq();
            inventoryPaperRollHistoryRequest.InventoryPaperRollId = response.InventPaperRoll.Id;

            inventoryPaperRollHistoryRequest.DisplayLength = PortalConstants.GridDisplayLength;
            // Same 1-based paging as Index; history defaults to the newest ActionDate first.
            inventoryPaperRollHistoryRequest.DisplayStart = inventoryPaperRollHistoryRequest.DisplayLength * model.grid_page - inventoryPaperRollHistoryRequest.DisplayLength;
            inventoryPaperRollHistoryRequest.SortCol = !String.IsNullOrEmpty(model.grid_column) ? model.grid_column : "ActionDate";
            inventoryPaperRollHistoryRequest.SortDir = !String.IsNullOrWhiteSpace(model.grid_dir.ToString()) ? model.grid_dir.ToString() : SortEnum.desc.ToString();
           

           var inventoryPaperRollHistoryResponse = SecureExecute<SearchInventoryPaperRollHistoryReq, SearchInventoryPaperRollHistoryRes>(TerminalManagementHelper.Instance.SearchInventoryPaperRollHistory, inventoryPaperRollHistoryRequest);
            model.InventoryPaperRollHistory = inventoryPaperRollHistoryResponse.InventoryPaperRollHistoryList;
            model.ItemsCount = inventoryPaperRollHistoryResponse.TotalCount;
            model.CurrentPage = model.grid_page;
            // Location comes from the inventory record rather than the request, so the history
            // header shows the stored location.
            model.Location = response.InventPaperRoll.Location;
            // An export writes the history rows this search returned into a CSV file, with a
            // header line and one line per row.
            if (model.IsForExport)
            {
                var jobList = inventoryPaperRollHistoryResponse.InventoryPaperRollHistoryList;

                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Date,User,Location,Qty,Action,Reason");

                if (jobList.Any())
                {
                    if (jobList.ToList().Count > 0)
                    {
                        int rowCount = 0;
                        foreach (var history in jobList)
                        {
                            rowCount += 1;


                            // FullName and Reason pass through UnicodeSpecialCharacters; the other
                            // fields are written as they are, with no quoting.
                            builder.AppendLine(string.Format("{0},{1},{2},{3},{4},{5}", history.ActionDate, history.FullName.UnicodeSpecialCharacters(), history.Location, history.Qty, history.TrxType, history.Reason.UnicodeSpecialCharacters()));

                        }
                    }
                }
                // The UTF-8 byte order mark is prepended by hand because GetBytes does not emit
                // it. It lets spreadsheet programs read the file as UTF-8. This encoder throws on
                // invalid characters instead of replacing them.
                UTF8Encoding Lenc = new UTF8Encoding(true, true);
                string Lpreamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
                // The format string has no placeholder, so the download is always named " Paper
                // Roll History.csv".
                FileContentResult Lresult = File(Lenc.GetBytes(Lpreamble + builder.AddUnicodeDisclaimer(true)), "text/csv; charset=UTF-8", String.Format(" Paper Roll History.csv", "1"));

                return Lresult;
            }

            return PartialView("_viewHistory", model);
        }

        
        // Soft delete: the stored record is copied, marked IsDeleted and saved through the same
        // save call, so the row stays in storage. The grid state is put in TempData first, so the
        // list is restored even when nothing is deleted.
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new[] { "Admin", "BankAdmin", "BankMerchantsAdministrator" })]
        public ActionResult DeleteRecord(int deleteId, string searchValues)
        {
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            InventoryPaperRollListViewModel viewModel = jsSerializer.Deserialize<InventoryPaperRollListViewModel>(searchValues);
            TempData["SearchValues"] = viewModel;

            InventoryItemsPaperRoll deleteInventoryPaperRoll = null;
                // A deleteId of -1 or lower skips the delete and only redirects back to the list.
                if (deleteId > -1)
                {
                    FetchInventoryPaperRollReq request = new FetchInventoryPaperRollReq();
                    request.InventoryId = deleteId;

                    FetchInventoryPaperRollRes response = SecureExecute<FetchInventoryPaperRollReq, FetchInventoryPaperRollRes>(TerminalManagementHelper.Instance.FetchInventoryPaperRoll, request);

                    deleteInventoryPaperRoll = new InventoryItemsPaperRoll
                                               {
                                                   Id = response.InventPaperRoll.Id,
                                                   BankId = response.InventPaperRoll.BankId,
                                                   IsDeleted = response.InventPaperRoll.IsDeleted,
                                                   Location = response.InventPaperRoll.Location,
                                                   Qty = response.InventPaperRoll.Qty
                                               };

                    // The bank check runs on the copy of the stored record, so the delete is
                    // refused for records outside the user's data scope.
                    CheckDataAuth(deleteInventoryPaperRoll.BankId);

                    deleteInventoryPaperRoll.IsDeleted = true;
                    var saveRequest = new SaveInventoryPaperRollReq();
                    saveRequest.InventPaperRoll = deleteInventoryPaperRoll;
                    // No TrxType, reason or quantity change is set here; the save carries only the
                    // flagged record and the user id.
                    saveRequest.UserId = CurrentUser.Profile.UserId;
                    SaveInventoryPaperRollRes saveResponse = SecureExecute<SaveInventoryPaperRollReq, SaveInventoryPaperRollRes>(TerminalManagementHelper.Instance.SaveInventoryPaperRoll, saveRequest);
                }

            return RedirectToAction("Index");
        }

    #endregion
}
}
