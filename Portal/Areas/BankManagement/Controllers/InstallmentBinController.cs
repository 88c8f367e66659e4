/*
 * Serves the admin screens for installment BIN records: a paged, sortable and exportable search
 * grid, plus create, edit, detail and delete actions. Backend calls go through SecureExecute on
 * BankManagementHelper or LookupManagementHelper, and FillLookUps fills the bank dropdowns on both
 * the search model and the edit model. A save or delete stores the posted search filters in
 * TempData["SearchValues"], and the next Index request reads them back so the grid reopens with
 * the same filters and page. A save replies with a script that reloads the browser page, while a
 * delete redirects to Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CommunicationHelper;
using Portal.Areas.BankManagement.ViewModels;
using Common.Message.InstallmentBinMessages;
using CTMS.Constants;
using Framework.Definitions;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using Common.Message.LookupMessages;
using Portal.Base;
using AdvancedAuditing.Models;

namespace Portal.Areas.BankManagement.Controllers
{
    [Authorize(Roles = "Admin")]
    public class InstallmentBinController : BaseController
    {
        #region BANK INSTALLMENT BINS 
        /// <summary>
        /// Model For Fetching installment Bins
        /// remain in the same page if some parameters are set in the model otherwise redirect to all Bins list.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Audit(AuditingLevel = 2, OperationType = -1)]
        public ActionResult Index(SearchInstallmentBinViewModel model)
        {
            // TempData set by Create or DeleteRecord replaces the bound model, which restores the
            // user's earlier search after the reload or redirect. Reading the entry marks it for
            // removal, so it applies to one request only.
            if (TempData["SearchValues"] != null)
                model = (SearchInstallmentBinViewModel)TempData["SearchValues"];

            if (model != null)
            {
                // A bank id of 0 (the "Select..." entry) becomes null, so the search is not
                // filtered by bank.
                SearchInstallmentBinReq req = new SearchInstallmentBinReq
                {
                    BankId = model.BankId > 0 ? model.BankId : null,
                    Bin = model.Bin,
                };

                req.DisplayLength = PortalConstants.GridDisplayLength;
                // grid_page is 1-based. With a display length of 10, page 3 gives DisplayStart =
                // 30 - 10 = 20, which skips the first two pages.
                req.DisplayStart = ((req.DisplayLength * model.grid_page) - req.DisplayLength);
                req.SortCol = model.grid_column;
                req.SortDir = model.grid_dir.ToString();


                // An export asks for every matching row from the first one and ignores paging.
                if (model.IsForExport)
                {
                    req.DisplayLength = Int32.MaxValue;
                    req.DisplayStart = 0;
                }

                req.IsForExport = model.IsForExport;

                var result = SecureExecute(BankManagementHelper.Instance.DoInstallmentBinSearch, req);

                // On a null result the model keeps the list and counts it was bound with, and the
                // view still renders.
                if (result != null)
                {
                    model.InstallmentBin = result.InstallmentBin;
                    model.ItemsCount = result.TotalCount;
                    model.CurrentPage = model.grid_page;
                }

                // Runs after the search, so whichever view renders below gets the bank list.
                FillLookUps(model);

                // An export answers with JSON. AJAX paging and sorting get only the grid partial,
                // and a plain request gets the full page.
                if (model.IsForExport)
                {
                    // Success needs a non-null result, a Success status and a non-blank file path.
                    // If any of these is missing, the client gets success = false with no path.
                    if (result != null && result.Success == SuccessEnum.Success && !String.IsNullOrWhiteSpace(result.ExportFileUrl))
                    {
                        return Json(new
                        {
                            filePath = GetExportFileUrl(result.ExportFileUrl),
                            success = true
                        }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new
                        {
                            success = false
                        }, JsonRequestBehavior.AllowGet);
                    }
                }
                else if (Request.IsAjaxRequest())
                    return PartialView("_ViewAllRecords", model);
                else
                    return View(model);
            }

            // Reached only when the bound model is null and TempData held nothing.
            return View(model);
        }

        /// <summary>
        /// Fill the DropDownLists contained in the Model, It accepts empty models as parameters to perform empty model lookups filling
        /// </summary>
        /// <param name="model"></param>
        private void FillLookUps(SearchInstallmentBinViewModel InstallmentBinModel = null, InstallmentBinViewModel InstallmentBinViewModel = null)
        {
            // Starts empty, so a failed bank lookup still gives dropdowns that hold only the
            // placeholder.
            List<Common.DbPropertyLayer.Lookup> lookupList = new List<Common.DbPropertyLayer.Lookup>();
            var lookupReq = new FetchLookupReq { Entity = Framework.Definitions.LookupEntities.Banks };
            var lookupRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, lookupReq);

            if (lookupRes != null)
            {
                lookupList = lookupRes.Lookup;
            }

            if (InstallmentBinModel != null)
            {
                InstallmentBinModel.BankList = new SelectList(lookupList, "Value", "DisplayName").ToList();
                // The search placeholder has the value "0", which Index turns into no bank filter.
                InstallmentBinModel.BankList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            }

            if (InstallmentBinViewModel != null)
            {
                InstallmentBinViewModel.BankList = new SelectList(lookupList, "Value", "DisplayName").ToList();
                // The edit placeholder has an empty value, so choosing it posts no bank id rather
                // than 0.
                InstallmentBinViewModel.BankList.Insert(0, new SelectListItem() { Text = "Select...", Value = "" });
            }


        }

        /// <summary>
        /// Render Datails partial view including I/F for Bank installment Bin Data
        /// </summary>
        /// <param name="editId"></param>
        /// <returns></returns>
        public ActionResult Details(int editId)
        {
            var req = new FetchInstallmentBinReq() { Id = editId };
            var result = SecureExecute(BankManagementHelper.Instance.GetInstallmentBin, req);

            InstallmentBinViewModel model = new InstallmentBinViewModel();
            // An editId of -1 or below leaves InstallmentBin unset, so the partial renders without
            // record data.
            if (editId > -1) model.InstallmentBin = result.InstallmentBin;

            return PartialView("_Details", model);
        }

        /// <summary>
        /// Render Create/Update partial view passing the id to be updated. If there's no id to be passed a Clean Create View Page is rendered
        /// </summary>
        /// <returns></returns>
        public ActionResult Create(int editId)
        {
            var model = new InstallmentBinViewModel();
            // An editId of -1 marks a new record. It skips the fetch and starts from an empty
            // InstallmentBin.
            if (editId > -1)
            {
                var req = new FetchInstallmentBinReq() { Id = Convert.ToInt32(editId) };
                var result = SecureExecute(BankManagementHelper.Instance.GetInstallmentBin, req);

                model.InstallmentBin = result.InstallmentBin;
            }
            else
            {
                model.InstallmentBin = new Common.DbPropertyLayer.InstallmentBin();
            }

            FillLookUps(null, model);

            return PartialView("_Update", model);
        }


        /// <summary>
        /// Send the posted model to the boundary since we assume all checking will be performed in handler classes or managers.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(InstallmentBinViewModel model, string searchValues)
        {
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            // searchValues carries the grid's current filters as JSON, kept so the reloaded grid
            // can restore them.
            SearchInstallmentBinViewModel deSearializedObj = jSearializer.Deserialize<SearchInstallmentBinViewModel>(searchValues);

            if (model != null)
            {
                var req = new SaveInstallmentBinReq { InstallmentBin = model.InstallmentBin };
                int binIntCheck = 0;
                // Bin is stored as text but must parse as an Int32. "454545" passes, while
                // letters, blank input or a value past 2147483647 send the edit form back with an
                // error. The check is skipped when InstallmentBin itself is null.
                if (model.InstallmentBin != null && !Int32.TryParse(model.InstallmentBin.Bin, out binIntCheck))
                {
                    ModelState.AddModelError("", "Bin should be numbers");
                    FillLookUps(null, model);
                    return PartialView("_Update", model);
                }
                var res = SecureExecute(BankManagementHelper.Instance.DoSaveInstallmentBin, req);

                // Only the first backend error is shown. The form comes back with its dropdowns
                // refilled so the user can correct it and submit again.
                if (res.Errors != null && res.Errors.Count > 0)
                {
                    ModelState.AddModelError("", res.Errors[0]);
                    FillLookUps(null, model);
                    return PartialView("_Update", model);
                }
            }
            // Set only when nothing failed above, just before the script reply. The browser reload
            // then calls Index, which picks these filters up.
            TempData["SearchValues"] = deSearializedObj;
            return JavaScript("window.location.reload();");
        }
        #endregion

        #region Delete Installment Bin Record Function

        /// <summary>
        /// Function to delete a specific bind record
        /// </summary>
        /// <param name="deleteId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int deleteId, string searchValues)
        {
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            SearchInstallmentBinViewModel deSearializedObj = jSearializer.Deserialize<SearchInstallmentBinViewModel>(searchValues);

            // The filters are stored before deleting, so Index restores the grid whether or not
            // the delete runs.
            TempData["SearchValues"] = deSearializedObj;
            // Ids of 0 or below skip the backend call but still redirect. The delete result is not
            // checked.
            if (deleteId > 0)
            {
                var req = new DeleteInstallmentBinReq()
                {
                    Id = deleteId
                };

                var result = SecureExecute(BankManagementHelper.Instance.DoDeleteInstallmentBin, req);
            }

            return RedirectToAction("Index");
        }

        #endregion
    }
}
