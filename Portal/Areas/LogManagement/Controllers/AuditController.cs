/*
 * Serves the portal's audit-log screens: a paged search of session audit records, a filtered
 * search of detailed actions, the action list for one session, and the field changes behind one
 * action. Each can also produce an export. The two searches build a request from the bound view
 * model, fill in a missing date range, work out a page offset and call LogManagementHelper through
 * SecureExecute. Export mode drops paging and answers with JSON holding a link to a server-made
 * file, while the two single-record actions build their CSV here. Bank-bound users have their
 * profile bank forced onto requests, and the single-record actions call CheckDataAuth with the
 * bank the response reports.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using CommunicationHelper;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.ApprovalPipelineMessages;
using Common.Message.AuditLogMessagess;
using Common.Message.LookupMessages;
using CTMS.Constants;
using CTMS.Helper.HtmlHelpers;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using Portal.Base;
using Portal.Models;
using Portal.Areas.LogManagement.ViewModels;

#endregion

namespace Portal.Areas.LogManagement.Controllers
{
    /// <summary>
    /// These roles gate every action that has no attribute of its own, such as Index, AuditRecords,
    /// AuditDetails and DataChangeDetails; AuditLog replaces the list through
    /// OverrideAuthorization.
    /// </summary>
    [AuthorizeRoles(new[] { "Admin", "BankAdmin", "Bank", "BankAuditor", "BankUsersAdministrator", "BankMerchantsAdministrator" })]
    public class AuditController : BaseController
    {
        #region Action Methods

        /// <summary>
        ///     Audit log
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [OverrideAuthorization] // the auditors HomeController lands here too (AuditLog only)
        [AuthorizeRoles(new[] { "Admin", "BankAuditor", "Auditor" })]
        public ActionResult AuditLog(AuditLogsViewModel model)
        {
            // The user name is posted in encrypted form, and any failure to decrypt it is raised
            // as a not-authorized exception instead of searching with the raw text.
            if (!string.IsNullOrWhiteSpace(model.UserName))
            {
                try
                {
                    //Decrypt the user name from the request
                    model.UserName = RC5DataEncryption.DecryptData(model.UserName);
                }
                catch (Exception)
                {
                    throw new SOLRANEXNotAuthorizedException("Unauthorized Data");
                }
            }

            // A missing start or end falls back to a window that ends now; a request at 10:00 with
            // no dates searches from 10:00 the day before to 10:00 today.
            if (!model.DateFrom.HasValue)
            {
                model.DateFrom = DateTime.Now.AddDays(-1);
            }

            if (!model.DateTo.HasValue)
            {
                model.DateTo = DateTime.Now;
            }

            // The decrypted name is encrypted again for the service, while model.UserName keeps
            // the plain text that the view shows back.
            var request = new SearchAuditLogReq
            {
                UserName = !string.IsNullOrWhiteSpace(model.UserName) ? RC5DataEncryption.EncryptData(model.UserName) : model.UserName,
                BankId = model.BankId,
                StartDate = model.DateFrom,
                EndDate = model.DateTo,
                DisplayLength = PortalConstants.GridDisplayLength,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),
                RequestorRoleType = CurrentUser.UserType.ToString()
            };
            // The page number is 1-based: with a display length of 10, page 3 starts at 10*3-10 =
            // 20, and page 1 starts at 0.
            request.DisplayStart = request.DisplayLength * model.grid_page - request.DisplayLength;

            // For these four bank-bound user types, a profile bank replaces any posted BankId. If
            // the profile has no bank, the posted value is left in place.
            if (CurrentUser.UserType == SystemUserType.Bank || CurrentUser.UserType == SystemUserType.BankAuditor
                || CurrentUser.UserType == SystemUserType.BankUsersAdministrator || CurrentUser.UserType == SystemUserType.BankMerchantsAdministrator)
            {
                if (CurrentUser.Profile.BankId != null)
                {
                    request.BankId = CurrentUser.Profile.BankId.Value;
                }
            }

            // Export takes the whole filtered range in one call. This must follow the offset
            // calculation above, because it overwrites that start value.
            if (model.IsForExport)
            {
                request.DisplayLength = int.MaxValue;
                request.DisplayStart = 0;
            }

            //// Setting for extract the data OR view the data based on requirement.
            request.IsForExport = model.IsForExport;
            // SecureExecute can give back null, so every later use of the response checks it
            // first.
            var response = SecureExecute<SearchAuditLogReq, SearchAuditLogRes>(LogManagementHelper.Instance.DoAuditsSearch, request);

            if (model.IsForExport)
            {
                // An export counts as done only when the call succeeds and names a file.
                // GetExportFileUrl turns that name into the link the client gets; any other
                // outcome answers status false, and an export never renders a view.
                if (response != null && response.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                {
                    return Json(new { link = GetExportFileUrl(response.ExportFileUrl), filename = true }, JsonRequestBehavior.AllowGet);
                }

                return Json(new { status = false }, JsonRequestBehavior.AllowGet);
            }

            if (response != null)
            {
                // CurrentPage echoes the requested page so the grid can draw its pager against
                // ItemsCount.
                model.AuditLogs = response.AuditLogs.ToList();
                model.ItemsCount = response.TotalCount;
                model.CurrentPage = model.grid_page;
            }

            //// For fill data based on drop down.
            var banklookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.Banks, null, true, false, "Select...");
            // The bank drop-down is built on every non-export request, Ajax ones included, with a
            // "Select..." entry of value 0 at the top.
            var bankSelectList = new SelectList(banklookup, "Value", "DisplayName").ToList();
            bankSelectList.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
            model.BankSelectList = bankSelectList;

            // Ajax calls, such as grid paging and sorting, get only the records partial; normal
            // navigation gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_ViewAllRecords", model);
            }
            return View(model);
        }

        /// <summary>
        ///     Audit details log
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
       [AuthorizeRoles(new[] { "Admin", "BankAuditor" })]
        public ActionResult AuditDetailsLog(AuditDetailsLogViewModel model)
        {
            // Any user whose profile has a bank, of whatever type, has BankId forced to it here.
            // Users with no profile bank keep the posted value.
            if (CurrentUser.Profile.BankId != null)
            {
                model.BankId = CurrentUser.Profile.BankId.Value;
            }

            // This uses the same default window as AuditLog: from the day before up to now.
            if (!model.StartDate.HasValue)
            {
                model.StartDate = DateTime.Now.AddDays(-1);
            }

            if (!model.EndDate.HasValue)
            {
                model.EndDate = DateTime.Now;
            }

            // Missing audit log and session ids are sent as 0. The model's AuditId is sent as
            // SessionAuditId.
            var request = new SearchAuditDetailsLogReq
            {
                UserName = model.UserName,
                BankId = model.BankId,
                StartDate = model.StartDate,
                EndDate = model.EndDate,
                DisplayLength = PortalConstants.GridDisplayLength,
                SortCol = model.grid_column,
                SortDir = model.grid_dir.ToString(),
                RequestFromUserType = CurrentUser.UserType.ToString(),
                IPAddress = model.IPAddress,
                AuditLogId = model.AuditLogId ?? 0,
                SessionAuditId = model.AuditId ?? 0
            };

            // Selected values go to the service as one comma-joined string, so the selections 1
            // and 3 become "1,3". An empty or null selection leaves the filter unset.
            if (model.ActionTypes != null && model.ActionTypes.Any())
            {
                request.ActionTypeList = string.Join(",", model.ActionTypes);
            }

            if (model.OperationTypes != null && model.OperationTypes.Any())
            {
                request.OperationTypeList = string.Join(",", model.OperationTypes);
            }

            // Only one target fills Destination, in this order: merchant ref, then terminal node,
            // then user id. With merchantRefID 5 and userId 9 both posted, Destination is "5".
            if (model.merchantRefID != null)
            {
                request.Destination = model.merchantRefID.Value.ToString();
            }
            else if (model.TerminalNodeId != null)
            {
                request.Destination = model.TerminalNodeId.Value.ToString();
            }
            else if (model.userId != null)
            {
                request.Destination = model.userId.Value.ToString();
            }

            // The maker and checker filters are copied only when present, so a missing one leaves
            // the request's default in place.
            if (model.makerUserId != null)
            {
                request.ApprovalMakerId = model.makerUserId.Value;
            }

            if (model.approvalUserId != null)
            {
                request.ApprovalCheckerId = model.approvalUserId.Value;
            }

            // The page offset is worked out the same way as in AuditLog; the export branch below
            // resets it.
            request.DisplayStart = request.DisplayLength * model.grid_page - request.DisplayLength;

            if (model.IsForExport)
            {
                request.DisplayLength = int.MaxValue;
                request.DisplayStart = 0;
            }

            //// Setting for extract the data OR view the data based on requirement.
            request.IsForExport = model.IsForExport;
            var response = SecureExecute<SearchAuditDetailsLogReq, SearchAuditDetailsLogRes>(LogManagementHelper.Instance.SearchAuditDetailsLog, request);

            // The export reply has the same shape as in AuditLog, so one client handler can serve
            // both grids.
            if (model.IsForExport)
            {
                if (response != null && response.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
                {
                    return Json(new { link = GetExportFileUrl(response.ExportFileUrl), filename = true }, JsonRequestBehavior.AllowGet);
                }

                return Json(new { status = false }, JsonRequestBehavior.AllowGet);
            }

            if (response != null)
            {
                model.AuditDetailsLogs = response.AuditDetailsLog.ToList();
                model.ItemsCount = response.TotalCount;
                model.CurrentPage = model.grid_page;
            }

            // Ajax calls return before any lookup work, so the lookups below run only for full
            // page loads.
            if (Request.IsAjaxRequest())
            {
                return PartialView("_AuditDetailsLogViewAllRecords", model);
            }

            List<Lookup> userList = new List<Lookup>();

            // Admins get the bank list plus users from every bank. Bank auditors get users of
            // their own bank only, with 0 sent when the profile has no bank. Every other user type
            // ends with an empty user list.
            if (CurrentUser.UserType == SystemUserType.Admin)
            {
                var banklookup = LookupManagementHelper.Instance.GetLookup(LookupEntities.Banks, null, true, false, "Select...");
                var bankSelectList = new SelectList(banklookup, "Value", "DisplayName").ToList();
                bankSelectList.Insert(0, new SelectListItem { Text = "Select...", Value = "0" });
                model.BankSelectList = bankSelectList;



                var request2 = new FetchLookupReq { Entity = LookupEntities.BankMerchantUsers };
                var response2 = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, request2);
                if (response2 != null)
                {
                    userList = response2.Lookup;
                }
            }
            else if (CurrentUser.UserType == SystemUserType.BankAuditor)
            {
                //If user is Bank auditor then there is no need of select bank drop box as user can see only their bank details.
                var request2 = new FetchLookupReq { Entity = LookupEntities.BankMerchantUsers, BankId = CurrentUser.Profile.BankId ?? 0 };
                var response2 = SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, request2);
                if (response2 != null)
                {
                    userList = response2.Lookup;
                }
            }

            // The user list is sorted by display text before it goes into the combo box.
            var userLookupList = new SelectList(userList, "Value", "DisplayName").ToList();

            var userLookupListOrdered = userLookupList.OrderBy(t => t.Text).ToList();

            var userListModel = new ComboBoxModel();
            userListModel = new ComboBoxModel();
            // The combo box is filed under the TerminalNodeId control id. Its selection therefore
            // binds back as TerminalNodeId, which the Destination chain above uses when no
            // merchant ref is posted.
            userListModel.ControlId = ControlPropertyConstants.TerminalNodeId;
            userListModel.Label = ControlPropertyConstants.TerminalNodeLabel;
            userListModel.PlaceHolder = ControlPropertyConstants.TerminalNodelacehoder;
            userListModel.Items = userLookupListOrdered;
            model.TerminalListModel = userListModel;

            //ApprovalUserId user list model with combo box model - which will have the control id, control name and list items
            List<SelectListItem> ApprovalUserlst = new List<SelectListItem>();
            // Approver choices cover all users of the current user's bank, with 0 sent when there
            // is no bank. A null lookup leaves the list empty.
            List<Lookup> allUsersInBank = LookupManagementHelper.Instance.GetLookup(LookupEntities.BankMerchantUsersAll, CurrentUser.Profile.BankId ?? 0, true, false, "Select...");
            if (allUsersInBank != null)
            {
                ApprovalUserlst = allUsersInBank.ConvertSelectList(null);
            }

            var ApprovalUserListModel = new ComboBoxModel();
            ApprovalUserListModel.ControlId = ControlPropertyConstants.ApprovalUserId;
            ApprovalUserListModel.Label = ControlPropertyConstants.ApprovalUserName;
            ApprovalUserListModel.PlaceHolder = ControlPropertyConstants.ApprovalUserNamePlacehoder;
            ApprovalUserListModel.Items = ApprovalUserlst;
            model.ApproverUsers = ApprovalUserListModel;

            // Operation types come straight from the PipelineOperations enum, minus Approve, which
            // is matched by name. Each item's value is the enum's integer, and these integers are
            // what get joined into OperationTypeList.
            model.OperationTypeListModel = new MultiSelectListModel()
            {
                ControlId = "OperationTypes",
                Items = Enum.GetValues(typeof(PipelineOperations)).Cast<PipelineOperations>().Select(v => new SelectListItem
                {
                    Text = v.ToString(),
                    Value = ((int)v).ToString()
                }).Where(s => s.Text != PipelineOperations.Approve.ToString()).ToList(),
                PlaceHolder = "Select Operation Type...",
                IsMultiSelect = true
            };

            // Every PipelineActions value is offered, with its integer as the item value, for
            // ActionTypeList.
            model.ActionTypeListModel = new MultiSelectListModel()
            {
                ControlId = "ActionTypes",
                Items = Enum.GetValues(typeof(PipelineActions)).Cast<PipelineActions>().Select(v => new SelectListItem
                {
                    Text = v.ToString(),
                    Value = ((int)v).ToString()
                }).ToList(),
                PlaceHolder = "Select Action Type...",
                IsMultiSelect = true
            };
            return View(model);
        }

        #region Multiselect Functionality
        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new[] { "Admin", "BankAuditor" })]
        public ActionResult GetMerchants(string searchTxt)
        {
            // Admins search with no bank filter (null). Bank auditors are held to their profile
            // bank, or 0 when they have none.
            long? bankId = null;
            if (CurrentUser.UserType == SystemUserType.BankAuditor)
            {
                bankId = CurrentUser.Profile.BankId ?? 0;
            }
            var response = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.Merchants, bankId, true, false, "Select...", searchString: searchTxt);
            var lst = response.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var transformDropdownList = new { IsSuccess = true, DropdownList = lst };
            // Data is already JSON text, so the JsonResult sends it as one JSON string value, not
            // an object. MaxJsonLength is raised so large match lists are not refused by the
            // serializer's size limit.
            var uiResponse = new JsonResult { Data = JsonConvert.SerializeObject(transformDropdownList), MaxJsonLength = Int32.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
            return uiResponse;
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [AuthorizeRoles(new[] { "Admin", "BankAuditor" })]
        public ActionResult GetUsers(string searchTxt)
        {
            // Bank scoping here follows the same rule as GetMerchants; only the lookup entity
            // differs.
            long? bankId = null;
            if (CurrentUser.UserType == SystemUserType.BankAuditor)
            {
                bankId = CurrentUser.Profile.BankId ?? 0;
            }
            var response = LookupManagementHelper.Instance.GetLookupWithSerach(LookupEntitiesWithSearch.BankMerchantUsersRequest, bankId, true, false, "Select...", searchString: searchTxt);
            var lst = response.Select(x => new SelectListItem { Text = x.DisplayName, Value = x.Value.ToString() }).ToList();
            var transformDropdownList = new { IsSuccess = true, DropdownList = lst };
            var uiResponse = new JsonResult { Data = JsonConvert.SerializeObject(transformDropdownList), MaxJsonLength = Int32.MaxValue, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
            return uiResponse;
        }

        #endregion

         #endregion

        #region Private Method

        /// <summary>
        /// The method is used to wrap the duration.
        /// </summary>
        /// <param name="maxDate"></param>
        /// <param name="minDate"></param>
        /// <returns></returns>
        private string WrapDuration(DateTime maxDate, DateTime minDate)
        {
            // Durations up to 60 seconds read "1 minute". Under an hour gives whole minutes, so
            // 125 seconds gives "2minutes.". From 60 to 119 minutes gives "1 hour". Under a day
            // gives whole hours, so 5.5 hours gives "5 hours.". From 24 to 47 hours gives "1
            // day.", and beyond that whole days, so 73 hours gives "3days.". A negative span lands
            // in the first branch.
            TimeSpan Duration = maxDate - minDate;

            if (Duration.TotalSeconds <= 60)
                return "1 minute";
            else if (Duration.TotalMinutes < 60)
                return Math.Floor(Duration.TotalMinutes) + "minutes.";
            else if (Duration.TotalMinutes < 120)
                return "1 hour";
            else if (Duration.TotalHours < 24)
                return Math.Floor(Duration.TotalHours) + " hours.";
            else if (Duration.TotalHours < 48)
                return "1 day.";
            else return Math.Floor(Duration.TotalDays) + "days.";
        }

        public ActionResult AuditDetails(string sessionId, string userName, DateTime minActionDate, DateTime? maxActionDate, bool isForExport = false)
        {
            Func<FetchAuditLogReq, FetchAuditLogRes> fetchFunction = LogManagementHelper.Instance.FetchAuditActions;
            // The upper bound is widened by ten seconds, so 12:00:00 becomes 12:00:10. A null
            // maximum stays null.
            var request = new FetchAuditLogReq { AuditSessionId = sessionId, RequestorRoleType = CurrentUser.UserType.ToString(), MinActionDate = minActionDate, MaxActionDate = maxActionDate == null ? (DateTime?)null : maxActionDate.Value.AddSeconds(10), UserName = userName };
            var response = SecureExecute<FetchAuditLogReq, FetchAuditLogRes>(fetchFunction, request);
            var model = new AuditActionViewModel();
            if (response != null)
            {
                model.AuditActions = response.AuditActionLogs;
                // Data access is checked against the bank the service reports for the session's
                // user, and only when actions came back. An empty result skips the check.
                if (model.AuditActions.Any())
                {
                    CheckDataAuth(response.UserBankId, null, null, null);
                }
                model.UserName = userName;
                model.MinActionDate = minActionDate;
                // There is no paging here: ItemsCount is the full list size, and CurrentPage is
                // whatever a new model holds.
                model.ItemsCount = response.AuditActionLogs.Count;
                model.CurrentPage = model.grid_page;
                model.UserBankId = response.UserBankId ?? 0;
                model.SessionId = sessionId;
            }

            // Actions are flattened into report rows, one per changed field, for the CSV export;
            // the view uses the model above instead.
            List<AuditActionReportViewModel> lstAuditActionViewModel = new List<AuditActionReportViewModel>();
            AuditActionReportViewModel auditActionViewModel = null;
            List<DataAudit> reportDataResult = new List<DataAudit>();

            // A null response or a null action list leaves nothing to walk, so the export then
            // holds only the header.
            foreach (var variable in response != null && response.AuditActionLogs != null ? response.AuditActionLogs : new List<AuditactionLog>())
            {
                auditActionViewModel = new AuditActionReportViewModel();
                auditActionViewModel.AuditLogId = variable.Id.ToString();
                auditActionViewModel.SessionAuditId = variable.AuditId.ToString();
                auditActionViewModel.ActionDate = variable.ActionDate.ToString();
                auditActionViewModel.ActionName = variable.ActionName;
                auditActionViewModel.ActionDetails = variable.ActionValue;

                // Only actions with serialized changes and both an ActionType and an OperationType
                // are expanded; the rest get one row with empty Details.
                if (!string.IsNullOrWhiteSpace(variable.OldDataUpdateSerialized) && variable.ActionType != null && variable.OperationType != null)
                {
                    // The stored JSON is an array of DataAudit. Its first entry shares a row with
                    // the action's own columns, and an empty array adds no row for the action at
                    // all.
                    reportDataResult = JsonConvert.DeserializeObject<List<DataAudit>>(variable.OldDataUpdateSerialized);
                    if (reportDataResult.Any())
                    {
                        var singleData = reportDataResult.First();
                        // Add, ComponentEnable and ComponentDisable use MessageForAdd with the new
                        // value only. Every other action type uses DefaultMessage with the old and
                        // new values. HTML tags are stripped from both values.
                        auditActionViewModel.Details = (int)variable.ActionType == (int)PipelineActions.Add || (int)variable.ActionType == (int)PipelineActions.ComponentEnable || (int)variable.ActionType == (int)PipelineActions.ComponentDisable
                            ? string.Format(Common.Constants.AuditDetailsConstants.MessageForAdd, singleData.FieldName, singleData.FieldNewValue.RemoveHtmlTags())
                            : string.Format(Common.Constants.AuditDetailsConstants.DefaultMessage, singleData.FieldName, singleData.FieldOldValue.RemoveHtmlTags(), singleData.FieldNewValue.RemoveHtmlTags());

                        lstAuditActionViewModel.Add(auditActionViewModel);
                        // Each further change becomes a row whose identifying columns are blank,
                        // so in the CSV it sits under its parent. Three changed fields give one
                        // full row plus two rows that carry only Details.
                        if (reportDataResult.Count > 1)
                        {
                            foreach (var singleDataTemp in reportDataResult.Skip(1))
                            {
                                auditActionViewModel = new AuditActionReportViewModel
                                {
                                    AuditLogId = string.Empty,
                                    ActionDate = string.Empty,
                                    ActionName = string.Empty,
                                    ActionDetails = string.Empty,
                                    SessionAuditId = string.Empty,
                                    Details = (int)variable.ActionType == (int)PipelineActions.Add || (int)variable.ActionType == (int)PipelineActions.ComponentEnable || (int)variable.ActionType == (int)PipelineActions.ComponentDisable
                                        ? string.Format(Common.Constants.AuditDetailsConstants.MessageForAdd, singleDataTemp.FieldName, singleDataTemp.FieldNewValue.RemoveHtmlTags())
                                        : string.Format(Common.Constants.AuditDetailsConstants.DefaultMessage, singleDataTemp.FieldName, singleDataTemp.FieldOldValue.RemoveHtmlTags(), singleDataTemp.FieldNewValue.RemoveHtmlTags())
                                };
                                lstAuditActionViewModel.Add(auditActionViewModel);
                            }
                        }
                    }
                }
                else
                {
                    auditActionViewModel.Details = string.Empty;
                    lstAuditActionViewModel.Add(auditActionViewModel);
                }


            }
            // The view needs only the model, so the flattened rows matter only to the export path.
            if (!isForExport)
                return View(model);

            var datacsv = new StringBuilder();
            // The header has six columns, matching the order of the format string below.
            datacsv.AppendLine(string.Format("{0}", "AuditLogId,SessionAuditId,ActionDate,ActionName,ActionDetails,Details"));
            if (lstAuditActionViewModel.Any())
            {
                if (lstAuditActionViewModel.ToList().Count > 0)
                {
                    int number = 0;
                    foreach (var row in lstAuditActionViewModel)
                    {
                        number = number + 1;
                        // The three text columns pass through UnicodeSpecialCharacters; the ids
                        // and the date are written as they are.
                        datacsv.AppendLine(string.Format("{0},{1},{2},{3},{4},{5}",
                            row.AuditLogId,
                            row.SessionAuditId,
                            row.ActionDate,
                            row.ActionName.UnicodeSpecialCharacters(),
                            row.ActionDetails.UnicodeSpecialCharacters(),
                            row.Details.UnicodeSpecialCharacters()
                            ));
                    }
                }
            }

            // GetBytes does not emit a preamble on its own, so the BOM comes from the U+FEFF
            // character added at the front. It is encoded as EF BB BF. The second constructor flag
            // makes invalid characters, such as lone surrogates, throw instead of being replaced.
            var cd = new System.Text.UTF8Encoding(true, true);
            var filebytedata = cd.GetBytes(System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble()) + datacsv.AddUnicodeDisclaimer(false));
            // Every export from this action gets the same fixed download name.
            return File(filebytedata, "text/csv; charset=UTF-8", "Session Audit log Details.csv");

        }
        #endregion
        /// <summary>
        ///     The index.
        /// </summary>
        /// <returns>
        ///     The <see cref="ActionResult" />.
        /// </returns>
        public ActionResult Index()
        {
            // The bare area URL goes to the session audit search.
            return RedirectToAction("AuditLog");
        }

        /// <summary>
        ///     The AuditRecords
        /// </summary>
        /// <returns>
        ///     The <see cref="ActionResult" />.
        /// </returns>
        public ActionResult AuditRecords()
        {
            return View();
        }
        public ActionResult DataChangeDetails(int auditLogId, string sessionId, bool isExport = false)
        {
            var model = new DataChangedViewModel();
            model.DataResult = new List<DataAudit>();
            // One action is looked up by both its log id and its session id.
            var request = new FetchAuditLogReq { RequestorRoleType = CurrentUser.UserType.ToString(), AuditLogId = auditLogId, AuditSessionId = sessionId, };
            var response = SecureExecute<FetchAuditLogReq, FetchAuditLogRes>(LogManagementHelper.Instance.FetchAuditActions, request);
            if (response != null && response.AuditActionLogs != null && response.AuditActionLogs.Any())
            {
                // Only the first returned action is used. Access is checked against that action's
                // own BankId before any of its data reaches the model.
                var action = response.AuditActionLogs.First();
                CheckDataAuth(action.BankId, null, null, null);
                var lstResult = new List<DataAudit>();
                // Empty serialized data leaves an empty change list, so the view shows no rows and
                // the export holds only the header.
                if (!string.IsNullOrWhiteSpace(action.OldDataUpdateSerialized))
                {
                    lstResult = JsonConvert.DeserializeObject<List<DataAudit>>(action.OldDataUpdateSerialized);
                }

                model.AuditId = action.AuditId;
                model.ActionValue = action.ActionValue;
                model.DataResult = lstResult;
                model.ActionType = action.ActionType;
                model.OperationType = action.OperationType;
                model.AuditLogId = action.Id;
                model.SessionId = sessionId;
            }
            // The normal view is a partial, loaded into the page that calls it.
            if (!isExport)
            {
                return PartialView(model);
            }

            List<string> lstResultString = new List<string>();
            foreach (var singleData in model.DataResult)
            {

                // The message rule matches AuditDetails, but GetValueOrDefault turns a null
                // ActionType into 0, which then takes the DefaultMessage branch unless 0 is one of
                // the three listed values.
                lstResultString.Add(model.ActionType.GetValueOrDefault() == (int)PipelineActions.Add || model.ActionType.GetValueOrDefault() == (int)PipelineActions.ComponentEnable || model.ActionType.GetValueOrDefault() == (int)PipelineActions.ComponentDisable
                    ? string.Format(Common.Constants.AuditDetailsConstants.MessageForAdd, singleData.FieldName, singleData.FieldNewValue.RemoveHtmlTags())
                    : string.Format(Common.Constants.AuditDetailsConstants.DefaultMessage, singleData.FieldName, singleData.FieldOldValue.RemoveHtmlTags(), singleData.FieldNewValue.RemoveHtmlTags()));
            }

            var datacsv = new StringBuilder();
            // These six columns differ from AuditDetails' header: operation and action type names
            // replace the date and action name.
            datacsv.AppendLine(string.Format("{0}", "AuditLogId,SessionAuditId,ActionDetails,OperationType,ActionType,Details"));
            // With no changes, and also when no action was found, only the header line is written.
            if (lstResultString.Any())
            {
                // Enum integers are written out as their names. Commas inside the first message
                // become dashes so they cannot split columns, so "a, b" is written as "a- b".
                datacsv.AppendLine(string.Format("{0},{1},{2},{3},{4},{5}",
                            model.AuditLogId.ToString(),
                            model.AuditId.ToString(),
                            model.ActionValue.UnicodeSpecialCharacters(),
                            ((PipelineOperations)model.OperationType.Value).ToString(),
                            ((PipelineActions)model.ActionType.Value).ToString(),
                            lstResultString.First().Replace(',', '-')
                            ));
                if (lstResultString.Count > 1)
                {
                    foreach (var row in lstResultString.Skip(1))
                    {
                        // Later changes fill only the sixth column, after five empty fields, with
                        // the same comma replacement.
                        datacsv.AppendLine(string.Format(",,,,,{0}", row.Replace(',', '-')));
                    }
                }
            }

            var cd = new System.Text.UTF8Encoding(true, true);
            // The BOM is built as in AuditDetails; only the flag passed to AddUnicodeDisclaimer
            // differs, true here against false there.
            var filebytedata = cd.GetBytes(System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble()) + datacsv.AddUnicodeDisclaimer(true));
            // The download name carries the log id, so id 42 gives "Audit Log Id42.csv".
            return File(filebytedata, "text/csv; charset=UTF-8", string.Format("Audit Log Id{0}.csv", model.AuditLogId.ToString()));
        }
    }
}
