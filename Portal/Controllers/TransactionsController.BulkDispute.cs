/*
 * Serves the bulk dispute screens for bank financial users: a paged search of uploaded bulk
 * dispute batches, a paged search of the rows inside one batch, an action that asks the backend to
 * save a batch, and a CSV report of a batch's rows. Each action builds a request object, runs it
 * through SecureExecute against TransactionManagementHelper.Instance, and copies the response onto
 * the view model. Both searches first replace the bound model with one kept in TempData under
 * PortalConstants.SearchValues, if present, and share the same paging arithmetic. Export requests
 * widen the page to every row. Ajax requests get a partial view or JSON, and other requests get
 * the full view.
 */
namespace Portal.Controllers
{
    using CommunicationHelper;
    using Common.Constants;
    using Common.DbPropertyLayer;
    using Common.Exceptions;
    using Common.Message;
    using CTMS.Constants;
    using Framework.Definitions;
    using Portal.Base;
    using Portal.Models;
    using Portal.Models.TransactionModel;
    using SOLRANEX.Utilities;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.UI;
    using Language = SOLRANEX.Utilities.GlobalEnum.Language;
    using Common.Message.TransactionMessages;

    public partial class TransactionsController : BaseController
    {
        #region --- Bulk Dispute ---

        /// <summary>
        /// Lists upload batches for the current user's bank. It returns JSON rows when exporting
        /// over Ajax, the grid partial for other Ajax calls, and the full page otherwise.
        /// </summary>
        [AuthorizeRolesAttribute(UserRole.BankFinancial)]
        public ActionResult BulkDisputeMasterSearch(BulkDisputeMasterSearchModel model)
        {
            // A stored search replaces the whole bound model, so any filters or page sent with
            // this request are dropped in its favour.
            if (TempData[PortalConstants.SearchValues] != null)
                model = (BulkDisputeMasterSearchModel)TempData[PortalConstants.SearchValues];

            // The dropdown is rebuilt on every request because neither the bound model nor the
            // TempData model is relied on to carry it. Each Value is the integer code of a Status
            // member, and the placeholder's Value is empty.
            model.StatusList = new List<SelectListItem>
            {
                new SelectListItem {Text = "Select...", Value = ""},
                new SelectListItem {Text = "Valid", Value = ((int)Status.Validated).ToString()},
                new SelectListItem {Text = "Sent to approval", Value = ((int)Status.SentToApproval).ToString()},
                new SelectListItem {Text = "Sent to approval with Error", Value = ((int)Status.SentToApprovalwithError).ToString()},
                new SelectListItem {Text = "Invalid", Value = ((int)Status.Invalid).ToString()},
                new SelectListItem {Text = "Processing", Value = ((int)Status.Processing).ToString()},
                new SelectListItem {Text = "Uploading", Value = ((int)Status.Uploading).ToString()},
                new SelectListItem {Text = "Error", Value = ((int)Status.Error).ToString()},
                new SelectListItem {Text = "Partial Valid", Value = ((int)Status.PartialValidation).ToString()}
            };

            SearchBulkDisputeMasterRes result = null;
            if (model != null)
            {
                // A missing Id or a user profile without a bank both become 0 in the request.
                var input = new SearchBulkDisputeMasterReq
                {
                    Id = model.Id ?? 0,
                    BankId = CurrentUser.Profile.BankId ?? 0,
                    Status = model.Status

                };
                input.DisplayLength = PortalConstants.GridDisplayLength;
                // Pages are 1-based: with a display length of 10 and grid_page 3, DisplayStart is
                // 30 - 10 = 20, so rows 21 to 30 are asked for.
                input.DisplayStart = (input.DisplayLength * (int)model.grid_page) - input.DisplayLength;
                input.SortCol = model.grid_column;
                input.SortDir = model.grid_dir.ToString();
                // Export asks for one page starting at row 0 with no practical size limit, so
                // every matching batch comes back.
                if (model.IsForExport)
                {
                    input.DisplayLength = int.MaxValue;
                    input.DisplayStart = 0;
                }
                int pageIndex = 0;
                // An explicit CurrentPageIndex overrides the grid's page outside export. It is
                // written back to grid_page so that CurrentPage below, which reads grid_page,
                // shows the same page.
                if (model.CurrentPageIndex.HasValue && !model.IsForExport)
                {
                    input.DisplayStart = (PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault()) - PortalConstants.GridDisplayLength;
                    pageIndex = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = pageIndex;
                }
                else
                {
                    pageIndex = (int)model.grid_page;
                }
                // If SecureExecute returns null, the model keeps no result list and no count.
                result = SecureExecute(TransactionManagementHelper.Instance.SearchBulkDisputeMaster, input);
                if (result != null)
                {
                    model.BulkDisputeMasters = result.BulkDisputeMasters;
                    // Assigining total count to pager properties
                    model.ItemsCount = result.TotalCount;
                    model.CurrentPage = model.grid_page;
                }
            }
            if (Request.IsAjaxRequest())
            {
                // Export reads BulkDisputeMasters filled above and sends back only file name,
                // create date and status for each batch.
                if (model.IsForExport)
                {
                    var list = model.BulkDisputeMasters.Select(b => new
                    {
                        FileName = b.FileName,
                        CreateDate = b.CreateDate,
                        Status = b.Status,
                    });
                    return Json(list, JsonRequestBehavior.AllowGet);
                }
                return PartialView("_ViewAllRecordsBulkDispute", model);
            }
            return View(model);
        }

        /// <summary>
        /// Lists the rows of one batch with status and approval filters. Export here returns a
        /// backend-produced file URL as JSON instead of rows.
        /// </summary>
        [AuthorizeRolesAttribute(UserRole.BankFinancial)]
        public ActionResult BulkDisputeDetailsSearch(BulkDisputeDetailsSearchModel model)
        {
            if (TempData[PortalConstants.SearchValues] != null)
                model = (BulkDisputeDetailsSearchModel)TempData[PortalConstants.SearchValues];


            // The Values are BulkDisputeStatus codes. Some labels come from nameof, so renaming
            // those enum members changes the text shown.
            model.StatusList = new List<SelectListItem>
            {
                new SelectListItem { Text = "Select...", Value = "" },
                new SelectListItem {Text = "Saving", Value = ((int)BulkDisputeStatus.Saving).ToString()},
                new SelectListItem {Text = "Saved", Value = ((int)BulkDisputeStatus.Save).ToString()},
                new SelectListItem {Text = "Not Saved", Value = ((int)BulkDisputeStatus.NotSave).ToString()},
                new SelectListItem {Text = nameof(BulkDisputeStatus.Error), Value = ((int)BulkDisputeStatus.Error).ToString()},
                new SelectListItem {Text = "Not Valid", Value = ((int)BulkDisputeStatus.NotValid).ToString()}
            };
            // The approval filter uses BulkDisputeApprovedStatus codes, with every label taken
            // from the member name.
            model.ApprovalStatusList = new List<SelectListItem>
            {
                new SelectListItem { Text = "Select...", Value = "" },
                new SelectListItem {Text = nameof(BulkDisputeApprovedStatus.Waiting), Value = ((int)BulkDisputeApprovedStatus.Waiting).ToString()},
                new SelectListItem { Text =  nameof(BulkDisputeApprovedStatus.Approved), Value = ((int)BulkDisputeApprovedStatus.Approved).ToString()},
                new SelectListItem { Text =  nameof(BulkDisputeApprovedStatus.Rejected), Value = ((int)BulkDisputeApprovedStatus.Rejected).ToString()},
                new SelectListItem {Text =  nameof(BulkDisputeApprovedStatus.Queued), Value = ((int)BulkDisputeApprovedStatus.Queued).ToString()}
            };
            if (model != null)
            {
                // No SortCol is set on this request, unlike the batch search; only the sort
                // direction is passed.
                var input = new SearchBulkDisputeDetailsReq
                {
                    BulkDisputeMasterId = model.BulkDisputeMasterId ?? 0,
                }; 
                input.DisplayLength = PortalConstants.GridDisplayLength;
                input.DisplayStart = (PortalConstants.GridDisplayLength * (int)model.grid_page) - PortalConstants.GridDisplayLength;
                input.SortDir = model.grid_dir.ToString();

                input.Status = model.Status;
                input.ApprovedStatus = model.ApprovedStatus;

                // A null or non-positive MerchantRefId leaves the merchant filter unset.
                if (model.MerchantRefId > 0 && model.MerchantRefId != null)
                {
                    input.MerchantRefId = (int)model.MerchantRefId;
                }
                if (model.IsForExport)
                {
                    input.DisplayLength = int.MaxValue;
                    input.DisplayStart = 0;
                }

                int pageIndex = 0;
                if (model.CurrentPageIndex.HasValue && !model.IsForExport)
                {
                    input.DisplayStart = (PortalConstants.GridDisplayLength * model.CurrentPageIndex.GetValueOrDefault()) - PortalConstants.GridDisplayLength;
                    pageIndex = model.CurrentPageIndex.GetValueOrDefault();
                    model.grid_page = pageIndex;
                }
                else
                {
                    pageIndex = (int)model.grid_page;
                }
                // The backend is told about export so it can produce a file and return
                // ExportFileUrl rather than a page of rows.
                input.IsForExport = model.IsForExport;
                var result = SecureExecute(TransactionManagementHelper.Instance.SearchBulkDisputeDetails, input);
                // The export branch returns before any model mapping. Success is true only when
                // the call succeeded and gave a non-blank URL, which GetExportFileUrl turns into
                // the link returned. Any other outcome returns Success false.
                if (model.IsForExport)
                {
                    if (result != null && result.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(result.ExportFileUrl))
                    {
                        return Json(new
                        {
                            FileUrl = GetExportFileUrl(result.ExportFileUrl),
                            Success = true,
                        }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new
                        {
                            Success = false
                        }, JsonRequestBehavior.AllowGet);
                    }
                }

                if (result != null)
                {
                    model.BulkDisputeDetailsList = result.BulkDisputeDetails;
                    model.BulkDisputeMaster = result.BulkDisputeMaster;
                    // Assigining total count to pager properties
                    model.ItemsCount = result.TotalCount;
                    // Unlike the batch search, CurrentPage comes from the local pageIndex, which
                    // already reflects any CurrentPageIndex override.
                    model.CurrentPage = pageIndex;
                }
                // The Ajax partial is only reachable inside the model != null branch; otherwise
                // the full view is returned.
                if (Request.IsAjaxRequest())
                {
                    return PartialView("_ViewAllRecordsBulkDisputeDetails", model);
                }
            }

            return View(model);
        }

        /// <summary>
        /// Posts a save request for one batch and reports the outcome as JSON. Success is true only
        /// when a response arrives with SuccessEnum.Success, and a null response or any other
        /// status gives false.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRolesAttribute(UserRole.BankFinancial)]
        public ActionResult BulkDisputeSave(long bulkDisputeMasterId)
        {
            var input = new SaveBulkDisputeReq
            {
                BulkDisputeMasterId = bulkDisputeMasterId
            };
            var result = SecureExecute(TransactionManagementHelper.Instance.SaveBulkDispute, input);

            if (result != null && result.Success == SuccessEnum.Success)
            {
                return Json(new
                {
                    Success = true
                }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new
                {
                    Success = false
                }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Builds a CSV download for one batch. It fetches every row with no status or approval
        /// filter and no export flag, then picks rows by status: NotValid rows for the validation
        /// report, all other rows for the execution report.
        /// </summary>
        [AuthorizeRolesAttribute(UserRole.BankFinancial)]
        public ActionResult BulkDisputeMasterReport(BulkDisputeDetailsSearchModel model, bool isValidationReport)
        {
            var input = new SearchBulkDisputeDetailsReq
            {
                BulkDisputeMasterId = model.BulkDisputeMasterId ?? 0
            }; 
            // One page starting at row 0 with no practical size limit so the report covers the
            // whole batch.
            input.DisplayLength = int.MaxValue;
            input.DisplayStart = 0;
            input.SortCol = model.grid_column;
            input.SortDir = model.grid_dir.ToString();
          
            var result = SecureExecute(TransactionManagementHelper.Instance.SearchBulkDisputeDetails, input);
            if (result != null)
            {
                model.BulkDisputeDetailsList = result.BulkDisputeDetails;
                model.ItemsCount = result.TotalCount;
            }
            // Rows are ordered by RowNum so the CSV follows the row order reported by the backend.
            // The query is deferred and runs again at each Any, ToList and foreach below.
            var listReport = model.BulkDisputeDetailsList.OrderBy(s => s.RowNum).Select(b => new
            {
                Status = b.Status,
                MerchantId = b.MerchantId,
                ValidationMessage = b.ValidationMessage,
                InsertionMessage = b.InsertionMessage,
                Amount = b.Amount,
                RowNum=b.RowNum
            });
            //Prepare the report
            var csvData = new StringBuilder();
            string reportName = string.Empty;
            // Both reports share the same header, but the fourth column carries ValidationMessage
            // in the validation report and InsertionMessage in the execution report.
            if (isValidationReport)
            {
                // The id is appended straight after the fixed prefix with no separator. For
                // example, batch 42 gives a name ending in "Id42.csv".
                reportName = string.Format("{0}{1}.csv", "Bulk Dispute Upload Report Tikect Id", model.BulkDisputeMasterId);
                //CSV file header
                listReport = listReport.Where(x => x.Status == (int)BulkDisputeStatus.NotValid);
                // The header is written even when no rows match, so an empty report still has its
                // column line.
                csvData.AppendLine("Row_Number,MerchantId,Amount,Message");
                if (listReport.Any())
                {
                    if (listReport.ToList().Count > 0)
                    {
                        foreach (var item in listReport)
                        {
                            csvData.AppendLine($"{item.RowNum},{item.MerchantId},{item.Amount},{item.ValidationMessage}");
                        }
                    }
                }
            }
            else
            {
                reportName = string.Format("{0}{1}.csv", "Bulk Dispute Execution Report Tikect Id", model.BulkDisputeMasterId);
                //CSV file header
                csvData.AppendLine("Row_Number,MerchantId,Amount,Message");

                // Every status other than NotValid goes into the execution report, including
                // saved, not-saved and error rows.
                listReport = listReport.Where(x => x.Status != (int)BulkDisputeStatus.NotValid);

                if (listReport.Any())
                {
                    if (listReport.ToList().Count > 0)
                    {
                        foreach (var item in listReport)
                        {
                            csvData.AppendLine($"{item.RowNum},{item.MerchantId},{item.Amount},{item.InsertionMessage}");
                        }
                    }
                }
            }
            // The encoding is created with a byte order mark and throws on invalid characters.
            // GetString on its preamble gives the single U+FEFF character, which is prepended so
            // that GetBytes writes the UTF-8 BOM at the start of the file. GetBytes does not add
            // the preamble by itself.
            var encode = new UTF8Encoding(true, true);
            var encoded = encode.GetString(encode.GetPreamble());
            // The bytes are sent as text/csv in UTF-8, with reportName as the download file name.
            var actionResult = File(encode.GetBytes(encoded + csvData.AddUnicodeDisclaimer(false)), "text/csv; charset=UTF-8", reportName);
            return actionResult;
        }
        #endregion Bulk Dispute
    }
}
