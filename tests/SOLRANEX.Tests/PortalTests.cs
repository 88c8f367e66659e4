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
    /// Banks page to the seeded administrator.
    /// </summary>
    public class PortalTests
    {
        internal static readonly string Portal = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORTAL_PORT") ?? "8080");

        internal static HttpClient NewBrowser() =>
            new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(2) };

        internal static string SignIn(HttpClient browser, string password, string userName = "admin")
        {
            var page = browser.GetStringAsync(Portal + "/Account/Login").Result;
            var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = token, ["UserName"] = userName, ["Password"] = password
            });
            return browser.PostAsync(Portal + "/Account/Login", form).Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void A_wrong_password_is_refused_with_its_message_and_the_admin_reaches_the_Banks_page()
        {
            var refused = NewBrowser();
            Assert.Contains("Invalid user name or password", SignIn(refused, "not-the-password"));
            Assert.Contains("Account/Login", refused.GetAsync(Portal + "/BankManagement/Banks").Result.RequestMessage.RequestUri.ToString());

            var admin = NewBrowser();
            SignIn(admin, "Solranex#Admin2024");
            var banks = admin.GetAsync(Portal + "/BankManagement/Banks").Result;
            Assert.Equal(HttpStatusCode.OK, banks.StatusCode);
            Assert.Contains("/BankManagement/Banks", banks.RequestMessage.RequestUri.ToString());
            Assert.Contains("Bank short name", banks.Content.ReadAsStringAsync().Result);
        }
    }
}
