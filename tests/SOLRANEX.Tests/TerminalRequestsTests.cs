/*
 * Sets up a working POS terminal directly in the database, then calls the Cube endpoints as that
 * terminal would and checks the JSON answers. NewTerminal creates the rows in dependency order.
 * First comes a configuration profile, then the terminal that points to it, a merchant, and the
 * terminal–merchant link. Last are a membership account and a Terminal-type user profile bound to
 * the node. Each test builds its own terminal, so the tests share only the HTTP client and the
 * random generator.
 */
using System;
using System.Net.Http;
using System.Text;
using Common.Constants;
using Common.DbPropertyLayer;
using Newtonsoft.Json.Linq;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// A POS terminal's requests (POST /Cube/{Action}) to the started CubeServer, for a merchant, terminal and terminal user
    /// the test stores in the database.
    /// </summary>
    public class TerminalRequestsTests
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        private static readonly Random Random = new Random();

        internal static JObject Post(string action, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            // Every action is posted under /Cube/, and the call blocks on Result until the answer
            // arrives.
            var response = Client.PostAsync(CubeServer + "/Cube/" + action, body).Result;
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A terminal with its configuration profile, serving a new merchant, and a user of the terminal.</summary>
        internal static (int NodeId, Merchant Merchant, string UserName) NewTerminal(string password)
        {
            var suffix = Random.Next(100000, 999999);
            // The profile's ConfigurationVersion "1" is what the login later returns as ConfigVer.
            var profileId = ConfigurationProfilesDBHelper.SaveConfigurationProfile(new ConfigurationProfile
            {
                CreatedDate = DateTime.Now, ConfigurationVersion = "1"
            });
            // The returned node ID, not TerminalId, is what the requests and the user profile use
            // to identify the terminal.
            var nodeId = TerminalDBHelper.SaveTerminal(new Terminal
            {
                TerminalId = 70000000 + suffix, Name = "POS " + suffix, ConfigurationProfile_Id = profileId,
                Status = (int)TerminalStatus.Active, IsUpdateNow = false
            });
            var merchant = new Merchant
            {
                MerchantId = 9000000000 + suffix, MerchantName = "Shop " + suffix, IsTerminalsActive = true, CreationDate = DateTime.Now
            };
            MerchantDBHelper.SaveMerchant(merchant);
            // Made after SaveMerchant because it uses merchant.MerchantRefId from the saved
            // object.
            TerminalMerchantDBHelper.SaveTerminalMerchant(new TerminalMerchant { MerchantRefId = merchant.MerchantRefId, NodeId = nodeId, IsPrimary = true });

            var userName = "pos_" + suffix;
            // The password is stored only as its PasswordHash hash, with an empty salt, so the
            // login must verify against the hash.
            WebPagesMembershipDBHelper.InsertMembership(userName, new WebPagesMembership
            {
                CreateDate = DateTime.Now, IsConfirmed = true, Password = PasswordHash.HashPassword(password), PasswordSalt = string.Empty
            });
            // TerminalNodeId ties this user to the terminal; the login sends both the node ID and
            // the user name.
            UserProfileDBHelper.SaveUserProfile(new UserProfile
            {
                UserName = userName, FullName = "Cashier " + suffix, UserType = SystemUserType.Terminal.ToString(),
                Status = (int)UserStatus.Active, TerminalNodeId = nodeId
            });
            return (nodeId, merchant, userName);
        }

        [Fact]
        public void TerminalLogin_answers_the_terminals_merchant_with_its_open_batch_and_refuses_a_wrong_password()
        {
            var terminal = NewTerminal("Pos#Pass1");

            // A wrong password gets 01, and Merchants comes back as null rather than as an empty
            // list.
            var refused = Post("TerminalLogin", new { nodeID = terminal.NodeId.ToString(), UserId = terminal.UserName, Password = "wrong", ConfigVer = "1" });
            Assert.Equal("01", (string)refused["RespCode"]);
            Assert.Equal(JTokenType.Null, refused["Merchants"].Type);

            var login = Post("TerminalLogin", new { nodeID = terminal.NodeId.ToString(), UserId = terminal.UserName, Password = "Pos#Pass1", ConfigVer = "1" });
            Assert.Equal("00", (string)login["RespCode"]);
            var merchant = Assert.Single(login["Merchants"]);
            Assert.Equal(terminal.Merchant.MerchantId.ToString(), (string)merchant["MerchantId"]);
            Assert.Equal(terminal.Merchant.MerchantName, (string)merchant["MerchantName"]);
            // The newly stored merchant already has an open batch: both its ID and its status are
            // reported as 1.
            Assert.Equal("1", (string)merchant["BatchID"]);
            Assert.Equal("1", (string)merchant["BatchStatus"]);
            Assert.Equal("1", (string)login["ConfigVer"]);
        }

        [Fact]
        public void KeepAlive_answers_the_terminals_merchants_and_records_its_heart_beat()
        {
            var terminal = NewTerminal("Pos#Pass2");

            // DateTimeLocalTrxn is the local time as 15 digits, from the two-digit year through
            // milliseconds (yyMMddHHmmssfff).
            var beat = Post("KeepAlive", new { NodeId = terminal.NodeId.ToString(), DateTimeLocalTrxn = DateTime.Now.ToString("yyMMddHHmmssfff"), ConfigVer = "1" });
            Assert.Equal("00", (string)beat["RespCode"]);
            Assert.Equal(terminal.Merchant.MerchantName, (string)Assert.Single(beat["Merchants"])["MerchantName"]);
            // The heart beat is checked in the database by node ID, not in the answer.
            Assert.NotNull(TerminalsHeartBeatsDBHelper.GetTerminalsHeartBeat(terminal.NodeId));
        }
    }
}
