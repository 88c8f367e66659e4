/*
 * Runs the support-ticket screens: searching and exporting tickets, showing one ticket or its
 * message thread, opening a ticket, replying to it and closing it, plus JSON lookups that fill the
 * merchant and terminal pickers. The user type of the signed-in user decides the scope.
 * Merchant-side users are bound to their own merchant, branch users to their branch, and bank-side
 * users to their bank. The actions that act on an existing ticket fetch it first and pass its
 * bank, merchant and branch to CheckDataAuth before showing or changing it. Replying and closing
 * also refuse a ticket whose IsHandled is true. Service calls go through SecureExecute on the
 * helper singletons, except in the static lookup builders, which call GetLookup directly.
 */
namespace Portal.Areas.SupportTicketManagement.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Web.Mvc;

    using Common.Constants;
    using Common.DbPropertyLayer;
    using Common.Exceptions;
    using Common.Message.LookupMessages;
    using Common.Message.MerchantMessages;
    using Common.Message.SupportTicketMessages;

    using CTMS.Constants;
    using CTMS.Helper.HtmlHelpers;

    using Framework.Definitions;

    using Newtonsoft.Json;

    using SOLRANEX.Utilities;

    using Portal.Areas.SupportTicketManagement.ViewModels;
    using Portal.Base;
    using Portal.Models;

    using Resources;

    /// <summary>
    /// The class-level role list lets any of these roles reach every action; Requests, SaveRequests
    /// and SaveRequestMessage repeat or narrow it with their own attribute.
    /// </summary>
    [AuthorizeRoles(
        RoleNames.BankAdministrator,
        RoleNames.MerchantAdministrator,
        RoleNames.AggregatorMerchantAdmin,
        RoleNames.AggregatorAccountAdmin,
        RoleNames.MerchantBranch,
        RoleNames.BankMerchantsAdministrator,
        RoleNames.BankHelpDesk,
        RoleNames.MerchantSupervisor,
        RoleNames.BankAggregatorApprover)]
    public class SupportTicketController : BaseController
    {
        //
        // GET: /SupportTicketManagement/SupportTicket/
        public ActionResult MerchantRequests(SupportTicketListViewModel model, bool isAll = true)
        {
            // The search form posts back into the same model, so the dropdown lists are rebuilt on
            // every call before the filters are read.
            var user = new SystemUserModel(this.User);

            model.ProblemTypeList = FillProblemTypeLookup();

            // Fills the open-duration values; the unit list below is what OpenDurationType is
            // picked from.
            FillOpenDurationLookup(model);

            #region OpenDurationType Lookup

            model.OpenDurationTypeList = new List<SelectListItem>();
            model.OpenDurationTypeList.Add(new SelectListItem() { Text = "Days", Value = "0" });
            // OpenDurationType is copied to the request only when it is above zero, so only
            // "Hours" (1) is sent; "Days" (0) is left at the request's default.
            model.OpenDurationTypeList.Add(new SelectListItem() { Text = "Hours", Value = "1" });

            #endregion

            // Built with the search placeholder value "0", so an unselected severity comes back as
            // 0 and is skipped below.
            model.ServerityList = FillSevirityTypeLookup();

            var request = new SearchSupportTicketReq();

            // The nullable long bank id is narrowed to int here; users without a bank send no bank
            // filter.
            if (user.Profile.BankId > 0)
            {
                request.BankId = (int)user.Profile.BankId;
            }

            ViewBag.isAll = isAll;

            if (!isAll)
            {
                request.IsAll = isAll;
            }

            // Merchant-side user types are pinned to their own merchant, and ViewBag.IsMerchant
            // records this so the posted merchant filters further down cannot replace it.
            if (user.UserType == SystemUserType.MerchantAdministrator || user.UserType == SystemUserType.AggregatorMerchantAdmin
                || user.UserType == SystemUserType.AggregatorAccountAdmin || user.UserType == SystemUserType.MerchantSupervisor)
            {
                ViewBag.IsMerchant = true;
                if (user.MerchantRefID.HasValue)
                    request.MerchantRefId = (int)user.MerchantRefID;
            }
            else if (CurrentUser.UserType == SystemUserType.MerchantBranch)
            {
                model.MerchantBranchId = CurrentUser.MerchantBranchId;
            }

            // The branch combo box always exists, but it is only filled when a merchant id is
            // already on the request, which at this point is only for merchant-side users.
            model.MerchantBranchModel = new ComboBoxModel();
            model.MerchantBranchModel.ControlId = ControlPropertyConstants.MerchantBranchId;
            model.MerchantBranchModel.Label = ControlPropertyConstants.MerchantBranchLabel;
            model.MerchantBranchModel.Items = new List<SelectListItem>();

            if (request.MerchantRefId > 0)
            {
                var mbReq = new FetchAllMerchantBranchReq() { MerchantRefId = (int)request.MerchantRefId };
                var mbResponse = SecureExecute(CommunicationHelper.MerchantManagementHelper.Instance.GetAllMerchantBranches, mbReq);
                // With no branches returned, the combo box keeps the empty list set above.
                if (mbResponse.MerchantBranches != null && mbResponse.MerchantBranches.Any())
                {
                    model.MerchantBranchModel.Items = mbResponse.MerchantBranches.ConvertAll(
                        e => new SelectListItem { Text = e.Name, Value = e.Id.ToString() });
                }
            }

            if (model.MerchantBranchId > 0)
            {
                request.MerchantBranchId = model.MerchantBranchId;
            }

            if (model.ServerityId != 0)
            {
                request.ServerityType = model.ServerityId;
            }

            if (model.StartDate.HasValue)
            {
                request.DateFrom = model.StartDate;
            }

            if (model.EndDate.HasValue)
            {
                request.DateTo = model.EndDate;
                request.DateTo = model.EndDate;
            }

            if (!string.IsNullOrEmpty(model.TicketNumber))
            {
                request.TicketNumber = model.TicketNumber;
            }

            // For non-merchant users ViewBag.IsMerchant is null, so the cast to bool? compares
            // null with true and the posted filter is applied.
            if (model.CreatorId > 0 && (bool?)ViewBag.IsMerchant != true)
            {
                request.MerchantRefId = model.CreatorId;
            }

            if (model.TerminalNodeId > 0)
            {
                request.TerminalNodeId = model.TerminalNodeId;
            }

            // This check comes after the CreatorId one, so when both are posted for a non-merchant
            // user the MerchantRefId value is the one sent.
            if (model.MerchantRefId > 0 && (bool?)ViewBag.IsMerchant != true)
            {
                request.MerchantRefId = model.MerchantRefId;
            }

            if (model.ProblemTypeId > 0)
            {
                request.ProblemTypeId = model.ProblemTypeId;
            }

            // Zero and the "0" entry with no value both mean "no duration filter"; values 1 to 101
            // are passed through, 101 being the "+ 100" choice.
            if (model.OpenDurationValue > 0)
            {
                request.OpenDurationValue = model.OpenDurationValue;
            }

            if (model.OpenDurationType > 0)
            {
                request.OpenDurationType = model.OpenDurationType;
            }

            request.DisplayLength = PortalConstants.GridDisplayLength;
            // Turns the 1-based grid page into a row offset. For example, with a display length of
            // 10, page 3 gives 30 - 10 = 20, and page 1 gives 0.
            request.DisplayStart = (request.DisplayLength * model.grid_page) - request.DisplayLength;
            request.SortCol = model.grid_column;
            request.SortDir = model.grid_dir.ToString();
            // Written last, so the request always carries the query-string flag whichever branch
            // ran above.
            request.IsAll = isAll;
            request.RequestFromUserType = user.UserType.ToString();

            // An export asks the service for every matching row in one pass: start 0 and a length
            // of int.MaxValue replace the paging set above.
            if (model.IsForExport)
            {
                request.IsForExport = model.IsForExport;
                request.DisplayLength = int.MaxValue;
                request.DisplayStart = 0;
            }

            var response = SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.SearchSupportTicket, request);
            model.SupportTickets = response.MerchantRequestList;
            model.ItemsCount = response.TotalCount;
            model.CurrentPage = model.grid_page;

            // An export call answers with JSON only, either the file URL mapped through
            // GetExportFileUrl or success false, and never with the grid view.
            if (model.IsForExport)
            {
                if (response != null &&
                    response.Success == SuccessEnum.Success
                    && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                {
                    return
                        Json(new { fileUrl = GetExportFileUrl(response.ExportFileUrl), success = true },
                            JsonRequestBehavior.AllowGet);
                }

                return Json(new { success = false }, JsonRequestBehavior.AllowGet);
            }

            // Ajax calls from the grid get only the _ViewRequests partial, so paging and sorting
            // refresh the table without reloading the page.
            return Request.IsAjaxRequest() ? PartialView("_ViewRequests", model) : View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankMerchants(string searchTxt)
        {
            long? bankId = null;

            // Only these user types are limited to their own bank; GetValueOrDefault turns a
            // missing bank into 0, not null, while every other user type passes null.
            if ((CurrentUser.UserType == SystemUserType.BankAdministrator ||
                CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator ||
                CurrentUser.UserType == SystemUserType.BankUser ||
                CurrentUser.UserType == SystemUserType.MerchantSupervisor ||
                CurrentUser.UserType == SystemUserType.BankHelpdeskUser) ||
                CurrentUser.UserType == SystemUserType.BankSupervisor)
            {
                bankId = CurrentUser.Profile.BankId.GetValueOrDefault();
            }

            // Searches merchants without branches by the typed text, scoped by bankId, with
            // "Select..." passed as the placeholder text.
            var merchantsLookup = CommunicationHelper.LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.MerchantWithoutBranch, bankId, true, false, "Select...", merchantRefId: null, defaultIntValue: null, defaultValue: null, supportChannel: (SupportChannel)(-1), defaultBooleanValue1: null, defaultBooleanValue2: null, defaultBooleanValue3: null, searchText: searchTxt);

            var values = merchantsLookup.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var response = new { Success = true, Data = values };
            // The anonymous object is serialized to a string first, so the client receives a JSON
            // string that must be parsed again; MaxJsonLength is raised so long merchant lists are
            // not rejected.
            return new JsonResult() { Data = JsonConvert.SerializeObject(response), MaxJsonLength = int.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };

        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetBankTerminals(string searchTxt)
        {
            long? bankId = null;

            // Unlike GetBankMerchants, every user type that has a bank id is scoped to it here.
            if (CurrentUser.Profile.BankId.HasValue)
                bankId = CurrentUser.Profile.BankId.Value;

            // The lookup entity and extra filter depend on the user type: merchant users by
            // merchant ref id (0 when none), branch users by branch id, and the help-desk and
            // aggregator-approver types by their own entities. Any other type falls back to
            // MerchantTerminal.
            IList<Lookup> terminalLookup = new List<Lookup>();

            if (CurrentUser.UserType == SystemUserType.MerchantAdministrator || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin
                || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin || CurrentUser.UserType == SystemUserType.MerchantSupervisor)
            {
                terminalLookup = CommunicationHelper.LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.TerminalWithMerchantRefId, bankId, true, false, "Select...", merchantRefId: (CurrentUser.MerchantRefID.HasValue ? CurrentUser.MerchantRefID.GetValueOrDefault() : CurrentUser.MerchantRefID.GetValueOrDefault()), defaultIntValue: null, defaultValue: null, supportChannel: (SupportChannel)(-1), defaultBooleanValue1: null, defaultBooleanValue2: null, defaultBooleanValue3: null, searchText: searchTxt);
            }
            else if (CurrentUser.UserType == SystemUserType.MerchantBranch)
            {
                terminalLookup = CommunicationHelper.LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.TerminalWithMerchantRefId, bankId, true, false, "Select...", merchantRefId: null, defaultIntValue: null, defaultValue: null, supportChannel: (SupportChannel)(-1), defaultBooleanValue1: null, defaultBooleanValue2: null, defaultBooleanValue3: null, searchText: searchTxt, merchantBranchId: CurrentUser.MerchantBranchId);
            }
            else if (CurrentUser.UserType == SystemUserType.BankHelpDesk)
            {
                terminalLookup = CommunicationHelper.LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.BankHelpDeskTerminals, bankId, true, false, "Select...", merchantRefId: null, defaultIntValue: null, defaultValue: null, supportChannel: (SupportChannel)(-1), defaultBooleanValue1: null, defaultBooleanValue2: null, defaultBooleanValue3: null, searchText: searchTxt);
            }
            else if (CurrentUser.UserType == SystemUserType.BankAggregatorApprover)
            {
                terminalLookup = CommunicationHelper.LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.BankAggregatorApproverTerminal, bankId, true, false, "Select...", merchantRefId: null, defaultIntValue: null, defaultValue: null, supportChannel: (SupportChannel)(-1), defaultBooleanValue1: null, defaultBooleanValue2: null, defaultBooleanValue3: null, searchText: searchTxt);
            }
            else
            {
                terminalLookup = CommunicationHelper.LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.MerchantTerminal, bankId, true, false, "Select...", merchantRefId: null, defaultIntValue: null, defaultValue: null, supportChannel: (SupportChannel)(-1), defaultBooleanValue1: null, defaultBooleanValue2: null, defaultBooleanValue3: null, searchText: searchTxt);
            }

            // Each lookup becomes a text/value pair for the picker, with the value converted to a
            // string.
            var values = terminalLookup.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var response = new { Success = true, Data = values };
            // Returned the same way as GetBankMerchants: a serialized string inside a JsonResult
            // with no length limit.
            return new JsonResult() { Data = JsonConvert.SerializeObject(response), MaxJsonLength = int.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };

        }

        public ActionResult EditRequest(int editId, bool isAll = false)
        {
            // Passed on so the details partial knows which list mode the user came from.
            ViewBag.isAll = isAll;
            var req = new FetchSupportTicketReq() { MerchantRequestId = editId };
            var res = SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.FetchSupportTicket, req);
            // The data check runs only when a ticket came back; for an unknown id the partial is
            // rendered with a null SupportTicket.
            if (res.MerchantRequest != null)
            {
                // Rejects viewing a ticket outside the user's bank, merchant or branch scope,
                // using the ticket's own ids rather than anything posted.
                CheckDataAuth(res.MerchantRequest.BankId, res.MerchantRequest.MerchantRefId, res.MerchantRequest.MerchantBranchId);
            }
            var model = new SupportTicketViewModel();
            model.SupportTicket = res.MerchantRequest;

            return PartialView("_requestDetails", model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult BackToRequests()
        {
            // Posting here sends the user back to the list through a redirect, so the list is
            // rebuilt with default filters.
            return RedirectToAction("MerchantRequests");
        }


        public ActionResult AllMessages(int requestId)
        {
            // The bank id parsed here is not used further in this action; the data check below
            // uses the ticket's ids.
            var user = new SystemUserModel(this.User);
            long.TryParse(user.Profile.BankId.ToString(), out long bankId);

            var req = new FetchSupportTicketReq() { MerchantRequestId = requestId };
            var res = SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.FetchSupportTicket, req);

            // The ticket and its messages come back from the same fetch, and they are checked
            // against the user's scope before the thread is shown.
            CheckDataAuth(res.MerchantRequest.BankId, res.MerchantRequest.MerchantRefId, res.MerchantRequest.MerchantBranchId);

            var model = new TicketMessageListViewModel();
            model.MerchantRequest = res.MerchantRequest;
            model.SupportTicketMessages = res.MerchantRequestMessages;

            return View(model);
        }

        [AuthorizeRoles(
            RoleNames.MerchantAdministrator,
            RoleNames.AggregatorMerchantAdmin,
            RoleNames.AggregatorAccountAdmin,
            RoleNames.MerchantBranch,
            RoleNames.MerchantSupervisor,
            RoleNames.BankHelpDesk)]
        public ActionResult Requests()
        {
            // Prepares an empty ticket-entry form; the false arguments give the dropdowns a
            // placeholder with an empty value instead of "0".
            var model = new SupportTicketInsertViewModel();
            model.ProblemTypeList = FillProblemTypeLookup(false);
            model.ServerityList = FillSevirityTypeLookup(false);
            if (model.ProblemTypeList != null)
            {
                // The problem type whose text equals MwServerConstants.ForgetPassword is removed,
                // so it cannot be chosen when opening a ticket here.
                model.ProblemTypeList = model.ProblemTypeList.Where(s => s.Text != MwServerConstants.ForgetPassword).ToList();
            }
            // For this user type the terminal list starts empty; other types get their terminals
            // from FillTerminalLookup.
            if (CurrentUser.UserType == SystemUserType.BankHelpdeskUser)
            {
                model.TerminalList = new List<SelectListItem>();
            }
            else { 
                model.TerminalList = FillTerminalLookup(false);
            }
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult GetTerminalByMerchantRefId(int merchantRefId)
        {
            // Checks that the requested merchant is within the caller's bank and branch before any
            // terminals of that merchant are looked up.
            CheckDataAuth(CurrentUser.Profile.BankId, merchantRefId, CurrentUser.Profile.MerchantBranchId);
            var req = new FetchLookupReq { Entity = LookupEntities.Terminal, MerchantRefId = merchantRefId };
            if (CurrentUser.Profile.BankId.HasValue)
                req.BankId = CurrentUser.Profile.BankId.Value;
            var res = this.SecureExecute(CommunicationHelper.LookupManagementHelper.Instance.GetLookup, req);

            var values = new List<SelectListItem>();
            // A null response or lookup gives an empty list rather than an error.
            if (res != null && res.Lookup != null)
            {
                values = CTMS.Helper.HtmlHelpers.DropDownListHelper.ConvertSelectList(res.Lookup);
            }

            var response = new { Data = values };
            // Same double-serialized JSON shape as the other lookups, but without a Success flag.
            return new JsonResult() { Data = JsonConvert.SerializeObject(response), MaxJsonLength = int.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CloseMerchantRequest(int requestMessageId, string messageDetails)
        {
            var user = new SystemUserModel(this.User);
            long.TryParse(user.Profile.BankId.ToString(), out long bankId);

            var reqMrsg = new FetchSupportTicketReq() { MerchantRequestId = requestMessageId };
            var resMReq = SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.FetchSupportTicket, reqMrsg);

            CheckDataAuth(resMReq.MerchantRequest.BankId, resMReq.MerchantRequest.MerchantRefId, resMReq.MerchantRequest.MerchantBranchId);

            // A ticket that is already handled cannot be closed again; the attempt throws
            // DataAuthException, and the message names the current user's ids.
            if (resMReq.MerchantRequest.IsHandled.HasValue && (resMReq.MerchantRequest != null && resMReq.MerchantRequest.IsHandled.Value) == true)
            {
                var message = string.Format("Data Auth Error - CurrentUser: {0}, BankId: {1}, MerchantRefId: {2}, TerminalNodeId: {3}, MerchantBranchId: {4}", CurrentUser.Profile.UserId, Convert.ToString(user.Profile.BankId), Convert.ToString(CurrentUser.Profile.MerchantRefId), Convert.ToString(CurrentUser.Profile.TerminalNodeId), Convert.ToString(CurrentUser.Profile.MerchantBranchId));
                throw new DataAuthException(message);
            }

            var reqClose = new SaveSupportTicketReq();
            // Builds a new ticket object from the fetched one, copying only the fields listed
            // here; any field not copied is sent with its default value in the save.
            var mreq = new MerchantRequest
            {
                Id = resMReq.MerchantRequest.Id,
                Comments = resMReq.MerchantRequest.Comments,
                CreatorId = resMReq.MerchantRequest.CreatorId,
                Details = resMReq.MerchantRequest.Details,
                RequestDateTime = resMReq.MerchantRequest.RequestDateTime,
                MerchantRefId = resMReq.MerchantRequest.MerchantRefId,
                SeverityTypeId = resMReq.MerchantRequest.SeverityTypeId,
                RequestTypeId = resMReq.MerchantRequest.RequestTypeId,
                TerminalNodeId = resMReq.MerchantRequest.TerminalNodeId
            };

            mreq.IsHandled = true;
            // Outside the Local environment the close time is plain DateTime.Now; in Local it goes
            // through CorrectNow.
            mreq.CloseDate = PortalResource.Environment.ToUpper() == EnvironmentName.Local.ToString().ToUpper() ? DateTime.Now.CorrectNow() : DateTime.Now;
            mreq.ClosedBy = this.User.Identity.Name;
            // The closing text overwrites the ticket's previous comments, and the same text is
            // also saved below as a thread message.
            mreq.Comments = messageDetails;

            reqClose.MerchantRequest = mreq;

            // The ticket is saved as closed before the closing message is added, so the message
            // goes onto a ticket already marked handled.
            this.SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.DoSaveSupportTicket, reqClose);

            var reqMrsg2 = new SaveTicketMessageReq();

            var mreqMrsg2 = new MerchantRequestMessage();
            mreqMrsg2.MerchantRequestId = requestMessageId;
            // Unlike CloseDate, the message time is always DateTime.Now, with no Local-environment
            // correction.
            mreqMrsg2.MessageDate = DateTime.Now;
            mreqMrsg2.MessageDetails = messageDetails;
            mreqMrsg2.UserId = user.Profile.UserId;

            reqMrsg2.MerchantRequestMessage = mreqMrsg2;

            this.SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.DoSaveSupportTicketMessage, reqMrsg2);

            // The redirect gives the list its default filters, not the ones the user had before
            // closing.
            return RedirectToAction("MerchantRequests");
        }
        
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(
            RoleNames.BankAdministrator,
            RoleNames.AggregatorMerchantAdmin,
            RoleNames.AggregatorAccountAdmin,
            RoleNames.MerchantAdministrator,
            RoleNames.MerchantBranch,
            RoleNames.BankMerchantsAdministrator,
            RoleNames.BankHelpDesk,
            RoleNames.MerchantSupervisor,
            RoleNames.BankAggregatorApprover)]
        public ActionResult SaveRequestMessage(int requestId, string messageDetails)
        {
            var req = new FetchSupportTicketReq() { MerchantRequestId = requestId };
            var user = new SystemUserModel(this.User);
            var resMReq = SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.FetchSupportTicket, req);

            // The scope check uses the stored ticket's ids, so a posted requestId for another bank
            // or merchant is stopped before anything is written.
            CheckDataAuth(resMReq.MerchantRequest.BankId, resMReq.MerchantRequest.MerchantRefId, resMReq.MerchantRequest.MerchantBranchId);

            // Replies to a handled ticket are refused the same way as closing one: a
            // DataAuthException whose message names the current user.
            if (resMReq.MerchantRequest.IsHandled.HasValue && (resMReq.MerchantRequest != null && resMReq.MerchantRequest.IsHandled.Value) == true)
            {
                var message = string.Format("Data Auth Error - CurrentUser: {0}, BankId: {1}, MerchantRefId: {2}, TerminalNodeId: {3}, MerchantBranchId: {4}", CurrentUser.Profile.UserId, Convert.ToString(user.Profile.BankId), Convert.ToString(CurrentUser.Profile.MerchantRefId), Convert.ToString(CurrentUser.Profile.TerminalNodeId), Convert.ToString(CurrentUser.Profile.MerchantBranchId));
                throw new DataAuthException(message);
            }

            var mreq = new MerchantRequestMessage();
            mreq.MessageDate = DateTime.Now;
            mreq.MessageDetails = messageDetails;
            mreq.MerchantRequestId = requestId;
            mreq.UserId = user.Profile.UserId;

            var reqMsg = new SaveTicketMessageReq();
            reqMsg.MerchantRequestMessage = mreq;

            // The message text is passed through ConvertToSafeHtmlFragment before it is saved.
            if (reqMsg.MerchantRequestMessage != null)
                this.ConvertToSafeHtmlFragment(typeof(MerchantRequestMessage), reqMsg.MerchantRequestMessage);

            this.SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.DoSaveSupportTicketMessage, reqMsg);
            // Answers the Ajax post with a bare 200 and no body; the caller has to reload the
            // thread itself.
            return new HttpStatusCodeResult(HttpStatusCode.OK);
        }

        /// <summary>
        /// Builds the same diagnostic message as the handled-ticket checks from the given ids and
        /// throws DataAuthException; there is no path that returns a value.
        /// </summary>
        public bool CheckTicketAuthentication(long? bankId, int? merchantRefId = null, long? merchantBranchId = null, int? terminalNodeId = null)
        {
            var message = string.Format("Data Auth Error - CurrentUser: {0}, BankId: {1}, MerchantRefId: {2}, TerminalNodeId: {3}, MerchantBranchId: {4}", CurrentUser.Profile.UserId, Convert.ToString(bankId), Convert.ToString(merchantRefId), Convert.ToString(terminalNodeId), Convert.ToString(merchantBranchId));
            throw new DataAuthException(message);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(
            RoleNames.MerchantAdministrator,
            RoleNames.AggregatorMerchantAdmin,
            RoleNames.AggregatorAccountAdmin,
            RoleNames.MerchantBranch,
            RoleNames.MerchantSupervisor,
            RoleNames.BankHelpDesk)]
        public ActionResult SaveRequests(int servirityId, int terminalNodeId, int selectedRequest = -1, string details = "", int merchantRefId = 0)
        {
            // With the default -1 nothing is saved and the empty form is shown again; only an
            // explicit request type of 0 or more creates a ticket.
            if (selectedRequest > -1)
            {
                // Checks the user's own profile ids, not the posted terminal or merchant, before
                // the ticket is created.
                CheckDataAuth(CurrentUser.Profile.BankId, CurrentUser.Profile.MerchantRefId, CurrentUser.Profile.MerchantBranchId);
                var mreq = new MerchantRequest
                {
                    CreatorId = CurrentUser.Profile.UserId,
                    RequestTypeId = selectedRequest,
                    RequestDateTime = PortalResource.Environment.ToUpper() == EnvironmentName.Local.ToString().ToUpper() ? DateTime.Now.CorrectNow() : DateTime.Now,
                    TerminalNodeId = terminalNodeId,
                    SeverityTypeId = servirityId,
                    IsHandled = false
                };

                // The owner of the new ticket depends on the user type. Branch users set the
                // branch, merchant-side users their own merchant (0 when missing), and the
                // help-desk type the posted merchantRefId. Other types leave both unset.
                if (CurrentUser.UserType == SystemUserType.MerchantBranch)
                {
                    mreq.MerchantBranchId = CurrentUser.MerchantBranchId;
                }
                else if (CurrentUser.UserType == SystemUserType.MerchantAdministrator || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin
                    || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin || CurrentUser.UserType == SystemUserType.MerchantSupervisor)
                {
                    mreq.MerchantRefId = CurrentUser.MerchantRefID.GetValueOrDefault();
                }
                else if (CurrentUser.UserType == SystemUserType.BankHelpdeskUser)
                {
                    mreq.MerchantRefId = merchantRefId;
                }

                var reqReq = new SaveSupportTicketReq();
                reqReq.MerchantRequest = mreq;
                var resReq = SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.DoSaveSupportTicket, reqReq);
                // A null response or an id of 0 or less counts as not saved. The form model is
                // rebuilt by calling Requests(), so its dropdowns are filled again.
                if (resReq == null || resReq.MerchantRequestId <= 0)
                {
                    return View("Requests", ((ViewResult)Requests()).Model); // not saved: the form again, with the Cube's message
                }

                // The details typed on the form become the ticket's first message, linked through
                // the id the save returned.
                var mreqMrsg = new MerchantRequestMessage();

                mreqMrsg.UserId = CurrentUser.Profile.UserId;
                mreqMrsg.MerchantRequestId = (int)resReq.MerchantRequestId;
                mreqMrsg.MessageDate = PortalResource.Environment.ToUpper() == EnvironmentName.Local.ToString().ToUpper() ? DateTime.Now.CorrectNow() : DateTime.Now;
                mreqMrsg.MessageDetails = details;

                var reqMrsg = new SaveTicketMessageReq();
                reqMrsg.MerchantRequestMessage = mreqMrsg;
                var resMrsg = SecureExecute(CommunicationHelper.SupportTicketManagementHelper.Instance.DoSaveSupportTicketMessage, reqMrsg);

                // The reference number shown to the user is the id returned by
                // DoSaveSupportTicket.
                ViewBag.Result = "Your Request has been sent with reference No." + resReq.MerchantRequestId;

            }

            // Clearing ModelState stops the posted values from refilling the form, so after a save
            // the user sees a blank entry page with the result text; no model is passed to the
            // view.
            ModelState.Clear();
            return View("Requests");
        }

        /// <summary>
        /// The placeholder value differs by use. A search form gets "0", which MerchantRequests
        /// treats as "no filter" through its != 0 check, while an entry form gets an empty value.
        /// </summary>
        private static List<SelectListItem> FillSevirityTypeLookup(bool isSearchControl = true)
        {
            var req = new FetchLookupReq { Entity = LookupEntities.SeverityType };
            var res = CommunicationHelper.LookupManagementHelper.Instance.GetLookup(req);
            // The lookup's Value and DisplayName become each option's value and text, and the
            // placeholder is inserted at index 0 so it is the first option.
            var values = new SelectList(res.Lookup, "Value", "DisplayName").ToList();

            if (isSearchControl)
                values.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
            else
                values.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
            return values;
        }

        private static void FillOpenDurationLookup(SupportTicketListViewModel model)
        {
            // Builds 102 options: 0 with no value, 1 to 100 as themselves, and 101 shown as " +
            // 100".
            model.OpenDurationValuesList = new List<SelectListItem>();

            // The loop bound is inclusive, so i runs 0 through 101 and the last pass adds the " +
            // 100" entry.
            for (int i = 0; i <= 101; i++)
            {
                if (i == 0)
                {
                    model.OpenDurationValuesList.Add(new SelectListItem { Text = "0", Value = null });
                }
                else if(i == 101)
                {
                    model.OpenDurationValuesList.Add(new SelectListItem { Text = " + 100", Value = "101" });
                }
                else
                {
                    model.OpenDurationValuesList.Add(new SelectListItem { Text = i.ToString(), Value = i.ToString() });
                }
            }
        }

        private static List<SelectListItem> FillProblemTypeLookup(bool isSearchControl = true)
        {
            // Built like the severity list, so a search posts 0 for "no problem type" and the
            // entry form posts an empty value.
            var req = new FetchLookupReq { Entity = LookupEntities.ProblemType };
            var res = CommunicationHelper.LookupManagementHelper.Instance.GetLookup(req);
            var values = new SelectList(res.Lookup, "Value", "DisplayName").ToList();

            if (isSearchControl)
                values.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
            else
                values.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
            return values;
        }

        private List<SelectListItem> FillTerminalLookup(bool isSearchControl = true)
        {
            var values = new List<SelectListItem>();
            // Starts from the unfiltered Terminal lookup; only the user types below switch to a
            // narrower entity, and any other type keeps this one.
            var req = new FetchLookupReq { Entity = LookupEntities.Terminal };
            if (CurrentUser.UserType == SystemUserType.MerchantAdministrator || CurrentUser.UserType == SystemUserType.AggregatorMerchantAdmin
                || CurrentUser.UserType == SystemUserType.AggregatorAccountAdmin || CurrentUser.UserType == SystemUserType.MerchantSupervisor )
            {
                // A merchant-side user without a merchant ref id queries with 0 through
                // GetValueOrDefault.
                req = new FetchLookupReq { Entity = LookupEntities.TerminalWithMerchantRefId, MerchantRefId = CurrentUser.MerchantRefID.HasValue ? CurrentUser.MerchantRefID.GetValueOrDefault() : CurrentUser.MerchantRefID.GetValueOrDefault() };
            }
            else if (CurrentUser.UserType == SystemUserType.MerchantBranch)
            {
                req = new FetchLookupReq { Entity = LookupEntities.TerminalWithMerchantBranchId, MerchantBranchId = CurrentUser.MerchantBranchId };
            }
            else if(CurrentUser.UserType == SystemUserType.BankHelpDesk)
            {
                req = new FetchLookupReq { Entity = LookupEntities.BankHelpDeskTerminals };
            }
            else if (CurrentUser.UserType == SystemUserType.BankAggregatorApprover)
            {
                req = new FetchLookupReq { Entity = LookupEntities.BankAggregatorApproverTerminal };
            }

            // The bank id is added after the entity is chosen, so whichever request was built is
            // also limited to the user's bank when one is set.
            if (CurrentUser.Profile.BankId.HasValue)
                req.BankId = CurrentUser.Profile.BankId.Value;


            var response = this.SecureExecute(CommunicationHelper.LookupManagementHelper.Instance.GetLookup, req);
            if (response.Lookup != null)
            {
                // ConvertAll needs Lookup to be a List; a null lookup leaves only the placeholder
                // added below.
                values.AddRange(response.Lookup.ConvertAll(
                        x =>
                        new SelectListItem { Text = x.DisplayName, Value = x.Value }));
            }

            if (isSearchControl)
                values.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
            else
                values.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
            return values;
        }

        /// <summary>
        /// Merchant-side users get a single option for their own merchant and no placeholder. All
        /// other users get the merchants of their bank, or every merchant returned when they have
        /// no bank id, with the usual placeholder first.
        /// </summary>
        private static List<SelectListItem> FillMerchantLookup(SystemUserModel currentUser, bool isSearchControl = true)
        {
            var values = new List<SelectListItem>();

            if (currentUser.UserType == SystemUserType.MerchantAdministrator || currentUser.UserType == SystemUserType.AggregatorMerchantAdmin
                || currentUser.UserType == SystemUserType.AggregatorAccountAdmin || currentUser.UserType == SystemUserType.MerchantSupervisor)
            {
                // When a merchant user has no merchant ref id, the list is returned empty, with no
                // placeholder.
                if (currentUser.MerchantRefID != null && currentUser.MerchantRefID.HasValue)
                {
                    values.Add(new SelectListItem { Text = currentUser.MerchantName, Value = currentUser.MerchantRefID.ToString() });
                }
            }
            else
            {
                values = new List<SelectListItem>();
                var lookups = new FetchLookupReq { Entity = LookupEntities.Merchant };
                if (currentUser.Profile.BankId.HasValue)
                    lookups.BankId = currentUser.Profile.BankId.Value;
                // This call bypasses SecureExecute, and the list built on the line above is
                // replaced by the converted lookup.
                values = new SelectList(CommunicationHelper.LookupManagementHelper.Instance.GetLookup(lookups).Lookup, "Value", "DisplayName").ToList();

                if (isSearchControl)
                    values.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
                else
                    values.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
            }
            return values;
        }
    }
}
