/*
 * Two xunit tests cover application versions: one through the portal's upload form and the Cube's
 * search, the other through the Cube's save and assign endpoints and the terminals' login. Cube
 * calls go through a local JSON Post on a shared HttpClient. Portal calls go through a signed-in
 * browser from PortalTests. Each test uses a random 8-character suffix so that its versions and
 * bank can be told apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Terminals' application versions: uploaded through the started Portal, found by the Cube's search and downloaded
    /// where TerminalLogin points; assigned to terminals (stored by the test) through the Cube, whose TerminalLogin names them.
    /// </summary>
    public class AppVersionTests
    {
        /// <summary>
        /// Shared by both tests and also used for the unauthenticated download of the uploaded
        /// file.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// The Cube's port comes from CUBE_PORT and defaults to 8081.
        /// </summary>
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");

        /// <summary>
        /// Blocks on .Result; the reply is parsed as a JSON object whatever its status code.
        /// </summary>
        private static JObject Post(string path, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            return JObject.Parse(Client.PostAsync(CubeServer + path, body).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void An_upload_without_a_file_is_refused_and_an_uploaded_file_is_found_and_served_to_the_terminals()
        {
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The bank is written directly through BankDBHelper rather than through the Cube.
            var bankId = BankDBHelper.SaveBank(new Bank { Code = "V" + suffix, Name = "Version bank " + suffix, IsActive = true });
            var admin = PortalTests.NewBrowser();
            PortalTests.SignIn(admin, "Solranex#Admin2024");
            var actions = PortalTests.Portal + "/AppVersionManagement/ApplicationVersions/";
            // editID=-1 opens the empty form; it is fetched only for its antiforgery token.
            var form = admin.GetStringAsync(actions + "EditRecord?editID=-1").Result;
            var token = Regex.Match(form, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            // Posts the form as multipart, with the same version number and bank each time; the
            // file goes under "attachments" only when one is given.
            HttpResponseMessage Upload(byte[] file)
            {
                var content = new MultipartFormDataContent();
                foreach (var field in new Dictionary<string, string> { ["__RequestVerificationToken"] = token, ["AppVersion.Id"] = "0",
                             ["AppVersion.VersionNo"] = "T" + suffix, ["AppVersion.BankId"] = bankId.ToString(), ["TerminalTypeId"] = "0" })
                    content.Add(new StringContent(field.Value), field.Key);
                if (file != null)
                    content.Add(new ByteArrayContent(file), "attachments", "pos" + suffix + ".bin");
                return admin.PostAsync(actions + "SaveApplicationVersions", content).Result;
            }

            // With no file attached the save is refused, and the page shows this message.
            Assert.Contains("Please select application file to be uploaded", Upload(null).Content.ReadAsStringAsync().Result);
            var application = Encoding.ASCII.GetBytes("POS application " + suffix);
            // A successful save ends on the versions list, so the final request's path is checked
            // rather than the body.
            Assert.EndsWith("/AppVersionManagement/ApplicationVersions", Upload(application).RequestMessage.RequestUri.AbsolutePath);

            var found = Assert.Single(Post("/AppVersion/Search", new { CurrentUserId = 1, BankId = bankId, DisplayLength = 10 })["AppVersions"]);
            Assert.Equal("T" + suffix, (string)found["VersionNo"]);
            Assert.Equal("Version bank " + suffix, (string)found["BankName"]);
            // The stored ApplicationFile name, read under the portal's /TerminalsApplications/
            // path, must return exactly the uploaded bytes.
            Assert.Equal(application, Client.GetByteArrayAsync(PortalTests.Portal + "/TerminalsApplications/" + (string)found["ApplicationFile"]).Result);
        }

        [Fact]
        public void A_version_assigned_to_two_terminals_is_named_by_their_TerminalLogin()
        {
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The key "AppVesionId" is read with its spelling as the server returns it.
            var versionId = (int)Post("/AppVersion/Save", new
            {
                CurrentUserId = 1, AppVersion = new { VersionNo = "A" + suffix, ApplicationFile = suffix + ".bin", VersionGuid = Guid.NewGuid(), UploadDate = DateTime.Now }
            })["AppVesionId"];
            var terminals = new[] { TerminalRequestsTests.NewTerminal("Pos#Ver1"), TerminalRequestsTests.NewTerminal("Pos#Ver1") };

            // An empty terminal list is refused before any assignment is made.
            Assert.Equal("No terminals selected", (string)Post("/AppVersion/AssignAppVersionToTerminals", new { CurrentUserId = 1, AppVersionId = versionId, Terminals = new object[0] })["Errors"][0]);
            var assigned = Post("/AppVersion/AssignAppVersionToTerminals", new
            {
                CurrentUserId = 1, AppVersionId = versionId, IsUpdateNow = true, Terminals = terminals.Select(t => new { t.NodeId }).ToArray()
            });
            Assert.Equal((int)SuccessEnum.Success, (int)assigned["Success"]);

            foreach (var terminal in terminals)
            {
                // Each terminal logs in with its node id as a string, its user name and the shared
                // password.
                var login = TerminalRequestsTests.Post("TerminalLogin", new { nodeID = terminal.NodeId.ToString(), UserId = terminal.UserName, Password = "Pos#Ver1", ConfigVer = "1" });
                Assert.Equal("A" + suffix, (string)login["ApplicationVersion"]);
                Assert.Equal(suffix + ".bin", (string)login["ApplicationFile"]);
                // The login's ApplicationUrl is the path under which the portal served the file in
                // the upload test.
                Assert.Equal("/TerminalsApplications/", (string)login["ApplicationUrl"]);
            }
        }
    }
}
