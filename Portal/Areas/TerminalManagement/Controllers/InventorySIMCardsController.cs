/*
 * Lists, edits, soft-deletes and saves SIM card inventory records. It calls
 * TerminalManagementHelper through SecureExecute and fills the form dropdowns from
 * LookupManagementHelper. Index runs the paged search or an export, and EditRecord builds the
 * "_Update" partial. UpdateSIMCard and DeleteRecord pass the relevant bank ids to CheckDataAuth
 * before saving, then store the caller's search filters in TempData["SearchValues"] and redirect
 * to Index, which reads them back so the grid reopens with the same search. GetBankTerminals
 * returns one bank's terminals as JSON dropdown options.
 */
using AdvancedAuditing.Models;
using CTMS.Constants;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.LookupMessages;
using Common.Message.TerminalMessages;
using Common.Message.TerminalMessages.InventorySimCard;
using CommunicationHelper;
using Framework.Definitions;
using Framework.Definitions.Transform;
using Newtonsoft.Json;
using Portal.Areas.TerminalManagement.ViewModels;
using Portal.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Helpers;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace Portal.Areas.TerminalManagement.Controllers
{
    /// <summary>
    /// Any of these roles reaches the actions, and Index carries a second, shorter role list of its
    /// own.
    /// </summary>
    [AuthorizeRolesAttribute("Admin", "BankAdmin", "BankMerchantsAdministrator", "Merchant", "AggregatorMerchantAdmin", "AggregatorAccountAdmin")]
    public class InventorySIMCardsController : BaseController
    {
        /// <summary>
        /// Serves the first page load, AJAX grid paging and sorting, and export; all three build
        /// the same search request, and export replaces the paging values.
        /// </summary>
        [Audit(AuditingLevel = (int)GlobalConstants.AuditingLevel.ReadWrite)]
        [AuthorizeRolesAttribute("Admin", "BankAdmin", "BankMerchantsAdministrator")]
        public ActionResult Index(InventorySimCardListViewModel model)
        {
            // DeleteRecord and UpdateSIMCard leave the last search here before redirecting; when
            // it is present it replaces the bound model entirely.
            if (TempData["SearchValues"] != null)
            {
                model = (InventorySimCardListViewModel)TempData["SearchValues"];
            }
            var req = new SearchInventorySimCardReq();
            // A user tied to a bank always searches that bank, whatever bank was posted.
            if (CurrentUser.Profile.BankId.HasValue)
            {
                model.BankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            if (!string.IsNullOrWhiteSpace(model.SerialNumber))
            {
                req.SerialNumber = model.SerialNumber;
            }
            // 0 is the value of the "Select..." entry added below, so it means no bank filter.
            if (model.BankId > 0)
            {
                req.BankId = model.BankId;
            }
            var BankLookupReq = new FetchLookupReq
            {
                Entity = LookupEntities.Banks
            };
            var BanksLookup = LookupManagementHelper.Instance.GetLookup(BankLookupReq).Lookup;
            model.BankSelectList = new SelectList(BanksLookup, "Value", "DisplayName").ToList();
            model.BankSelectList.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });

            req.DisplayLength = PortalConstants.GridDisplayLength;
            // Turns the 1-based grid page into a row offset: with a display length of 10, page 3
            // starts at row 20 and page 1 at row 0.
            req.DisplayStart = req.DisplayLength * model.grid_page - req.DisplayLength;
            req.SortCol = model.grid_column;
            req.SortDir = model.grid_dir.ToString();
            // Export asks for int.MaxValue rows from row 0, so the file covers the whole result
            // rather than the current page.
            if (model.IsForExport)
            {
                req.DisplayLength = 2147483647;
                req.DisplayStart = 0;
            }

            req.IsForExport = model.IsForExport;

            SearchInventorySimCardRes res = SecureExecute(TerminalManagementHelper.Instance.SearchInventorySimCard, req);

            model.InventorySimCards = res.InventorySimCards != null ? res.InventorySimCards.ToList() : null;
            // ItemsCount takes the server's total match count, not the size of the returned page.
            model.ItemsCount = res.TotalCount;
            model.CurrentPage = model.grid_page;

            if (model.IsForExport)
            {
                // Success needs both a success code and a non-blank file URL, which goes through
                // GetExportFileUrl before it is returned.
                if (res != null && res.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(res.ExportFileUrl))
                {
                    return Json(new { ReportUrl = GetExportFileUrl(res.ExportFileUrl), Success = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                // AJAX paging and sorting get only the grid partial; a normal request gets the
                // full page.
                if (Request.IsAjaxRequest())
                {
                    return PartialView("_ViewAllRecords", model);
                }
                else return View(model);
            }
        }

        /// <summary>
        /// Builds the "_Update" form for one card; a negative editId skips the fetch and gives an
        /// empty form for a new card, with InventorySim left null.
        /// </summary>
        public ActionResult EditRecord(int editId)
        {
            var req = new FetchInventorySimCardReq();
            req.InventoryId = editId;
            FetchInventorySimCardRes res = null;
            if (editId > -1)
            {
                res = SecureExecute(TerminalManagementHelper.Instance.FetchInventorySimCard, req);
                if (res.InventSimCard != null)
                {
                    // The stored card's bank goes to CheckDataAuth before its data is put into the
                    // form.
                    CheckDataAuth(res.InventSimCard.BankId);
                }
            }

            var modelResult = new InventorySimCardViewModel();
            if (res != null) modelResult.InventorySim = res.InventSimCard;

            var InventoryItemStatusReq = new FetchLookupReq { Entity = LookupEntities.TerminalInventoryStats };
            var InventoryItemStatus = LookupManagementHelper.Instance.GetLookup(InventoryItemStatusReq).Lookup;
            var InventoryItemStatusSelect = new SelectList(InventoryItemStatus, "Value", "DisplayName").ToList();

            modelResult.InventoryItemStatusSelectList = InventoryItemStatusSelect;

            // Banks come from a GetLookup overload that returns the list itself, converted to
            // SelectListItem by hand.
            var BanksLookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.Banks, null, true, true, "Select...", "", null, null, SupportChannel.NA);
            var BanksSelect = BanksLookup.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value });
            modelResult.BanksList = BanksSelect;

            var TerminalSelect = new List<SelectListItem>();

            // Bank users see their own bank's terminals, and merchant or aggregator users are
            // narrowed further by their MerchantRefId when they have one. Users without a bank see
            // the terminals of the card's bank, or none for a new card.
            if (CurrentUser.Profile.BankId.HasValue)
            {
                FetchLookupReq TerminalLookupReq = new FetchLookupReq { Entity = LookupEntities.LookupTerminalsForBank, BankId = CurrentUser.Profile.BankId.GetValueOrDefault() };
                if ((CurrentUser.UserType == SystemUserType.Merchant || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin) && CurrentUser.Profile.MerchantRefId != null)
                {
                    TerminalLookupReq.MerchantRefId = CurrentUser.Profile.MerchantRefId;
                }

                TerminalSelect = new SelectList(LookupManagementHelper.Instance.GetLookup(TerminalLookupReq).Lookup, "Value", "DisplayName").ToList();
            }
            else
            {
                if (res != null && res.InventSimCard != null)
                {
                    FetchLookupReq TerminalLookupReq = new FetchLookupReq { Entity = LookupEntities.LookupTerminalsForBank, BankId = res.InventSimCard.BankId.GetValueOrDefault() };
                    TerminalSelect = new SelectList(LookupManagementHelper.Instance.GetLookup(TerminalLookupReq).Lookup, "Value", "DisplayName").ToList();
                }
            }

            // The empty placeholder value lets an unselected terminal bind as a null
            // TerminalNodeId, unlike the bank list in Index, which uses "0".
            TerminalSelect.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
            modelResult.TerminalSelectList = TerminalSelect;

            return PartialView("_Update", modelResult);
        }

        /// <summary>
        /// Soft delete: the card is saved again with IsDeleted set rather than removed, and Index
        /// then reloads with the posted filters.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int deleteId, string searchValues)
        {
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();

            // searchValues is the JSON of the grid's current filters; kept in TempData, it is read
            // by Index after the redirect.
            InventorySimCardListViewModel searchModel = jsonSerializer.Deserialize<InventorySimCardListViewModel>(searchValues);
            TempData["SearchValues"] = searchModel;

            if (deleteId > -1)
            {
                var req = new FetchInventorySimCardReq();
                req.InventoryId = deleteId;
                var res = SecureExecute(TerminalManagementHelper.Instance.FetchInventorySimCard, req);
                // Checks the stored card's bank, not a posted one, so the request cannot choose
                // which bank gets checked.
                CheckDataAuth(res.InventSimCard.BankId);

                // Fields are copied from the stored record so that the save changes IsDeleted and
                // leaves the other listed values as they were.
                var InventorySimCard = new InventorySimCard
                {
                    Id = res.InventSimCard.Id,
                    DeployDate = res.InventSimCard.DeployDate,
                    Operator = res.InventSimCard.Operator,
                    PurchasedDate = res.InventSimCard.PurchasedDate,
                    SerialNumber = res.InventSimCard.SerialNumber,
                    StatusId = res.InventSimCard.StatusId,
                    IsDeleted = true,
                    TerminalNodeId = res.InventSimCard.TerminalNodeId
                };
                // Helpdesk users write their own profile bank; everyone else keeps the card's
                // stored bank.
                if (CurrentUser.UserType == SystemUserType.HelpdeskUser || CurrentUser.UserType == SystemUserType.HelpdeskAdmin)
                {
                    InventorySimCard.BankId = CurrentUser.Profile.BankId;
                }
                else
                {
                    InventorySimCard.BankId = res.InventSimCard.BankId;
                }

                var req2 = new SaveInventorySimCardReq();
                req2.InventSimCard = InventorySimCard;
                var res2 = SecureExecute(TerminalManagementHelper.Instance.SaveInventorySimCard, req2);
            }
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Creates a card when Id is 0 or below and updates it otherwise. Up to three banks go
        /// through CheckDataAuth: the chosen terminal's, the stored card's and the posted one.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UpdateSIMCard(InventorySimCardViewModel model, string searchValues)
        {
            var req = new SaveInventorySimCardReq();
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            InventorySimCardListViewModel searchModel = jsonSerializer.Deserialize<InventorySimCardListViewModel>(searchValues);

            SaveInventorySimCardRes res;
            // A selected terminal is fetched to learn its bank, because the form carries only the
            // node id.
            if (model.InventorySim.TerminalNodeId != null)
            {
                var terreq = new FetchTerminalReq { NodeId = model.InventorySim.TerminalNodeId.Value, IncludeAllowedMerchants = true };
                var terres = SecureExecute(TerminalManagementHelper.Instance.FetchTerminal, terreq);
                CheckDataAuth(terres.BankId);
            }

            if (model.InventorySim != null)
            {
                // For an existing card the stored record's bank is checked as well, since the
                // posted bank may differ from it.
                if (model.InventorySim.Id > 0)
                {
                    var inventreq = new FetchInventorySimCardReq();
                    inventreq.InventoryId = model.InventorySim.Id;
                    FetchInventorySimCardRes inventres = null;
                    inventres = SecureExecute(TerminalManagementHelper.Instance.FetchInventorySimCard, inventreq);
                    if (inventres.InventSimCard != null)
                    {
                        CheckDataAuth(inventres.InventSimCard.BankId);
                    }
                }
            }


            // The entity is built from the posted fields alone, and BankId is set below according
            // to the user type.
            req.InventSimCard = new InventorySimCard
            {
                Id = model.InventorySim.Id,
                DeployDate = model.InventorySim.DeployDate,
                Operator = model.InventorySim.Operator,
                PurchasedDate = model.InventorySim.PurchasedDate,
                SerialNumber = model.InventorySim.SerialNumber,
                StatusId = model.InventorySim.StatusId,
                IsDeleted = model.InventorySim.IsDeleted,
                TerminalNodeId = model.InventorySim.TerminalNodeId
            };
            // Helpdesk users always save under their profile bank; other users must pass
            // CheckDataAuth for the posted bank.
            if (CurrentUser.UserType == SystemUserType.HelpdeskUser || CurrentUser.UserType == SystemUserType.HelpdeskAdmin)
            {
                req.InventSimCard.BankId = CurrentUser.Profile.BankId;
            }
            else
            {
                CheckDataAuth(model.InventorySim.BankId);
                req.InventSimCard.BankId = model.InventorySim.BankId;
            }
            res = SecureExecute(TerminalManagementHelper.Instance.SaveInventorySimCard, req);
            ModelState.Clear();
            // The filters are stored after the save, so that Index shows the same search after the
            // redirect.
            TempData["SearchValues"] = searchModel;

            return RedirectToAction("Index");
        }

        /// <summary>
        /// Returns a bank's terminals as JSON dropdown options, with a "Select..." entry first.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankTerminals(long bankId)
        {
            // Bank users are held to their own bank, whatever bankId is posted.
            if (CurrentUser.Profile.BankId.HasValue)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }
            List<SelectListItem> terminalsList = new List<SelectListItem>();
            bool IsSuccess = false;

            // With a bankId of 0 or below, or no lookup result, the reply has IsSuccess false and
            // an empty list.
            if (bankId > 0)
            {
                FetchLookupReq TerminalLookupReq = new FetchLookupReq { Entity = LookupEntities.LookupTerminalsForBank, BankId = bankId };
                FetchLookupRes terminalsRes = LookupManagementHelper.Instance.GetLookup(TerminalLookupReq);
                if (terminalsRes != null && terminalsRes.Lookup != null)
                {
                    terminalsList = terminalsRes.Lookup.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() });
                    terminalsList.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
                    IsSuccess = true;
                }
            }
            var responseData = new { IsSuccess = IsSuccess, terminalsList = terminalsList };

            // Data is already a JSON string, so JsonResult encodes it again as a JSON string
            // literal and the client must parse the text a second time. MaxJsonLength is raised to
            // int.MaxValue so that a long terminal list is not rejected.
            return new JsonResult { Data = JsonConvert.SerializeObject(responseData), MaxJsonLength = int.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }
    }
}
