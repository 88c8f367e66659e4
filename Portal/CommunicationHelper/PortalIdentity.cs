/*
 * Fills a request's identity fields from the current thread and web request. The language comes
 * from the UI culture even without an HttpContext, and the client IP needs an HttpContext. The
 * user, bank, session and audit ids need an authenticated claims principal. Each field is set only
 * while it is still null, so values a caller already set are kept.
 */
using System.Globalization;
using System.Security.Claims;
using System.Threading;
using System.Web;
using CTMS.Constants;
using Framework.Definitions;
using Portal.Models;

namespace CommunicationHelper
{
    /// <summary>Puts the signed-in user's identity (the claims of CTMSCliamTypes) in a request's RequestBase fields.</summary>
    public static class PortalIdentity
    {
        public static void Stamp(RequestBase request)
        {
            var context = HttpContext.Current;
            // For example, a UI culture of en-US gives "en".
            if (request.RequestLanguage == null)
                request.RequestLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            if (context == null)
                return;
            if (request.RequestIp == null)
                request.RequestIp = context.Request.UserHostAddress;

            if (!(context.User is ClaimsPrincipal principal) || principal.Identity == null || !principal.Identity.IsAuthenticated)
                return;
            var user = new SystemUserModel(principal);
            // Skipped when the profile is missing; BankId then stays null through the ?. operator.
            if (request.CurrentUserId == null && user.Profile != null)
                request.CurrentUserId = user.Profile.UserId;
            if (request.CurrentUserBankId == null)
                request.CurrentUserBankId = user.Profile?.BankId;
            if (request.SessionId == null)
                request.SessionId = principal.FindFirst(CTMSCliamTypes.SessionId)?.Value;
            if (request.AuditLogSessionId == null)
                request.AuditLogSessionId = principal.FindFirst(CTMSCliamTypes.AuditId)?.Value;
        }
    }
}
