using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Web;
using System.Web.Security;
using Common.DbPropertyLayer;
using CTMS.Constants;
using Newtonsoft.Json;

namespace Portal
{
    /// <summary>
    /// The forms cookie of a signed-in user: its ticket carries the claims of CTMSCliamTypes (profile, role, session,
    /// whether his merchant is an aggregator, his bank currency's digits) that SystemUserModel reads; Read rebuilds them on each
    /// request.
    /// </summary>
    public static class SignInCookie
    {
        private const string AuthenticationType = "ApplicationCookie";

        public static void Write(HttpContextBase context, UserProfile user, string sessionId)
        {
            var claims = new List<KeyValuePair<string, string>>
            {
                Pair(ClaimTypes.NameIdentifier, user.UserId.ToString()),
                Pair(CTMSCliamTypes.IdentityProvider, CTMSCliamTypes.ASPNETIdentity),
                Pair(ClaimTypes.Name, user.UserName),
                Pair(ClaimTypes.Role, user.UserType),
                Pair(CTMSCliamTypes.UserId, user.UserId.ToString()),
                Pair(CTMSCliamTypes.Profile, JsonConvert.SerializeObject(user)),
                Pair(CTMSCliamTypes.SessionId, sessionId),
                Pair(CTMSCliamTypes.AuditId, sessionId),
                Pair(CTMSCliamTypes.LoginDateTime, DateTime.Now.ToString("o"))
            };
            Merchant merchant = null;
            if (user.MerchantRefId.HasValue)
            {
                claims.Add(Pair(CTMSCliamTypes.MerchantRefID, user.MerchantRefId.Value.ToString()));
                // A merchant's users may send its requests to pay in bulk when the merchant may (IsR2PBulk).
                merchant = CommunicationHelper.MerchantManagementHelper.Instance.GetMerchant(
                    new Common.Message.MerchantMessages.FetchMerchantReq { MerchantRefId = user.MerchantRefId.Value, CurrentUserId = user.UserId, SessionId = sessionId })?.Merchant;
                claims.Add(Pair(CTMSCliamTypes.IsBulkR2P, (merchant != null && merchant.IsR2PBulk).ToString()));
                // The users of an aggregator see the movements of its merchants (IsAggregator).
                if (merchant != null && merchant.IsAggregator)
                    claims.Add(Pair(CTMSCliamTypes.IsAggregator, bool.TrueString));
            }
            // The digits of the user's bank's default currency (BankCurrency), which Transaction/FetchFees answers.
            var fees = CommunicationHelper.TransactionManagementHelper.Instance.FetchFees(new Common.Message.TransactionMessages.FetchFeesReq
                { BankId = user.BankId ?? merchant?.BankId, CurrentUserId = user.UserId, SessionId = sessionId });
            if (fees != null && fees.Success == Framework.Definitions.SuccessEnum.Success)
                claims.Add(Pair(CTMSCliamTypes.BankCurrency, fees.DecimalFraction.ToString()));

            var ticket = new FormsAuthenticationTicket(1, user.UserName, DateTime.Now,
                DateTime.Now.Add(FormsAuthentication.Timeout), false,
                JsonConvert.SerializeObject(claims.Where(c => c.Value != null).ToDictionary(c => c.Key, c => c.Value)));
            var cookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket))
            {
                HttpOnly = true,
                Secure = FormsAuthentication.RequireSSL,
                Path = FormsAuthentication.FormsCookiePath
            };
            context.Response.Cookies.Add(cookie);
        }

        /// <summary>The claims identity of the request's forms ticket, or null when nobody is signed in.</summary>
        public static ClaimsIdentity Read(HttpContext context)
        {
            // The ticket is read from the cookie itself: Mono's FormsIdentity does not hand it on reliably.
            var cookie = context.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (context.User?.Identity == null || !context.User.Identity.IsAuthenticated || string.IsNullOrEmpty(cookie?.Value))
                return null;
            Dictionary<string, string> claims;
            try
            {
                var ticket = FormsAuthentication.Decrypt(cookie.Value);
                if (ticket == null || ticket.Expired || string.IsNullOrEmpty(ticket.UserData))
                    return null;
                claims = JsonConvert.DeserializeObject<Dictionary<string, string>>(ticket.UserData);
            }
            catch (Exception)
            {
                return null;
            }
            return new ClaimsIdentity(claims.Select(c => new Claim(c.Key, c.Value)), AuthenticationType, ClaimTypes.Name, ClaimTypes.Role);
        }

        public static void Clear()
        {
            FormsAuthentication.SignOut();
        }

        private static KeyValuePair<string, string> Pair(string type, string value) => new KeyValuePair<string, string>(type, value);
    }
}
