/*
 * End-to-end tests that drive a running portal web app like a browser, call a separate JSON
 * service directly, and read or write the database through helper classes. SignedIn keeps a cookie
 * session through Post, which scrapes the anti-forgery token from a page before posting its form.
 * Register and NewBank create the users and banks each test needs, and Cube posts a JSON body and
 * parses the reply. Random six-digit suffixes keep names from colliding across runs against the
 * same database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Common.DbPropertyLayer;
using Newtonsoft.Json.Linq;
using SOLRANEX.DBHelper;
using Framework.Definitions;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The started Portal's users (UserManagement/User) and audit log (LogManagement/Audit), with the banks the test
    /// stores in the database; the Cube's clock-event search over the day files of PathToSaveLogs.
    /// </summary>
    public class UserManagementTests
    {
        /// <summary>
        /// The base URLs are built from PORTAL_PORT and CUBE_PORT, falling back to 8080 and 8081
        /// when these are unset.
        /// </summary>
        private static readonly string Portal = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORTAL_PORT") ?? "8080");
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        private static readonly Random Random = new Random();

        private static HttpClient SignedIn(string userName, string password)
        {
            // Each client gets its own CookieContainer, so the session cookie set at login stays
            // with that client alone.
            var browser = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(2) };
            // The page returned after login is discarded, and the signed-in state lives only in
            // the client's cookies.
            Post(browser, "/Account/Login", new Dictionary<string, string> { ["UserName"] = userName, ["Password"] = password });
            return browser;
        }

        /// <summary>Posts a form of the page (its anti-forgery token taken from the page itself); answers the page shown after.</summary>
        private static string Post(HttpClient browser, string path, Dictionary<string, string> form, string page = null)
        {
            // When a page is passed in, as UpdateUser's edit page is, its token is used and path
            // is not fetched first.
            page = page ?? browser.GetStringAsync(Portal + path).Result;
            // The pattern only matches the hidden input with its attributes in exactly this order:
            // name, type, value.
            form["__RequestVerificationToken"] = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            // Blocks on Result and returns the reply body whatever its status code.
            return browser.PostAsync(Portal + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// The returned page is checked by callers: on success it contains the ViewUsers link, and
        /// on a repeated name it contains "User name already exists".
        /// </summary>
        private static string Register(HttpClient admin, string userName, long bankId, string fullName = "Bank User") =>
            Post(admin, "/UserManagement/User/Register", new Dictionary<string, string>
            {
                ["UserRole"] = "BankUsersAdministrator", ["UserName"] = userName, ["FullName"] = fullName, ["BankId"] = bankId.ToString(),
                ["NotificationId"] = "0"
            });

        /// <summary>
        /// The code is the name with its spaces removed, so "Users A 123456" gives "UsersA123456".
        /// SaveBank's result is used as the bank id.
        /// </summary>
        private static long NewBank(string name) =>
            BankDBHelper.SaveBank(new Bank { Code = name.Replace(" ", ""), Name = name, IsActive = true });

        private static JObject Cube(string path, object request)
        {
            using (var client = new HttpClient())
            {
                // The anonymous object's property names become the JSON field names exactly as
                // declared.
                var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
                return JObject.Parse(client.PostAsync(CubeServer + path, body).Result.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void A_registered_bank_user_signs_in_sees_only_his_banks_users_and_is_refused_an_admin_page()
        {
            // Both banks and both user names share one suffix. Filtering ViewUsers by it therefore
            // matches both ua and ub, so the DoesNotContain below tests the bank restriction and
            // not the name filter.
            var suffix = Random.Next(100000, 999999).ToString();
            var bankA = NewBank("Users A " + suffix);
            var bankB = NewBank("Users B " + suffix);
            var admin = SignedIn("admin", "Solranex#Admin2024");
            Assert.Contains("/UserManagement/User/ViewUsers", Register(admin, "ua" + suffix, bankA));
            Register(admin, "ub" + suffix, bankB);
            Assert.Contains("User name already exists", Register(admin, "ua" + suffix, bankA));

            // The password the portal generated goes to the user by SMS or e-mail: the test gives him a known one.
            var userId = UserProfileDBHelper.GetUserProfileByUserName("ua" + suffix).UserId;
            // CurrentUserId 1 is the caller performing the reset. Success is compared as an int
            // against SuccessEnum.Success.
            Assert.Equal((int)SuccessEnum.Success, (int)Cube("/User/ResetPassword", new { CurrentUserId = 1, UserId = userId, NewPassword = "Bank#Pass1", ConfirmPassword = "Bank#Pass1" })["Success"]);

            var bankUser = SignedIn("ua" + suffix, "Bank#Pass1");
            var users = bankUser.GetStringAsync(Portal + "/UserManagement/User/ViewUsers?UserName=" + suffix).Result;
            Assert.Contains("ua" + suffix, users);
            Assert.DoesNotContain("ub" + suffix, users);
            // ExceptionLog counts as an admin page, so the bank user must get 403.
            Assert.Equal(HttpStatusCode.Forbidden, bankUser.GetAsync(Portal + "/LogManagement/ExceptionLog").Result.StatusCode);
        }

        [Fact]
        public void The_audit_log_lists_a_users_registration_and_the_fields_an_edit_changed()
        {
            var userName = "au" + Random.Next(100000, 999999);
            var bank = NewBank("Audit " + userName);
            var admin = SignedIn("admin", "Solranex#Admin2024");
            Register(admin, userName, bank, "Audited One");
            var userId = UserProfileDBHelper.GetUserProfileByUserName(userName).UserId;

            var edit = admin.GetStringAsync(Portal + "/UserManagement/User/EditRecord?editID=" + userId).Result;
            Post(admin, "/UserManagement/User/UpdateUser", new Dictionary<string, string>
            {
                ["Id"] = userId.ToString(), ["UserName"] = userName, ["UserRole"] = "BankUsersAdministrator", ["FullName"] = "Audited Two",
                ["BankId"] = bank.ToString(), ["NotificationId"] = "0"
            }, edit);

            var actions = (JArray)Cube("/Log/SearchAuditDetailsLog", new { CurrentUserId = 1, Destination = userName, DisplayLength = 10 })["AuditDetailsLog"];
            // Entries come back newest first, so the edit precedes the registration.
            Assert.Equal(new[] { "UpdateUser", "RegisterUser" }, actions.Select(a => (string)a["ActionName"]));
            // actions[0] is the UpdateUser entry, whose details list the changed fields.
            var page = admin.GetStringAsync(Portal + "/LogManagement/Audit/AuditDetailsLog?AuditLogId=" + actions[0]["AuditLogId"]).Result;
            // The page HTML-encodes the quotes as &#39;.
            Assert.Contains("FullName changed from &#39;Audited One&#39; to &#39;Audited Two&#39;", page);

            // A bank's user asking for another bank's sessions is answered his own bank's.
            Func<long, long, string[]> sessions = (user, bankId) => ((JArray)Cube("/Log/SearchSystemAudit", new { CurrentUserId = user, BankId = bankId, DisplayLength = 100 })["AuditLogs"])
                .Select(s => (string)s["SessionId"]).ToArray();
            Assert.NotEmpty(sessions(1, bank));
            // User userId asks for bank 1 and gets the same sessions that user 1 gets for the
            // user's own bank.
            Assert.Equal(sessions(1, bank), sessions(userId, 1));
        }

        [Fact]
        public void A_clock_event_search_over_two_days_answers_each_days_file_as_its_page()
        {
            // The search reads PathToSaveLogs/ClockedOutLOG/<yyyyMMdd>/1_ClockedOutLOG.txt.
            var folder = System.IO.Path.Combine(Framework.Manager.SysConfigurationManager.GetConfParameterValue("PathToSaveLogs"), "ClockedOutLOG");
            foreach (var day in new[] { "20010203", "20010204" })
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, day));
                // Each file holds one JSON event timed at midnight of its folder's day, written in
                // the sortable "s" format.
                System.IO.File.WriteAllText(System.IO.Path.Combine(folder, day, "1_ClockedOutLOG.txt"),
                    "{\"EventDateTime\":\"" + DateTime.ParseExact(day, "yyyyMMdd", null).ToString("s") + "\",\"EventData\":\"out on " + day + "\"}");
            }
            // The range spans both folders' days. The lambda returns the EventData of the first
            // event on the page that starts at start.
            Func<int, string> page = start => (string)Cube("/Cube/SearchSystemEventLog", new
            {
                CurrentUserId = 1, EventType = 3, DateTimeFrom = "2001-02-03T00:00:00", DateTimeTo = "2001-02-05T00:00:00", DisplayStart = start, DisplayLength = 10
            })["SystemLogs"][0]["EventData"];
            // Start 0 gives the first day's file and start 10 the second's, so each day's file is
            // one page of DisplayLength 10, even though it holds a single event.
            Assert.Equal(new[] { "out on 20010203", "out on 20010204" }, new[] { page(0), page(10) });
        }
    }
}
