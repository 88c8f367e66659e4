/*
 * Drives the Cube server's Terminal endpoints over HTTP the way the portal's pages do, and checks
 * the results both in the JSON answers and directly through the database helpers. Deploy stores a
 * merchant through MerchantDBHelper, then deploys a terminal to it and returns the node ID that
 * later calls use. Each test signs in as admin first, because every /Terminal/ request carries
 * that user's ID as CurrentUserId. One test follows a deployed terminal to its POS sign-in. The
 * other takes a new template through assignment, parameter and file edits, and the configuration
 * history those edits leave.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Common.DbPropertyLayer;
using Newtonsoft.Json.Linq;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using Framework.Definitions;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Terminals deployed, templated and configured through the started CubeServer's Terminal service (as the portal's
    /// pages call it), and a deployed terminal signing in as a POS does (Cube/TerminalLogin).
    /// </summary>
    public class TerminalManagementTests
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// The server's port comes from CUBE_PORT when it is set, otherwise 8081, always on the
        /// loopback address.
        /// </summary>
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        private static readonly Random Random = new Random();

        /// <summary>
        /// Serialises the anonymous request to JSON, posts it synchronously by blocking on Result,
        /// and parses whatever body comes back as a JObject; a body that is not JSON makes
        /// JObject.Parse throw, which fails the test.
        /// </summary>
        private static JObject Post(string path, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            return JObject.Parse(Client.PostAsync(CubeServer + path, body).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Signs in as the admin account and returns its UserId, which later requests send as
        /// CurrentUserId.
        /// </summary>
        private static int AdminUserId() => (int)Post("/User/UserLogin", new { UserName = "admin", Password = "Solranex#Admin2024" })["UserId"];

        /// <summary>A merchant (the merchants' pages are another job's) and a new terminal deployed to it.</summary>
        private static (JObject Deployed, Merchant Merchant, decimal TerminalId, string AcquirerTerminalId) Deploy(int userId)
        {
            // Random.Next excludes its upper bound, so the suffix has six digits, from 100000 to
            // 999998, and every derived ID is built from it; for 123456 the merchant ID is
            // 8100123456, the terminal ID 80123456 and the acquirer ID AT123456.
            var suffix = Random.Next(100000, 999999);
            var merchant = new Merchant { MerchantId = 8100000000 + suffix, MerchantName = "Kiosk " + suffix, IsTerminalsActive = true, CreationDate = DateTime.Now };
            // Saved before the deployment because the request sends merchant.MerchantRefId as the
            // primary merchant.
            MerchantDBHelper.SaveMerchant(merchant);
            var terminalId = 80000000m + suffix;
            var acquirerTerminalId = "AT" + suffix;
            var deployed = Post("/Terminal/DeployTerminal", new
            {
                CurrentUserId = userId, PrimaryMerchantRefId = merchant.MerchantRefId, FullName = "Cashier " + suffix, Phone = "0100" + suffix,
                Terminal = new { TerminalId = terminalId, Name = "Till " + suffix, TerminalTypeId = 101, AcquirerTerminalId = acquirerTerminalId }
            });
            return (deployed, merchant, terminalId, acquirerTerminalId);
        }

        [Fact]
        public void A_deployed_terminal_signs_in_with_its_merchant_and_configuration_and_its_acquirer_terminal_id_is_not_taken_twice()
        {
            var userId = AdminUserId();
            var (deployed, merchant, terminalId, acquirerTerminalId) = Deploy(userId);
            Assert.Equal((int)SuccessEnum.Success, (int)deployed["Success"]);
            var nodeId = (int)deployed["NodeId"];
            // ToString("0") drops decimal places, so 80123456m compares as the text 80123456,
            // which the deployment answers as the terminal's user name.
            Assert.Equal(terminalId.ToString("0"), (string)deployed["TerminalUserName"]);
            Assert.Contains("<SD PID=\"TerminalID\">" + terminalId.ToString("0") + "</SD>", (string)deployed["ConfigurationContent"]);

            // The second deployment uses a different terminal ID, one million higher, but the same
            // acquirer terminal ID, so only that collision can cause the refusal.
            var again = Post("/Terminal/DeployTerminal", new
            {
                CurrentUserId = userId, PrimaryMerchantRefId = merchant.MerchantRefId,
                Terminal = new { TerminalId = terminalId + 1000000, TerminalTypeId = 101, AcquirerTerminalId = acquirerTerminalId }
            });
            Assert.Equal((int)SuccessEnum.Failure, (int)again["Success"]);
            Assert.Contains("acquirer terminal ID is already used", (string)again["Errors"][0]);

            // The PIN goes to the user by SMS: the test sets its own.
            var membership = WebPagesMembershipDBHelper.GetMembershipByUserName((string)deployed["TerminalUserName"]);
            membership.Password = PasswordHash.HashPassword("2468");
            WebPagesMembershipDBHelper.UpdateMembership(membership);
            // nodeID is sent as a string, and ConfigVer "0" is the version the terminal reports
            // holding.
            var login = Post("/Cube/TerminalLogin", new { nodeID = nodeId.ToString(), UserId = (string)deployed["TerminalUserName"], Password = "2468", ConfigVer = "0" });
            Assert.Equal("00", (string)login["RespCode"]);
            // Assert.Single requires exactly one merchant in the answer, and it must be the one
            // the terminal was deployed to.
            Assert.Equal(merchant.MerchantId.ToString("0"), (string)Assert.Single(login["Merchants"])["MerchantId"]);
            // Value throws if the deployment left the terminal without a configuration profile, so
            // this line also checks that a profile was assigned.
            var profileId = TerminalDBHelper.GetTerminal(nodeId).ConfigurationProfile_Id.Value;
            Assert.Equal(ConfigurationProfilesDBHelper.GetConfigurationProfile(profileId).ConfigurationVersion, (string)login["ConfigVer"]);

            // A node ID that was never deployed is answered with 05.
            var unknown = Post("/Cube/TerminalLogin", new { nodeID = "999999999", UserId = "x", Password = "x", ConfigVer = "0" });
            Assert.Equal("05", (string)unknown["RespCode"]);
        }

        [Fact]
        public void A_template_assigned_to_a_terminal_gives_it_its_configuration_whose_changes_the_history_lists()
        {
            var userId = AdminUserId();
            var name = "Template " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal((int)SuccessEnum.Success, (int)Post("/Terminal/SaveTerminalTemplate", new { CurrentUserId = userId, Template = new { TemplateName = name, TerminalType_Id = 101 } })["Success"]);
            // The name differs from the saved one only in case, so the refusal shows that template
            // names are compared without regard to case.
            var twice = Post("/Terminal/SaveTerminalTemplate", new { CurrentUserId = userId, Template = new { TemplateName = name.ToUpperInvariant(), TerminalType_Id = 101 } });
            Assert.Equal("A template of this name already exists", (string)twice["Errors"][0]);
            // DisplayLength int.MaxValue keeps the search from paging the new template out; Single
            // fails if the name matches no template or more than one.
            var template = Post("/Terminal/SearchTerminalTemplate", new { CurrentUserId = userId, TerminalTypeId = 101, DisplayLength = int.MaxValue })["TerminalTemplates"]
                .Single(t => (string)t["TemplateName"] == name);

            var nodeId = (int)Deploy(userId).Deployed["NodeId"];
            Assert.Equal((int)SuccessEnum.Success, (int)Post("/Terminal/AssignTerminalsToTemplate", new { CurrentUserId = userId, TemplateId = (int)template["Id"], AssignedTerminals = new[] { nodeId }, IsUpdateNow = true })["Success"]);
            var terminal = TerminalDBHelper.GetTerminal(nodeId);
            Assert.Equal((int)template["Id"], terminal.TerminalTemplateId);
            // Searching this template with IsUpdated false must return exactly the terminal just
            // assigned.
            var state = Post("/Terminal/SearchUpdateTerminalState", new { CurrentUserId = userId, TerminalTemplateId = (int)template["Id"], IsUpdated = false, DisplayLength = 10 });
            Assert.Equal(nodeId, (int)Assert.Single(state["Terminals"])["NodeId"]);

            var profileId = terminal.ConfigurationProfile_Id.Value;
            var tabs = Post("/Terminal/BuildConfigurationProfile", new { CurrentUserId = userId, ConfigProfileId = profileId })["TabParameterList"];
            var header = tabs[0]["Parameters"].Single(p => (string)p["Name"] == "ReceiptHeader");
            // The form mimics the posted page: each parameter field is named p_ plus its
            // RefrenceId, so a parameter with id 17 would be sent as p_17, next to the profile and
            // node IDs as strings.
            var form = new JObject { ["ConfigurationProfileId"] = profileId.ToString(), ["TerminalId"] = nodeId.ToString(), ["p_" + header["RefrenceId"]] = "NEW HEADER" };
            // FormData travels as one JSON string inside the request, not as a nested object.
            var saved = Post("/Terminal/SaveConfigurationProfile", new { CurrentUserId = userId, UserName = "admin", IsUpdateNow = true, FormData = form.ToString() });
            Assert.Contains("PName=\"ReceiptHeader\">NEW HEADER<", (string)saved["ConfigurationContent"]);

            // A file sent without an ID is added; the answer to this call is not checked.
            Post("/Terminal/SaveTerminalFile", new { CurrentUserId = userId, ConfigurationProfileId = profileId, NodeId = nodeId, Files = new[] { new { FileName = "keys.dat", FileContent = new byte[] { 1, 2 } } } });
            // The saved file is read back from the second tab's first file, to get the ID that
            // makes the next call an edit rather than another addition.
            var fileId = (int)Post("/Terminal/BuildConfigurationProfile", new { CurrentUserId = userId, ConfigProfileId = profileId })["TabParameterList"][1]["Files"][0]["ID"];
            var edited = Post("/Terminal/SaveTerminalFile", new { CurrentUserId = userId, ConfigurationProfileId = profileId, NodeId = nodeId, Files = new[] { new { ID = fileId, FileName = "keys.dat", FileContent = new byte[] { 3 } } } });
            // The single byte 3 appears in the configuration as the two hex digits 03.
            Assert.Contains("<COL ID=\"1\">03</COL>", (string)edited["ConfigurationContent"]);

            var history = Post("/Terminal/SearchConfigHistory", new { CurrentUserId = userId, ConfigurationProfileId = profileId, DisplayLength = 10 })["ChangeActions"];
            // History is listed newest first: the file edit, then the file addition, then the
            // header change.
            Assert.Equal(new[] { "File changed", "File added", "Parameter changed" }, history.Select(h => (string)h["ActionName"]));
            Assert.Equal("NEW HEADER", (string)history[2]["NewValue"]);
            // A file change records its new value as the byte count and the hex content, here 1
            // bytes: 03.
            Assert.Equal("1 bytes: 03", (string)history[0]["NewValue"]);
        }
    }
}
