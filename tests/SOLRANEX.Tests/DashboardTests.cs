/*
 * Checks the bank dashboards through a running CubeServer. The test saves a new bank through the
 * server, then adds a merchant through MerchantDBHelper and a terminal and a transaction with
 * direct SQL. After each step it calls Dashboard/Fetch and Dashboard/FetchActiveTerminals again to
 * see the counts change. Nothing is deleted afterwards, and the random suffix keeps codes and ids
 * apart between runs.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text;
using Common.DbPropertyLayer;
using Newtonsoft.Json.Linq;
using SOLRANEX.DBHelper;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The bank dashboards through the started CubeServer (Dashboard/Fetch, Dashboard/FetchActiveTerminals): a bank's
    /// merchants and terminals are counted, and an approved transaction makes the merchant and its terminal active.
    /// </summary>
    public class DashboardTests
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");

        private static JObject Post(string path, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            // Blocks on the post and the read and parses the body as a JObject, without checking
            // the HTTP status.
            return JObject.Parse(Client.PostAsync(CubeServer + path, body).Result.Content.ReadAsStringAsync().Result);
        }

        private static object Scalar(string sql)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                // Unlike the helper in CubeRequestSecurityTests, this one returns DBNull.Value
                // unchanged.
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void The_dashboards_count_a_banks_merchants_and_terminals_and_the_active_ones()
        {
            // The suffix is between 100000 and 999999 and builds the bank code, merchant id
            // 8300000000 plus suffix and terminal id 83000000 plus suffix.
            var suffix = new Random().Next(100000, 999999);
            var bankId = (long)Post("/Bank/Save", new
            {
                CurrentUserId = 1, Bank = new { Code = "D" + suffix, Name = "Dashboard bank " + suffix, IsActive = true }, BankConfiguration = new { },
                DefaultCurrencyCode = "818", MerchantAppName = "App", LinkedAppName = "App"
            })["BankId"];
            // Both queries are lambdas, so each call asks the server again and sees the latest
            // rows.
            Func<JObject> dashboard = () => (JObject)Post("/Dashboard/Fetch", new { CurrentUserId = 1, BankId = bankId })["Dashboard"];
            // With ActivityTransactionThreshold 1 and ActivityIsCount set, the single transaction
            // inserted later is enough to move the terminal to Active, as the last assertion
            // expects.
            Func<string[]> terminals = () => Post("/Dashboard/FetchActiveTerminals", new
            {
                CurrentUserId = 1, BankId = bankId,
                RequestPref = new { ActivityTransactionThreshold = 1, ActivityIsCount = true, DateFrom = DateTime.Today.AddDays(-7), DateTo = DateTime.Today }
            })["Result"].Select(r => (string)r["ElementName"]).ToArray();
            // A new bank starts with no merchants.
            Assert.Equal(0, (int)dashboard()["MerchantCount"]);

            var merchant = new Merchant { MerchantId = 8300000000 + suffix, MerchantName = "Corner " + suffix, BankId = bankId, CreationDate = DateTime.Now };
            MerchantDBHelper.SaveMerchant(merchant);
            // The terminal is inserted directly under the bank's id, and its returned NodeId is
            // used by the transaction row.
            var nodeId = Scalar($"INSERT INTO Terminal (TerminalId, Name, Status, BankId) VALUES ({83000000 + suffix}, 'Till', 1, {bankId}) RETURNING NodeId");
            Assert.Equal(1, (int)dashboard()["MerchantCount"]);
            Assert.Equal(0, (int)dashboard()["ActiveMerchantCount"]);
            // The result holds labelled counts, so one terminal with no transactions reads as
            // "Active(0)" and "Inactive(1)".
            Assert.Equal(new[] { "Active(0)", "Inactive(1)" }, terminals());

            // merchant.MerchantRefId is read after SaveMerchant, and ResponseCode 0 is the value
            // this test relies on to make the transaction count as approved today.
            Scalar("INSERT INTO Transactions (Date, Amount, MerchantId, MerchantRefId, TerminalId, TerminalNodeId, ResponseCode, CurrencyId) "
                + $"VALUES (now(), 2500, {merchant.MerchantId}, {merchant.MerchantRefId}, {83000000 + suffix}, {nodeId}, 0, 818) RETURNING ID");
            // The dashboard is fetched once so that both counts are read from the same answer.
            var withTransaction = dashboard();
            Assert.Equal(1, (int)withTransaction["ActiveMerchantCount"]);
            Assert.Equal(1, (int)withTransaction["TodayApprovedTransactions"]);
            Assert.Equal(new[] { "Active(1)", "Inactive(0)" }, terminals());
        }
    }
}
