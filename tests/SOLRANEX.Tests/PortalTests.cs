/*
 * Drives the running Portal as a browser would. Each NewBrowser is its own cookie session, and
 * SignIn scrapes the login page's anti-forgery token before posting the user name and password.
 * The tests judge a sign-in by where redirects end: a refused sign-in falls back to Account/Login,
 * the administrator stays on the Banks page, and a bank user registered through the Users page and
 * given a password through the CubeServer lands on /Merchant. Portal, NewBrowser and SignIn are
 * internal and are reused by PortalTransactionsTests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The started Portal (start.sh, port PORTAL_PORT of settings.env) signing in through the CubeServer and showing the
    /// Banks page to the seeded administrator, and a bank user his bank's dashboard.
    /// </summary>
    public class PortalTests
    {
        /// <summary>
        /// The port is taken from PORTAL_PORT, else 8080.
        /// </summary>
        internal static readonly string Portal = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORTAL_PORT") ?? "8080");

        /// <summary>
        /// Each client gets its own CookieContainer, so the sign-in cookie of one user never
        /// reaches another client's requests.
        /// </summary>
        internal static HttpClient NewBrowser() =>
            new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(2) };

        internal static string SignIn(HttpClient browser, string password, string userName = "admin")
        {
            var page = browser.GetStringAsync(Portal + "/Account/Login").Result;
            // The pattern expects name, type and value in that order. With no match, the token is
            // empty and the form is posted without a usable one.
            var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = token, ["UserName"] = userName, ["Password"] = password
            });
            // Redirects are followed, so this returns the final page: the landing page after a
            // good sign-in, or the login page with its error message after a refused one.
            return browser.PostAsync(Portal + "/Account/Login", form).Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void A_wrong_password_is_refused_with_its_message_and_the_admin_reaches_the_Banks_page()
        {
            var refused = NewBrowser();
            Assert.Contains("Invalid user name or password", SignIn(refused, "not-the-password"));
            // HttpClient follows the redirect, so RequestUri is the address the request ended at.
            // A session that failed to sign in is sent from Banks to Account/Login.
            Assert.Contains("Account/Login", refused.GetAsync(Portal + "/BankManagement/Banks").Result.RequestMessage.RequestUri.ToString());

            var admin = NewBrowser();
            SignIn(admin, "Solranex#Admin2024");
            var banks = admin.GetAsync(Portal + "/BankManagement/Banks").Result;
            Assert.Equal(HttpStatusCode.OK, banks.StatusCode);
            // Still on the Banks page after any redirects, meaning the admin was not sent back to
            // sign in.
            Assert.Contains("/BankManagement/Banks", banks.RequestMessage.RequestUri.ToString());
            Assert.Contains("Bank short name", banks.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void A_bank_user_registered_on_the_Users_page_signs_in_to_the_bank_dashboard()
        {
            // A random six-digit suffix gives each run a new user name, for example bu123456.
            var userName = "bu" + new Random().Next(100000, 999999);
            var bankId = Convert.ToInt64(ApprovalPipelineTests.Scalar("SELECT Id FROM Bank WHERE Code = 'DEMO'"));
            var admin = NewBrowser();
            SignIn(admin, "Solranex#Admin2024");
            // The register page is fetched first for its anti-forgery token.
            var register = admin.GetStringAsync(Portal + "/UserManagement/User/Register").Result;
            // The response to this post is not checked; whether the user was registered shows in
            // the UserProfile lookup that follows.
            admin.PostAsync(Portal + "/UserManagement/User/Register", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = Regex.Match(register, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value,
                ["UserRole"] = "BankUser", ["UserName"] = userName, ["FullName"] = "Bank User", ["BankId"] = bankId.ToString(), ["NotificationId"] = "0"
            })).Wait();
            var userId = ApprovalPipelineTests.Scalar($"SELECT UserId FROM UserProfile WHERE UserName = '{userName}'");
            // The CubeServer sets the new user's password, acting as user 1, so the bank user can
            // sign in with it.
            CubeServerTests.Post("/User/ResetPassword", new { CurrentUserId = 1, UserId = userId, NewPassword = "Bank#Pass1", ConfirmPassword = "Bank#Pass1" });

            var bankUser = NewBrowser();
            SignIn(bankUser, "Bank#Pass1", userName);
            var landing = bankUser.GetAsync(Portal + "/").Result;
            Assert.Equal(HttpStatusCode.OK, landing.StatusCode);
            // For a bank user, the root address redirects to /Merchant.
            Assert.Equal("/Merchant", landing.RequestMessage.RequestUri.AbsolutePath);
            // The expected figure is counted from the database with the same bank and not-deleted
            // filter: 7 such merchants must show as <td id="merchants">7</td>.
            var merchants = ApprovalPipelineTests.Scalar($"SELECT count(*) FROM Merchant WHERE BankId = {bankId} AND NOT IsDeleted");
            Assert.Contains($"<td id=\"merchants\">{merchants}</td>", landing.Content.ReadAsStringAsync().Result);
        }
    }
}
