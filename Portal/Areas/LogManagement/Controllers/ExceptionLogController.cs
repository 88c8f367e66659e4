/*
 * Shows an admin-only, paged search of exception logs by date range and optional ticket number, or
 * exports all matches. Index defaults the date range, builds a SearchExceptionLogReq from the
 * grid's paging and sort, and calls SearchExceptionLog through SecureExecute. The total row count
 * found on the first page is kept in TempData["TotalCount"] and reused on later pages. It is sent
 * back to the search as TotalCountParam and shown as ItemsCount. Export returns JSON holding a
 * file URL instead of rows.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.CommnuicationLogMessages;
using CommunicationHelper;
using Newtonsoft.Json;
using Portal.Areas.LogManagement.ViewModels;
using Portal.Base;
using Portal.Helpers;
using Portal.Models;

namespace Portal.Areas.LogManagement.Controllers
{
    /// <summary>
    /// Exception Log  Info Controller
    /// </summary>
    [Authorize(Roles = "Admin")]
    public class ExceptionLogController : BaseController
    {
        /// <summary>
        /// Get Exception Log Page
        /// </summary>
        /// <param name="model"> Exception Log View Model </param>
        /// <returns> View Result </returns>
        public ActionResult Index(ExceptionLogViewModel model)
        {
            // Check if dates are not selected yet, set it to default dates (last day)
            if (!model.DateFrom.HasValue)
            {
                model.DateFrom = DateTime.Now.AddDays(-1);
            }
            if (!model.DateTo.HasValue)
                model.DateTo = DateTime.Now;

            // Construct Search request
            SearchExceptionLogReq request = new SearchExceptionLogReq
            {
                DisplayLength = model.DispalyLength,
                DisplayStart = model.DispalyLength * model.grid_page - model.DispalyLength,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),
                DateFrom = model.DateFrom,
                DateTo = model.DateTo.Value.AddMinutes(1).AddSeconds(-1),
            };

            //TicketNo
            if (model.TicketNo > 0)
            {
                // A null TicketNo compares false with 0, so only a positive ticket number filters
                // the search.
                request.TicketNo = model.TicketNo.Value;
            }

            if (model.IsForExport)
            {
                request.DisplayLength = int.MaxValue;
                request.DisplayStart = 0;
            }

            // Set count parameters
            request.TotalCountParam = request.DisplayStart == 0 ? 0 : Convert.ToInt32(TempData["TotalCount"]);

            // TotalCountParam is 0 on the first page and on export, because DisplayStart is 0
            // there. On later pages it carries the count saved by the earlier request.
            request.IsForExport = model.IsForExport;

            // Execute Search
            var response = SecureExecute(LogManagementHelper.Instance.SearchExceptionLog, request);

            if (model.IsForExport)
            {
                // Export gives {url, result = true} only on Success with a non-blank file URL,
                // otherwise {result = false}. It returns before TempData is written.
                if (response != null && response.Success == Framework.Definitions.SuccessEnum.Success &&
                    !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                {
                    return Json(new { url = GetExportFileUrl(response.ExportFileUrl), result = true },
                        JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { result = false },
                        JsonRequestBehavior.AllowGet);
                }

            }
            // Assignements
            if (response != null)
            {
                model.ExceptionLogs = response.Logs;
            }
            else
            {
                model.ExceptionLogs = new List<ExceptionLog>();
            }
            // The first page, or a missing saved count, takes the response's TotalCount (0 if
            // null); later pages reuse TempData. If 250 rows were found on page 1, page 3 still
            // shows 250.
            model.ItemsCount = request.DisplayStart == 0 || TempData["TotalCount"] == null ? (response != null ? response.TotalCount : 0) : Convert.ToInt32(TempData["TotalCount"].ToString());

            model.CurrentPage = model.grid_page;
            model.grid_column = "Id";
            // The count is written back on every request so that it survives into the next page
            // request.
            TempData["TotalCount"] = model.ItemsCount;

            // Response
            if (Request.IsAjaxRequest())
                return PartialView("_ViewAllRecords", model);
            else
                return View(model);
        }
    }
}
