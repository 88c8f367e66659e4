/*
 * Lists the approval requests of the signed-in user's bank, shows one request with its audited
 * changes, and posts an approve or reject decision for it. Each action builds a Cube request and
 * sends it through SecureExecute, which adds the user's identity and turns failures into model
 * errors. When the response is null, the actions fall back to empty lists, zero counts or false
 * flags. A successful save leaves a confirmation in TempData and redirects to the GET Details,
 * which moves it into ViewBag.Message. A failed save renders Details directly, so the errors reach
 * the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.ApprovalPipelineMessages;
using CommunicationHelper;
using CTMS.Constants;
using Portal.Areas.ApprovalPipelineManagement.ViewModels;
using Portal.Base;
using Portal.Models;

namespace Portal.Areas.ApprovalPipelineManagement.Controllers
{
    /// <summary>
    /// The approval pipeline: the makers' requests of the user's bank waiting for a checker (Cube ApprovalPipeline/Search),
    /// one request's details with the changes it makes (ApprovalPipeline/Fetch), and a checker's approval or rejection
    /// (ApprovalPipeline/Save), whose refusal by the Cube (a maker's own approval) shows as the Cube's message.
    /// The makers land here (HomeController.Index); a maker sees his own requests.
    /// </summary>
    [AuthorizeRoles(nameof(SystemUserType.RALTERIXMaker), nameof(SystemUserType.RALTERIXMaker2), nameof(SystemUserType.Approver),
        nameof(SystemUserType.BankAggregatorApprover))]
    public class ApprovalPipelineController : BaseController
    {
        /// <summary>
        /// True for both maker kinds; Index uses it to replace any maker filter that came from the
        /// form.
        /// </summary>
        private bool IsMaker => CurrentUser.UserType == SystemUserType.RALTERIXMaker || CurrentUser.UserType == SystemUserType.RALTERIXMaker2;

        public ActionResult Index(SearchApprovalPipelineViewModel model)
        {
            // This overwrites rather than defaults, so a maker who posts another user's id still
            // sees only his own requests.
            if (IsMaker)
                model.MakerUserId = CurrentUser.Profile.UserId;
            // BankId is taken from the profile, not from the form, so the search stays inside the
            // user's bank.
            var request = new SearchApprovalPipelineReq
            {
                BankId = CurrentUser.Profile.BankId,
                PipelineId = model.PiplineId,
                MakerUserId = model.MakerUserId,
                StatusId = model.StatusId,
                CreationDateFrom = model.CreationDateFrom,
                CreationDateTo = model.CreationDateTo,
                DisplayLength = PortalConstants.GridDisplayLength
            };
            // grid_page counts from 1: if GridDisplayLength were 10, page 3 gives DisplayStart 20
            // and page 1 gives 0.
            request.DisplayStart = request.DisplayLength * (model.grid_page - 1);
            // SecureExecute returns null when the call throws, which is why the next lines use ?.
            // and ??.
            var response = SecureExecute(ApprovalPipelineManagementHelper.Instance.SearchApprovalPipeline, request);
            model.PipelineTasks = response?.ApprovalPipelines ?? new List<SearchApprovalPipeline>();
            model.ItemsCount = response?.TotalCount ?? 0;
            model.CurrentPage = model.grid_page;
            // The status filter offers every ApprovalPipelineStatus member, with its name as text
            // and its number as value. The member equal to model.StatusId is preselected, so the
            // chosen filter survives the reload.
            model.StatusList = new ComboBoxModel
            {
                ControlId = "StatusId",
                Label = "Status",
                Items = Enum.GetValues(typeof(ApprovalPipelineStatus)).Cast<ApprovalPipelineStatus>()
                    .Select(s => new SelectListItem { Text = s.ToString(), Value = ((int)s).ToString(), Selected = (int)s == model.StatusId }).ToList()
            };
            return View(model);
        }

        /// <summary>
        /// BankId is sent as 0 when the profile has no bank (GetValueOrDefault).
        /// </summary>
        public ActionResult Details(long id)
        {
            var response = SecureExecute(ApprovalPipelineManagementHelper.Instance.FetchApprovalPipeline,
                new FetchApprovalPipelineReq { PipelineId = id, BankId = CurrentUser.Profile.BankId.GetValueOrDefault() });
            // Only two decisions are offered: Approved, labelled "Approve", and Rejected, labelled
            // "Reject". Each posts its numeric value back as status.
            var model = new DetailsViewModel
            {
                Pipeline = response?.Pipeline,
                DataAuditList = response?.DataAuditList ?? new List<DataAudit>(),
                MakerFullName = response?.MakerFullName,
                PipelineChildId = response?.ChildId,
                IsLockForPipelineApproval = response?.IsLockForPipelineApproval ?? false,
                Destination = response?.Destination,
                PipelineStatusList = new[] { PipelineStatus.Approved, PipelineStatus.Rejected }
                    .Select(s => new SelectListItem { Text = s == PipelineStatus.Approved ? "Approve" : "Reject", Value = ((int)s).ToString() }).ToList()
            };
            // This reads the message the POST left before its redirect. TempData is cleared once
            // read, so a later refresh shows no message.
            ViewBag.Message = TempData["PipelineMessage"];
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Details(long id, int status, string rejectReason)
        {
            // Only the id, the bank, the raw status number and the reject reason are sent. The
            // identity fields are added by SecureExecute.
            var response = SecureExecute(ApprovalPipelineManagementHelper.Instance.SaveApprovalPipeline, new SaveApprovalPipelineReq
            {
                Pipeline = new ApprovalPipeline { Id = id, BankId = CurrentUser.Profile.BankId.GetValueOrDefault(), Status = status, RejectReason = rejectReason }
            });
            // This calls the GET action in place instead of redirecting, so the ModelState errors
            // from SecureExecute reach the same view while the request is reloaded from the Cube.
            if (response == null || response.Success != SuccessEnum.Success)
                return Details(id);
            // For id 42 with status (int)PipelineStatus.Approved this reads "Request 42
            // approved."; any other status value reads "rejected".
            TempData["PipelineMessage"] = $"Request {id} {(status == (int)PipelineStatus.Approved ? "approved" : "rejected")}.";
            // The redirect after the post means a browser refresh does not send the decision
            // again.
            return RedirectToAction("Details", new { id });
        }
    }
}
