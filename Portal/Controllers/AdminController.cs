/*
 * Builds the administrators' dashboard from five Cube searches. Each search asks for a single row,
 * so only its TotalCount is read. A search that SecureExecute answers with null shows a count of
 * zero instead of failing the page.
 */
using System.Web.Mvc;
using Common.Constants;
using Common.Message.AppVersionMessages;
using Common.Message.TerminalMessages;
using Common.Message.UserMessages;
using CommunicationHelper;
using Portal.Base;
using Portal.Models.AdminModels;

namespace Portal.Controllers
{
    /// <summary>
    /// The dashboard the Ralterix administrators land on (HomeController.Index): how many users (and online users),
    /// terminals, terminal templates and application versions the system holds, counted by the Cube's searches.
    /// </summary>
    [AuthorizeRoles(nameof(SystemUserType.RalterixAdmin))]
    public class AdminController : BaseController
    {
        public ActionResult Index()
        {
            var profile = CurrentUser.Profile;
            // The user and version searches send the bank id defaulted to 0 when the profile has
            // none. The terminal and template searches pass the nullable BankId as it is.
            var bankId = profile.BankId.GetValueOrDefault();
            var model = new AdminDashboard
            {
                AdminUserId = profile.UserId,
                AdminUserType = CurrentUser.UserType,
                UsersCount = SecureExecute(UserManagementHelper.Instance.DoUserSearch, new SearchUserReq { BankId = bankId, DisplayLength = 1 })?.TotalCount ?? 0,
                OnlineUsersCount = SecureExecute(UserManagementHelper.Instance.DoUserSearch, new SearchUserReq { BankId = bankId, IsOnline = true, DisplayLength = 1 })?.TotalCount ?? 0,
                TerminalCount = SecureExecute(TerminalManagementHelper.Instance.SearchTerminal, new SearchTerminalReq { BankId = profile.BankId, DisplayLength = 1 })?.TotalCount ?? 0,
                TerminalTemplateCount = SecureExecute(TerminalManagementHelper.Instance.SearchTerminalTemplate, new SearchTerminalTemplateReq { BankId = profile.BankId, DisplayLength = 1 })?.TotalCount ?? 0,
                ApplicationVersionsCount = SecureExecute(AppVersionManagementHelper.Instance.SearchAppVersion, new SearchAppVersionReq { BankId = bankId, DisplayLength = 1 })?.TotalCount ?? 0
            };
            // The five calls run one after another in the initializer. A zero in the view can mean
            // either an empty result or a call that came back null.
            return View(model);
        }
    }
}
