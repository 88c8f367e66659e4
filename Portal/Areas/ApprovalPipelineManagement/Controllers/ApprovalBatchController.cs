/*
 * Serves the approval batch screens: listing and filtering batches, showing one batch's
 * transactions, showing details for several batches, creating a split batch from chosen
 * transactions, approving or rejecting batches, and a merchant lookup. Each search action copies
 * filters from its view model into a request, adds grid paging and sorting, sends it through
 * SecureExecute to a helper singleton, and copies the response back onto the model. An export flag
 * asks for every row and answers with JSON holding a file link instead of a page. Ajax calls get
 * only the grid partial, while normal requests get the full view. A model stored in TempData under
 * "SearchValues" replaces whatever was bound from the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Common.Constants;
using Common.Message.UserMessages;
using CTMS.Constants;
using Framework.Definitions;
using CTMS.Helper;
using Portal.Areas.ApprovalPipelineManagement.ViewModels;
using CommunicationHelper;
using Portal.Models;
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using static CTMS.Helper.HtmlHelpers.DropDownListHelper;
using Newtonsoft.Json;
using Portal.Base;
using Common.Message.ApprovalPipelineMessages;
using Common.Message;

namespace Portal.Areas.ApprovalPipelineManagement.Controllers
{
    /// <summary>
    /// Represnt approval batch controller 
    /// </summary>
    [AuthorizeRoles(PortalRoles.SuperAdminFinancial, PortalRoles.AggregatorMerchantAdmin)]
    public class ApprovalBatchController : BaseController
    {

        //// GET: ApprovalPipelineManagement/ApprovalBatch
        [OverrideAuthorization] // the checkers HomeController lands here too (Index only)
        [AuthorizeRoles(PortalRoles.SuperAdminFinancial, PortalRoles.AggregatorMerchantAdmin, nameof(SystemUserType.ReconChecker))]
        public ActionResult Index(SearchApprovalBatchViewModel model)
        {
            // TempData entries are read once, so saved search values restore the last filters a
            // single time and then win over anything bound from the query string.
            if (TempData["SearchValues"] != null)
            {
                model = (SearchApprovalBatchViewModel)TempData["SearchValues"];
            }
            if (model != null)
            {

                //if it is maker we have to filter for his own batches 
                if (CurrentUser.UserType == SystemUserType.Maker)
                    model.MakerUserId = CurrentUser.Profile.UserId;

                // CurrentUserId is always sent, whether or not any filter is set.
                SearchApprovalBatchReq payload = new SearchApprovalBatchReq
                {
                    CurrentUserId = CurrentUser.Profile.UserId
                };
                // The below dates condition should be added here. because request should have the default dates as well when it run the first time 
                if (!model.startDate.HasValue)
                {
                    // With no start date, the search begins at midnight today.
                    model.startDate = DateTime.Today;
                }
                if (!model.endDate.HasValue)
                {
                    // Today plus one day minus one second gives 23:59:59 today, so the default
                    // range covers the whole current day.
                    model.endDate = DateTime.Today.AddDays(1).AddSeconds(-1);
                }
                // These HasValue checks always pass at this point, because both dates were given
                // defaults just above.
                if (model.startDate.HasValue)
                    payload.startDate = model.startDate;
                if (model.endDate.HasValue)
                    payload.endDate = model.endDate;
                // A lifted comparison on a null BatchId gives false, so neither a missing id nor
                // zero filters by batch.
                if (model.BatchId > 0)
                    payload.BatchId = model.BatchId.GetValueOrDefault();
                if (!string.IsNullOrEmpty(model.BatchNo))
                {
                    payload.BatchNo = model.BatchNo;
                }
                if (model.TransactionId != null)
                {
                    payload.TransactionId = model.TransactionId;
                }
                if (model.MakerUserId != null)
                {
                    payload.MakerUserId = model.MakerUserId.GetValueOrDefault();
                }
                if (model.approvalUserId != null)
                {
                    // The view model's approvalUserId goes into the request's CheckerUserId field.
                    payload.CheckerUserId = model.approvalUserId.GetValueOrDefault();
                }
                if (model.StatusId != null)
                {
                    payload.StatusId = model.StatusId.GetValueOrDefault();
                }
                payload.DisplayLength = PortalConstants.GridDisplayLength;
                // The grid page is 1-based, so the offset is (page - 1) * length; with a length of
                // 10, page 3 starts at row 20.
                payload.DisplayStart = (payload.DisplayLength * model.grid_page) - payload.DisplayLength;
                payload.SortCol = model.grid_column;
                payload.SortDir = model.grid_dir.ToString();
                if (model.IsForExport)
                {
                    payload.IsForExport = true;
                    // An export asks for every matching row, so paging is reset to start at 0 with
                    // the largest possible length.
                    payload.DisplayLength = int.MaxValue;
                    payload.DisplayStart = 0;
                }
                SearchApprovalBatchRes result = SecureExecute(ApprovalPipelineManagementHelper.Instance.SearchApprovalBatch, payload);
                if (result != null)
                {
                    model.PipelineTasks = result.ApprovalBatch;
                    model.DecimalFraction = result.DecimalFraction;
                    model.ItemsCount = result.TotalCount;
                    model.CurrentPage = model.grid_page;
                    // The waiting batch ids are handed to the view as a JSON array string such as
                    // [4,9], built only from their Id values.
                    if (result.ApprovalBatchWaitingIds != null && result.ApprovalBatchWaitingIds.Any())
                    {
                        // When there are no waiting ids, ApprovalBatchWaitingIds is left unchanged
                        // on the model.
                        model.ApprovalBatchWaitingIds = JsonConvert.SerializeObject(result.ApprovalBatchWaitingIds.Select(s => s.Id).ToList());
                    }
                }
                if (model.IsForExport )
                {
                    // An export counts as successful only when the call succeeded and produced a
                    // file path; otherwise the client gets success = false and no link.
                    if (result != null && result.Success == SuccessEnum.Success
                                       && !string.IsNullOrWhiteSpace(result.ExportFileUrl))
                    {
                        return Json(new { FileById = GetExportFileUrl(result.ExportFileUrl), success = true }, JsonRequestBehavior.AllowGet);
                    }
                    return Json(new { success = false }, JsonRequestBehavior.AllowGet);
                }
            }
            if (Request.IsAjaxRequest())
            {
                // Ajax paging and sorting get only the grid partial; the dropdown lists are built
                // only for the full page below.
                return PartialView("_ViewAllTransactionSettlementRecords", model);
            }
            else
            {
                model.StatusList = new ComboBoxModel
                {
                    ControlId = "StatusId",
                    Label = "Status",
                    PlaceHolder = "Status",
                    ControlName = "StatusId",
                    IsRequired = false,
                    Items = Enum.GetValues(typeof(ApprovalBatchStatus)).Cast<ApprovalBatchStatus>().Select(v => new SelectListItem
                    {
                        Text = v.ToString(),
                        Value = ((int)v).ToString()
                    }).ToList()
                };

                // User and approver lookups are limited to the current user's bank, or to bank 0
                // when the profile has none.
                List<Lookup> userList = LookupManagementHelper.Instance.GetLookup(LookupEntities.User, bankId: CurrentUser.Profile.BankId.GetValueOrDefault());

                model.UsersList = new ComboBoxModel
                {
                    ControlId = "MakerUserId",
                    Label = "User Maker",
                    PlaceHolder = "User Maker",
                    ControlName = "MakerUserId",
                    IsRequired = false,
                    Items = new SelectList(userList, "Value", "DisplayName", model.MakerUserId).ToList()
                };

                List<SelectListItem> approvalUsers = new List<SelectListItem>();

                var approvalUsersList = LookupManagementHelper.Instance.GetLookup(LookupEntities.ApprovalUser, bankId: CurrentUser.Profile.BankId.GetValueOrDefault());
                // When the lookup returns null, the approver dropdown stays an empty list rather
                // than null.
                if (approvalUsersList != null)
                {
                    approvalUsers = ConvertSelectList(approvalUsersList);
                }

                model.ApprovalUsersList = new ComboBoxModel
                {
                    ControlId = ControlPropertyConstants.ApprovalUserId,
                    Label = ControlPropertyConstants.ApprovalUserName,
                    PlaceHolder = ControlPropertyConstants.ApprovalUserNamePlacehoder,
                    Items = approvalUsers
                };
                return View(model);
            }
        }

        /// <summary>
        /// Bath approval save or update the request and status 
        /// </summary>
        /// <param name="ids">approval batch id</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(PortalRoles.SuperAdminFinancial)]
        public ActionResult BatchApprovalSave(string Ids, int ApprovalStatus, string RejectReason)
        {
            // Ids is passed on unchanged as one string of batch ids; splitting and checking it
            // happens wherever the request ends up.
            ManualSettlementReq request = new ManualSettlementReq
            {
                ApprovalStatus = ApprovalStatus,
                BatchIdsList = Ids,
                RejectReason = RejectReason
            };
            // Any result other than a response marked Success, including a null response, is
            // reported to the client as success = false.
            ManualSettlementRes response = SecureExecute(TransactionManagementHelper.Instance.ManualSettlement, request);
            if (response != null && response.Success == SuccessEnum.Success)
            {
                return Json(new { success = true }, JsonRequestBehavior.AllowGet);
            }
            return Json(new { success = false }, JsonRequestBehavior.AllowGet);
        }

        //batch approval complete with all split records all batches details 
        [AuthorizeRoles(PortalRoles.SuperAdminFinancial)]
        public ActionResult ApproveRejectListOfBatch(BulkBatchDetailsSearchModel model)
        {
            // A model stored in TempData replaces the bound one, as in Index.
            if (TempData["SearchValues"] != null)
            {
                model = (BulkBatchDetailsSearchModel)TempData["SearchValues"];
            }
            if (model != null)
            {
                // Only the Ids are sent: this search applies no paging, sorting or other filters.
                SearchBulkBatchDetailsReq request = new SearchBulkBatchDetailsReq
                {
                    Ids = model.Ids,
                };

                SearchBulkBatchDetailsRes response = SecureExecute(ApprovalPipelineManagementHelper.Instance.SearchBatchDetails, request);

                if (response != null)
                {
                    model.BulkBatchDetailsList = response.BulkApprovalDetails;
                    model.ItemsCount = response.TotalCount;
                    // CurrentPage comes from the model's grid_page even though the request asks
                    // for no particular page.
                    model.CurrentPage = model.grid_page;
                }
            }
            if (Request.IsAjaxRequest())
            {
                // Export here returns the detail rows themselves as JSON, not a file link as the
                // other two searches do.
                if (model.IsForExport)
                {
                    List<BulkBatchDetailsModel> transactionDetails = model.BulkBatchDetailsList;
                    return Json(transactionDetails, JsonRequestBehavior.AllowGet);
                }
                else
                    return PartialView("_ViewAllRecordsBulkBatchDetails", model);
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Represents the approval batch Detail 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        //batch view by individual batch summary properties 
        [AuthorizeRoles(PortalRoles.SuperAdminFinancial, PortalRoles.AggregatorMerchantAdmin)]
        public ActionResult ApproveTransationSettlementDetails(SearchApprovalBatchDetailViewModel model)
        {
            if (TempData["SearchValues"] != null)
            {
                model = (SearchApprovalBatchDetailViewModel)TempData["SearchValues"];
            }
            if (model != null)
            {
                SearchApprovalBatchDetailReq request = new SearchApprovalBatchDetailReq
                {
                    BatchId = model.BatchId,
                };
                // TxnId is applied only when it is positive, while MerchantRefId and
                // TerminalNodeId are applied whenever they have a value, including zero.
                if (model.TxnId != null && model.TxnId > 0)
                {
                    request.TxnId = model.TxnId.GetValueOrDefault();
                }
                if (model.MerchantRefId != null)
                {
                    request.MerchantRefId = model.MerchantRefId.GetValueOrDefault();
                }
                if (model.TerminalNodeId != null)
                {
                    request.TerminalNodeId = model.TerminalNodeId.GetValueOrDefault();
                }
                request.DisplayLength = PortalConstants.GridDisplayLength;
                // Same 1-based offset as in Index: offset = length * page - length.
                request.DisplayStart = (request.DisplayLength * model.grid_page) - request.DisplayLength;
                request.SortCol = model.grid_column;
                request.SortDir = model.grid_dir.ToString();
                if (model.IsForExport)
                {
                    request.IsForExport = true;
                    request.DisplayLength = int.MaxValue;
                    request.DisplayStart = 0;
                }
                SearchApprovalBatchDetailRes response = SecureExecute(ApprovalPipelineManagementHelper.Instance.SearchApprovalBatchDetail, request);

                if (response != null)
                {
                    model.BatchTasks = response.ApprovalBatchDetail;
                    model.ApprovalBatch = response.ApprovalBatch;
                    model.DecimalFraction = response.DecimalFraction;
                    // TxnIdsList from the response goes back onto the model for the view to use.
                    model.TxnIdsList = response.TxnIdsList;
                    model.ItemsCount = response.TotalCount;
                    model.CurrentPage = model.grid_page;
                }
                if (model.IsForExport)
                {
                    // Export success needs both a Success result and a non-blank file path, as in
                    // Index.
                    if (response != null && response.Success == SuccessEnum.Success
                                       && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                    {
                        return Json(new { FileById = GetExportFileUrl(response.ExportFileUrl), success = true }, JsonRequestBehavior.AllowGet);
                    }
                    return Json(new { success = false }, JsonRequestBehavior.AllowGet);
                }
            }
            if (Request.IsAjaxRequest())
            {
                return PartialView("_ViewAllTransactionSettlementDetailsRecords", model);
            }
            else
            {
                return View(model);
            }
        }

        //creation of split batch
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(PortalRoles.AggregatorMerchantAdmin)]
        public ActionResult CreateApprovalBatch(int batchId, bool isSettle, List<string> txnList)
        {
            SaveApprovalBatchReq request = new SaveApprovalBatchReq
            {
                IsSettle = isSettle,
                TxnList = txnList.Aggregate((i, j) => (i + "," + j)),
                ParentId = batchId
            };
            var response = SecureExecute(ApprovalPipelineManagementHelper.Instance.SaveApprovalBatch, request);
            if (response == null || response.Success != SuccessEnum.Success)
            {
                // On failure this shows the text stored in ViewBag.Error if there is one, and a
                // fixed message otherwise.
                return Json((string)ViewBag.Error ?? "The batch was not created.");
            }
            // On success the message shows the new batch's TicketId as its Batch ID, followed by
            // its batch number.
            return Json($"Your request have been submitted for approval, Batch ID {response.TicketId},  Batch # {response.BatchNo}");
        }

        /// <summary>
        /// Represents the Merchant transaction search lookup 
        /// </summary>
        /// <param name="searchTxt"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetMerchants(string searchTxt)
        {
            // searchTxt is not passed to the lookup; the merchant list depends only on the user's
            // bank and merchant reference, with "Select..." as the placeholder entry.
            List<Lookup> searchLookup = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchant,
                CurrentUser.Profile.BankId,
                true,
                false,
                "Select...",
                searchIdValue: CurrentUser.Profile.MerchantRefId);
            var resultItems = searchLookup.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var serializeResult = new
            {
                success = true,
                result = resultItems,
            };
            // Data is already a serialized string, so JsonResult encodes it again and the client
            // receives a JSON string that must be parsed a second time. MaxJsonLength is raised so
            // a large merchant list is not rejected.
            var result = new JsonResult
            {
                Data = JsonConvert.SerializeObject(serializeResult),
                MaxJsonLength = Int32.MaxValue,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
            return result;
        }

    }
}
