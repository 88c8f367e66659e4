/*
 * Serves the admin exchange-rate screens. Index searches a paged, sortable grid or exports every
 * matching row. DetailsRecord and EditRecord load one rate into partial views, and the two POST
 * actions save or delete a rate and then redirect back to Index. Grid state comes from the
 * grid-page, grid-column and grid-dir query values, which replace the defaults when present. Every
 * data call goes through ExchangeRateManagementHelper.Instance, most of them wrapped in
 * SecureExecute.
 */
using Common.Message;
using Common.DbPropertyLayer;
using Common.Message.ExchangeRatesMessages;
using Framework.Definitions;
using Common.Exceptions;
using Portal.Base;
using Portal.Areas.ExhchangeRateManagement.ViewModels;
using Common.Constants;
using System;
using System.Web.Mvc;
using AdvancedAuditing.Models;
using CommunicationHelper;
using System.Web;

namespace Portal.Areas.ExhchangeRateManagement.Controllers
{
    /// <summary>
    /// Every action here requires the Admin role.
    /// </summary>
    [Authorize(Roles = "Admin")]
    public class ExchangeRatesController : BaseController
    {
        #region Get Methods
        [Audit(AuditingLevel = 2, OperationType = -1)]
        public ActionResult Index(ExchangeRateListViewModel model, int pageNumber = 1)
        {
            // The defaults are the pageNumber argument and an ascending sort by Id. Each is
            // replaced below when the query string carries its grid value, so grid-page takes
            // precedence over pageNumber.
            int CurrentPageNumber = pageNumber;
            string SortCol = "Id";
            int SortDir = 0;


            if (Request.QueryString["grid-page"] != null)
            {
                CurrentPageNumber = Convert.ToInt32(Request.QueryString["grid-page"]);
            }
            if (Request.QueryString["grid-column"] != null)
            {
                SortCol = Request.QueryString["grid-column"];
            }
            if (Request.QueryString["grid-dir"] != null)
            {
                SortDir = Convert.ToInt32(Request.QueryString["grid-dir"]);
            }

            if (model != null)
            {
                SearchExchangeRateRes Response;
                // DisplayStart is the zero-based offset of the page, length × page − length. For
                // example, a length of 10 on page 3 starts at 20.
                SearchExchangeRateReq req = new SearchExchangeRateReq
                {
                    CurrencyCode = model.CurrencyCode,
                    CurrencyName = model.CurrencyName,

                    DisplayLength = CTMS.Constants.PortalConstants.GridDisplayLength,
                    DisplayStart = (CTMS.Constants.PortalConstants.GridDisplayLength * CurrentPageNumber) - CTMS.Constants.PortalConstants.GridDisplayLength,
                    SortCol = SortCol
                };

                // A grid-dir of 0 sorts ascending; any other number sorts descending.
                if (SortDir == 0)
                {
                    req.SortDir = "asc";
                }
                else
                {
                    req.SortDir = "desc";
                }

                // An export ignores paging and asks for every row from offset 0, and IsForExport
                // is passed on to the search.
                if (model.IsForExport)
                {
                    req.DisplayLength = int.MaxValue; // get all records
                    req.DisplayStart = 0;
                }
                req.IsForExport = model.IsForExport;
                Response = SecureExecute(ExchangeRateManagementHelper.Instance.DoExchangeRateSearch, req);

                // With a null response, the model's result fields stay as they were bound, and the
                // model is still rendered or exported below.
                if (Response != null)
                {
                    model.ExchangeRates = Response.ExchangeRates;
                    model.ItemsCount = Response.TotalCount;
                    model.CurrentPage = CurrentPageNumber;
                }

                // Exports answer with JSON instead of a view. On success the JSON holds the link
                // built by GetExportFileUrl; otherwise it holds success false, which covers a
                // failed call or a missing file URL.
                if (model.IsForExport)
                {
                    if (Response != null && Response.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(Response.ExportFileUrl))
                    {
                        // return file url
                        return Json(new
                        {
                            data = GetExportFileUrl(Response.ExportFileUrl),
                            success = true,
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
                else
                {
                    // Ajax requests get only the _ViewAllRecords partial; other requests get the
                    // full page.
                    if (Request.IsAjaxRequest())
                    {
                        return PartialView("_ViewAllRecords", model);
                    }

                    return View(model);
                }

            }
            else
            {
                return View(model);
            }
        }

        #region Details

        /// <summary>
        /// Details and edit both load the rate through GetExchangeRateViewModel and differ only in
        /// the partial they render.
        /// </summary>
        public ActionResult DetailsRecord(int editId)
        {
            ExchangeRateViewModel erListObject = GetExchangeRateViewModel(editId);

            return PartialView("_Details", erListObject);
        }

        public ActionResult EditRecord(int editId)
        {
            ExchangeRateViewModel erListObject = GetExchangeRateViewModel(editId);

            return PartialView("_Update", erListObject);
        }

        #endregion

        #endregion

        #region Post Methods
        /// <summary>
        /// The rate is first looked up by Id, but both branches send the same SaveExchangeRateReq,
        /// so the choice between insert and update rests with DoSaveExchangeRate.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveExchangeRate(ExchangeRateViewModel exchangeRateViewModel, int pageNumber = 1)
        {

            //check if exists
            FetchExchangeRateReq Req = new FetchExchangeRateReq()
            {
                Id = exchangeRateViewModel.ExRate.Id
            };
            FetchExchangeRateRes Response = ExchangeRateManagementHelper.Instance.GetExchangeRate(Req);
            if (Response.ExRate != null)
            {
                //update
                ExchangeRate er = Response.ExRate;

                SaveExchangeRateReq updateReq = new SaveExchangeRateReq()
                {
                    ExRate = exchangeRateViewModel.ExRate
                };
                ExchangeRateManagementHelper.Instance.DoSaveExchangeRate(updateReq);
            }
            else
            {
                //add
                SaveExchangeRateReq saveReq = new SaveExchangeRateReq()
                {
                    ExRate = exchangeRateViewModel.ExRate
                };
                ExchangeRateManagementHelper.Instance.DoSaveExchangeRate(saveReq);
            }
            ModelState.Clear();

            // Only pageNumber is passed back to Index, so the grid reopens on the same page
            // without the currency filters.
            return RedirectToAction("Index", "ExchangeRates", new { pageNumber = pageNumber });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRecord(int deleteId)
        {
            // Only the Id is set on the rate; that is all the delete request carries.
            ExchangeRate Er = new ExchangeRate();
            Er.Id = deleteId;
            var req = new DeleteExchangeRateReq
            {
                ExRate = Er
            };

            DeleteExchangeRateRes Response = SecureExecute(ExchangeRateManagementHelper.Instance.DoDeleteExchangeRate, req);
            // No page number is passed, so the grid reopens on page 1.
            return RedirectToAction("Index", "ExchangeRates");
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The rate is fetched by id, but it is copied into the view model only for ids of 0 and
        /// above. A negative id yields a view model whose ExRate is null.
        /// </summary>
        private ExchangeRateViewModel GetExchangeRateViewModel(int editId)
        {
            var Req = new FetchExchangeRateReq { Id = editId };
            var Response = SecureExecute(ExchangeRateManagementHelper.Instance.GetExchangeRate, Req);

            ExchangeRateViewModel erListObject = new ExchangeRateViewModel();

            if (editId > -1)
            {
                erListObject.ExRate = Response.ExRate;
            }
            return erListObject;
        }

        #endregion
    }
}
