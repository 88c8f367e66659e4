/*
 * Serves the admin screens for bank transaction routes: a paged, sortable and exportable search
 * grid filtered by bank, host and BIN, plus create, edit, detail and delete actions. Host choices
 * depend on the bank, so FetchHostsByBank is used by FillLookUps, by the edit-form setup and by
 * GetBankHosts, which returns a bank's hosts as JSON for the dropdowns. A save or delete stores
 * the posted search filters in TempData["SearchValues"], and the next Index request reads them
 * back. Backend calls go through SecureExecute, except the host lookup, which calls
 * LookupManagementHelper directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CommunicationHelper;
using Portal.Areas.BankManagement.ViewModels;
using Common.Message.TransactionRouteMessages;
using CTMS.Constants;
using Framework.Definitions;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using Common.Message.LookupMessages;
using Portal.Base;
using CTMS.Helper.HtmlHelpers;
using AdvancedAuditing.Models;

namespace Portal.Areas.BankManagement.Controllers
{
    [Authorize(Roles = "Admin")]
    public class RoutesController : BaseController
    {
        #region BANK ROUTES 
        /// <summary>
        /// Model For Fetching RoutesList
        /// remain in the same page if some parameters are set in the model otherwise redirect to all Routes list.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Audit(AuditingLevel = 2, OperationType = -1)]
        public ActionResult Index(SearchRoutesViewModel model)
        {
            // TempData from Create or DeleteRecord replaces the bound model for this one request,
            // which restores the earlier search after a reload or redirect.
            if (TempData["SearchValues"] != null)
                model = (SearchRoutesViewModel)TempData["SearchValues"];

            if (model != null)
            {
                // Bank and host ids of 0 come from the "Select..." entries and become null, so
                // those filters are dropped.
                SearchTransactionRouteReq req = new SearchTransactionRouteReq
                {
                    BankId = model.BankId > 0 ? model.BankId : null,
                    HostId = model.HostRefId > 0 ? model.HostRefId : null,
                    Bin = model.Bin
                };

                req.DisplayLength = PortalConstants.GridDisplayLength;
                // grid_page is 1-based. With a length of 10, page 4 gives DisplayStart = 40 - 10 =
                // 30.
                req.DisplayStart = ((req.DisplayLength * model.grid_page) - req.DisplayLength);
                req.SortCol = model.grid_column;
                req.SortDir = model.grid_dir.ToString();


                // An export fetches all matching rows from the start and ignores paging.
                if (model.IsForExport)
                {
                    req.DisplayLength = Int32.MaxValue;
                    req.DisplayStart = 0;
                }

                req.IsForExport = model.IsForExport;

                var result = SecureExecute(BankManagementHelper.Instance.DoRouteSearch, req);

                // On a null result the model keeps its bound rows and counts, and the view still
                // renders.
                if (result != null)
                {
                    model.Routes = result.Routes;
                    model.ItemsCount = result.TotalCount;
                    model.CurrentPage = model.grid_page;
                }

                FillLookUps(model);

                // An export gets JSON. An AJAX grid request gets the partial, and anything else
                // gets the full page.
                if (model.IsForExport)
                {
                    // The file path is returned only for a non-null, successful result with a
                    // non-blank ExportFileUrl. Otherwise the client gets success = false.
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
        private void FillLookUps(SearchRoutesViewModel routesModel = null, RouteViewModel routeViewModel = null)
        {
            // Starts empty, so a failed bank lookup still leaves a usable dropdown that holds just
            // the placeholder.
            List<Common.DbPropertyLayer.Lookup> lookupList = new List<Common.DbPropertyLayer.Lookup>();
            var lookupReq = new FetchLookupReq { Entity = Framework.Definitions.LookupEntities.Banks };
            var lookupRes = SecureExecute(LookupManagementHelper.Instance.GetLookup, lookupReq);

            if (lookupRes != null)
            {
                lookupList = lookupRes.Lookup;
            }

            if (routesModel != null)
            {
                routesModel.BankList = new SelectList(lookupList, "Value", "DisplayName").ToList();
                // The search placeholders use "0", which Index turns into no filter.
                routesModel.BankList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });

                // The search form's host list is built for bank id 0, not from the selected
                // BankId.
                routesModel.HostList = FetchHostsByBank(0);
                routesModel.HostList.Insert(0, new SelectListItem() { Text = "Select...", Value = "0" });
            }

            if (routeViewModel != null)
            {
                routeViewModel.BankList = new SelectList(lookupList, "Value", "DisplayName").ToList();
                // The edit placeholders use an empty value, so choosing one posts no id rather
                // than 0.
                routeViewModel.BankList.Insert(0, new SelectListItem() { Text = "Select...", Value = "" });

                // Hosts load only for a route that has a bank. A new route, or one re-shown
                // without a bank, gets an empty list that holds just the placeholder.
                if (routeViewModel.Route != null && routeViewModel.Route.BankId > 0)
                {
                    routeViewModel.HostList = FetchHostsByBank(routeViewModel.Route.BankId);
                }
                else
                {
                    routeViewModel.HostList = new List<SelectListItem>();
                }

                // Inserted after either branch, so the edit host list always starts with the
                // empty-valued placeholder.
                routeViewModel.HostList.Insert(0, new SelectListItem() { Text = "Select...", Value = "" });
            }


        }

        /// <summary>
        /// Render Datails partial view including I/F for Bank Route Data
        /// </summary>
        /// <param name="editId"></param>
        /// <returns></returns>
        public ActionResult Details(int editId)
        {
            var req = new FetchTransactionRouteReq() { Id = editId };
            var result = SecureExecute(BankManagementHelper.Instance.GetRoute, req);

            RouteViewModel model = new RouteViewModel();
            // An editId of -1 or below leaves Route unset, so the partial renders without record
            // data.
            if (editId > -1) model.Route = result.Route;

            return PartialView("_Details", model);
        }

        /// <summary>
        /// Render Create/Update partial view passing the id to be updated. If there's no id to be passed a Clean Create View Page is rendered
        /// </summary>
        /// <returns></returns>
        public ActionResult Create(int editId)
        {
            var model = new RouteViewModel();
            // An editId of -1 marks a new route. It skips the fetch and starts from an empty
            // TransactionRoute.
            if (editId > -1)
            {
                var req = new FetchTransactionRouteReq() { Id = Convert.ToInt32(editId) };
                var result = SecureExecute(BankManagementHelper.Instance.GetRoute, req);

                model.Route = result.Route;
                model.HostList = FetchHostsByBank(result.Route.BankId);
            }
            else
            {
                model.Route = new Common.DbPropertyLayer.TransactionRoute();
            }

            // For an existing route with a bank, this rebuilds HostList from Route.BankId and adds
            // the placeholder.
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
        public ActionResult Create(RouteViewModel model, string searchValues)
        {
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            // searchValues carries the grid's filters as JSON, so the grid can be restored after
            // the save.
            SearchRoutesViewModel deSearializedObj = jSearializer.Deserialize<SearchRoutesViewModel>(searchValues);

            if (model != null)
            {
                var req = new SaveTransactionRouteReq { Route = model.Route };
                int binIntCheck = 0;
                // Bin is text but must parse as an Int32. "512345" passes, while letters, blank
                // input or a value past 2147483647 send the form back with an error before any
                // save is tried.
                if (model.Route != null && !Int32.TryParse(model.Route.Bin, out binIntCheck))
                {
                    ModelState.AddModelError("", "Bin should be numbers");
                    FillLookUps(null, model);
                    return PartialView("_Update", model);
                }
                var res = SecureExecute(BankManagementHelper.Instance.DoSaveRoute, req);

                // Only the first backend error is shown, and the form is re-rendered with bank and
                // host lists rebuilt for the posted route.
                if (res.Errors != null && res.Errors.Count > 0)
                {
                    ModelState.AddModelError("", res.Errors[0]);
                    FillLookUps(null, model);
                    return PartialView("_Update", model);
                }
            }
            // Set only when no error returned early. The reload script makes the browser call
            // Index, which restores these filters.
            TempData["SearchValues"] = deSearializedObj;
            return JavaScript("window.location.reload();");
        }
        #endregion

        #region GET BANK HOSTS
        /// <summary>
        /// Function to return the list of hosts of a specific bank to update in the drop down lists in Create/Update View
        /// </summary>
        /// <param name="bankId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankHosts(long bankId = 0)
        {
            // result is true only when the host list is non-null and non-empty, so the client can
            // tell whether the chosen bank has hosts.
            bool success = false;

            List<SelectListItem> hosts = FetchHostsByBank(bankId);
            if (hosts != null && hosts.Any()) success = true;

            return Json(new
            {
                result = success,
                hosts = hosts
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        ///Function to fetch Hosts For a Bank
        /// </summary>
        /// <param name="bankId"></param>
        /// <returns></returns>
        private static List<SelectListItem> FetchHostsByBank(long bankId)
        {
            // Returned as is when the lookup gives null, so callers always receive a list they can
            // insert into.
            List<SelectListItem> hosts = new List<SelectListItem>();
            // Being static, this calls LookupManagementHelper directly rather than through
            // SecureExecute.
            var getBankHosts = LookupManagementHelper.Instance.GetLookup(LookupEntities.Hosts,
                                                                             bankId,
                                                                             isAddSelect: true);
            if (getBankHosts != null)
            {
                hosts = DropDownListHelper.ConvertSelectList(getBankHosts);
            }
            return hosts;
        }
        #endregion

        #region Delete Route Record Function

        /// <summary>
        /// Function to delete a specific route record
        /// </summary>
        /// <param name="deleteId"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int deleteId, string searchValues)
        {
            JavaScriptSerializer jSearializer = new JavaScriptSerializer();
            SearchRoutesViewModel deSearializedObj = jSearializer.Deserialize<SearchRoutesViewModel>(searchValues);

            // The filters are stored before the delete, so Index restores the grid even when no
            // delete happens.
            TempData["SearchValues"] = deSearializedObj;
            // Ids of 0 or below skip the backend call but still redirect. The delete result is not
            // checked.
            if (deleteId > 0)
            {
                var req = new DeleteTransactionRouteReq()
                {
                    Id = deleteId
                };

                var result = SecureExecute(BankManagementHelper.Instance.DoDeleteRoute, req);
            }

            return RedirectToAction("Index");
        }

        #endregion
    }
}
