/*
 * Creates a new merchant, terminal and cashier of the demo bank directly through the DB helpers.
 * It signs the terminal in, then sends it signed ExecuteTransaction and TransactionFilter requests
 * to the running CubeServer, checking action codes and the rows and log files the requests leave.
 * A terminal must pass SignIn (TerminalLogin) before its sales are approved. Transaction and
 * Filter each add a SecureHash, made with the Cube's terminal key over a fixed set of fields.
 * NewTerminal, SignIn, Transaction and Sql are internal and are reused by PortalTransactionsTests.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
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
    /// A POS terminal's transactions (POST /Cube/ExecuteTransaction) to the started CubeServer, routed by the card's BIN
    /// to the seeded demo bank's hosts on the bank-host stand-in: a new merchant and terminal of the demo bank, and the
    /// stand-in's test cards (PIN 4321, balances too large for a run to use up).
    /// </summary>
    public class PosTransactionsTests
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        private static readonly Random Random = new Random();

        /// <summary>
        /// Posts to /Cube/{action} and parses the reply; a reply that is not JSON makes
        /// JObject.Parse throw.
        /// </summary>
        private static JObject Post(string action, JObject request)
        {
            var response = Client.PostAsync(CubeServer + "/Cube/" + action, new StringContent(request.ToString(), Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Opens a new connection from the Cube2 connection string on each call. It returns the
        /// first column of the first row, or null when the query returns no rows.
        /// </summary>
        internal static object Sql(string sql)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>A merchant of the demo bank (with an MPGS account on its HTTP host), its terminal and the terminal's user.</summary>
        internal static (Merchant Merchant, decimal TerminalId, int NodeId, string UserName) NewTerminal()
        {
            // One suffix ties the new records together. For 123456: MerchantId 8000123456,
            // TerminalId 60123456 and user cashier_123456.
            var suffix = Random.Next(100000, 999999);
            var merchant = new Merchant
            {
                MerchantId = 8000000000 + suffix, MerchantName = "POS shop " + suffix, IsTerminalsActive = true, CreationDate = DateTime.Now,
                BankId = Convert.ToInt64(Sql("SELECT Id FROM Bank WHERE Code = 'DEMO'")), AcquirerId = suffix.ToString(), IsMPGS = true, IsAuthCaptureMPGS = true
            };
            MerchantDBHelper.SaveMerchant(merchant);
            // The merchant gets a copy of the MPGS account row with the lowest Id, under its own
            // MerchantRefId.
            Sql("INSERT INTO MPGSAccount (UserName, Password, URL, MerchantName, MerchantRefId, BankHostId) SELECT UserName, Password, URL, MerchantName, "
                + merchant.MerchantRefId + ", BankHostId FROM MPGSAccount ORDER BY Id LIMIT 1");
            // Version 1 is saved here, and SignIn sends ConfigVer 1.
            var profileId = ConfigurationProfilesDBHelper.SaveConfigurationProfile(new ConfigurationProfile { CreatedDate = DateTime.Now, ConfigurationVersion = "1" });
            var terminal = new Terminal { TerminalId = 60000000 + suffix, Name = "POS " + suffix, ConfigurationProfile_Id = profileId, Status = (int)TerminalStatus.Active, IsUpdateNow = false };
            // The node id returned here links the terminal to its merchant and to its cashier, and
            // is what SignIn sends.
            var nodeId = TerminalDBHelper.SaveTerminal(terminal);
            TerminalMerchantDBHelper.SaveTerminalMerchant(new TerminalMerchant { MerchantRefId = merchant.MerchantRefId, NodeId = nodeId, IsPrimary = true });
            var userName = "cashier_" + suffix;
            WebPagesMembershipDBHelper.InsertMembership(userName, new WebPagesMembership { CreateDate = DateTime.Now, IsConfirmed = true, Password = PasswordHash.HashPassword("Pos#Pass9"), PasswordSalt = string.Empty });
            // The cashier is a Terminal-type user bound to the terminal's node.
            UserProfileDBHelper.SaveUserProfile(new UserProfile { UserName = userName, FullName = "Cashier " + suffix, UserType = SystemUserType.Terminal.ToString(), Status = (int)UserStatus.Active, TerminalNodeId = nodeId });
            return (merchant, terminal.TerminalId, nodeId, userName);
        }

        /// <summary>A transaction of the terminal with its secure hash (the Cube's terminal key: the merchant has none).</summary>
        internal static JObject Transaction((Merchant Merchant, decimal TerminalId, int NodeId, string UserName) terminal, string pan, string pc, long amount, int stan, object extra = null)
        {
            // The amount is a string in hundredths (100 is 1.00). The trace number is padded to
            // six digits, so 9 becomes 000009.
            var request = JObject.FromObject(new
            {
                CardAcceptorIDcode = terminal.Merchant.MerchantId.ToString(), CardAcceptorTerminalID = terminal.TerminalId.ToString(), DateTimeLocalTrxn = DateTime.Now.ToString("yyMMddHHmmss"),
                MessageTypeID = "0200", ProcessingCode = pc, AmountTrxn = amount.ToString(), SystemTraceNr = stan.ToString("D6"), CurrencyCodeTrxn = "818",
                PAN = pan, Track2Data = pan + "=28122011143804", DateExpiration = "2812", POSEntryMode = "021", POSCondCode = "00", KeySerialNumber = "FFFF9876543210E00001"
            });
            // Extra fields, such as PinBlock or OriginalTransactionId, are merged in after the
            // base fields.
            if (extra != null) request.Merge(JObject.FromObject(extra));
            var data = new Dictionary<string, string>();
            // Only these five fields are hashed, so the merged extras are not covered by the
            // SecureHash.
            foreach (var name in new[] { "CardAcceptorIDcode", "CardAcceptorTerminalID", "DateTimeLocalTrxn", "MessageTypeID", "ProcessingCode" })
                data[name] = (string)request[name];
            request["SecureHash"] = SecureHash.GenerateSecureHash(SecureHash.ComposeData(data), MwServerConstants.TerminalSecretKey);
            return Post("ExecuteTransaction", request);
        }

        internal static void SignIn((Merchant Merchant, decimal TerminalId, int NodeId, string UserName) terminal)
        {
            // The node id is sent as a string, along with the cashier's name and configuration
            // version 1.
            var login = Post("TerminalLogin", JObject.FromObject(new { nodeID = terminal.NodeId.ToString(), UserId = terminal.UserName, Password = "Pos#Pass9", ConfigVer = "1" }));
            Assert.Equal("00", (string)login["RespCode"]);
        }

        /// <summary>Sale within the balance, sale over it, part refund; the PIN blocks are ISO 9564 format 0 of PIN 4321.</summary>
        private static void SaleDeclineRefund((Merchant Merchant, decimal TerminalId, int NodeId, string UserName) terminal, string pan, string pinBlock)
        {
            // A sale of 1.00 with the PIN block; it must be approved and carry an approval code.
            var sale = Transaction(terminal, pan, "000000", 100, 1, new { PinBlock = pinBlock });
            Assert.Equal("00", (string)sale["ActionCode"]);
            Assert.False(string.IsNullOrWhiteSpace((string)sale["ApprovalCode"]));
            // The notification text for the sale starts with the amount received.
            Assert.StartsWith("You have received 1.00 EGP", (string)Sql("SELECT Message FROM UserNotification WHERE TransId = " + (long)sale["SystemReference"]));

            // An amount beyond the card's balance is declined with 51.
            var over = Transaction(terminal, pan, "000000", 999999999999, 2, new { PinBlock = pinBlock });
            Assert.Equal("51", (string)over["ActionCode"]);

            // Processing code 200000 with OriginalTransactionId refunds 0.50 of the sale; no PIN
            // block is sent.
            var refund = Transaction(terminal, pan, "200000", 50, 3, new { OriginalTransactionId = (long)sale["SystemReference"] });
            Assert.Equal("00", (string)refund["ActionCode"]);
            // The sale's row is marked refunded with 50 hundredths refunded.
            Assert.Equal(1L, Convert.ToInt64(Sql("SELECT count(*) FROM Transactions WHERE IsRefunded AND TotalAmountRefunded = 50 AND ID = " + (long)sale["SystemReference"])));
            // Both the sale and the refund have rows in the communication log.
            Assert.Equal(2L, Convert.ToInt64(Sql("SELECT count(DISTINCT TransactionLogId) FROM CommunicationLog WHERE TransactionLogId IN ("
                + (long)sale["SystemReference"] + ", " + (long)refund["SystemReference"] + ")")));
            // the merchant's and terminal's users are told of the sale and of the refund, not of the declined sale
            Assert.Equal(2L, Convert.ToInt64(Sql("SELECT count(*) FROM UserNotification WHERE TransId IN ("
                + (long)sale["SystemReference"] + ", " + (long)over["SystemReference"] + ", " + (long)refund["SystemReference"] + ")")));
        }

        [Fact]
        public void ISO_host_refuses_a_terminal_that_did_not_sign_in_then_approves_declines_and_refunds()
        {
            var terminal = NewTerminal();
            // This request is sent before SignIn, with trace number 9.
            var refused = Transaction(terminal, "4761730000000029", "000000", 100, 9, new { PinBlock = "044336CFFFFFFFFD" });
            Assert.NotEqual("00", (string)refused["ActionCode"]);
            Assert.Contains("not signed in", (string)refused["MWMessage"]);

            SignIn(terminal);
            SaleDeclineRefund(terminal, "4761730000000029", "044336CFFFFFFFFD");
        }

        [Fact]
        public void The_communication_log_keeps_each_answer_once_the_days_first_file_is_full()
        {
            var terminal = NewTerminal();
            SignIn(terminal);
            // The day's log folder under PathToSaveLogs, named by the date in yyyyMMdd.
            // Directory.GetFiles throws if the folder does not exist yet.
            var folder = System.IO.Path.Combine((string)Sql("SELECT ParamValue FROM ConfParameter WHERE ParamKey = 'PathToSaveLogs'"), "CommunicationLog", DateTime.Now.ToString("yyyyMMdd"));
            var sales = new List<long>();
            for (var stan = 1; stan <= 2; stan++) // each sale's record in a new file of the day, the files before it full
            {
                // Any file under 512000 bytes gets 512000 spaces appended, so a 1000-byte file
                // becomes 513000 bytes and every existing file is past the limit.
                foreach (var file in System.IO.Directory.GetFiles(folder))
                    if (new System.IO.FileInfo(file).Length < 512000) System.IO.File.AppendAllText(file, new string(' ', 512000));
                var sale = Transaction(terminal, "4761730000000029", "000000", 100, stan, new { PinBlock = "044336CFFFFFFFFD" });
                Assert.Equal("00", (string)sale["ActionCode"]);
                sales.Add((long)sale["SystemReference"]);
            }
            foreach (var sale in sales)
            {
                // The first log row of the sale, by the lowest Id.
                var id = Convert.ToInt64(Sql("SELECT min(Id) FROM CommunicationLog WHERE TransactionLogId = " + sale));
                var records = new List<JToken>();
                // Wrapping each file in brackets reads it as one JSON array of comma-separated
                // records; the padding spaces parse as whitespace.
                foreach (var file in System.IO.Directory.GetFiles(folder)) records.AddRange(JArray.Parse("[" + System.IO.File.ReadAllText(file) + "]"));
                // HasValues keeps only tokens that have children before r["Id"] is read.
                Assert.Contains(records, r => r.HasValues && (long)r["Id"] == id && !string.IsNullOrEmpty((string)r["InternalRes"]));
            }
        }

        /// <summary>The terminal's TransactionFilter request of a kind (FetchType) with its fields; the key is the Cube's terminal key.</summary>
        private static JObject Filter((Merchant Merchant, decimal TerminalId, int NodeId, string UserName) terminal, int fetchType, string time, object extra = null)
        {
            var request = JObject.FromObject(new { CardAcceptorIDcode = terminal.Merchant.MerchantId, CardAcceptorTerminalID = terminal.TerminalId, DateTimeLocalTrxn = time, FetchType = fetchType });
            if (extra != null) request.Merge(JObject.FromObject(extra));
            // This hash covers only DateTimeLocalTrxn and FetchType, unlike a transaction's five
            // fields.
            request["SecureHash"] = SecureHash.GenerateSecureHash("DateTimeLocalTrxn=" + time + "&FetchType=" + fetchType, MwServerConstants.TerminalSecretKey);
            return Post("TransactionFilter", request);
        }

        [Fact]
        public void TransactionFilter_finds_a_terminals_sale_by_reference_last_and_by_dates_and_refuses_a_replay_or_missing_dates()
        {
            var terminal = NewTerminal();
            SignIn(terminal);
            var sale = Transaction(terminal, "4761730000000029", "000000", 250, 1, new { PinBlock = "044336CFFFFFFFFD" });
            // A millisecond time plus a digit, 1 to 5, gives each filter request its own
            // DateTimeLocalTrxn.
            var time = DateTime.Now.ToString("yyMMddHHmmssfff");

            // FetchType 1 looks a sale up by its retrieval reference and finds exactly one,
            // approved.
            var byReference = Filter(terminal, 1, time + "1", new { RetrievalRefNr = (string)sale["RetrievalRefNr"] });
            Assert.Equal("Approved", (string)Assert.Single(byReference["Transactions"])["Status"]);
            // An unknown retrieval reference answers RespCode 1.
            Assert.Equal("1", (string)Filter(terminal, 1, time + "2", new { RetrievalRefNr = "999999999999" })["RespCode"]);
            // FetchType 2 answers the terminal's last transaction. The time digit 3 used here is
            // sent again in the last check.
            Assert.Equal((string)sale["RetrievalRefNr"], (string)Assert.Single(Filter(terminal, 2, time + "3")["Transactions"])["RRN"]);

            // FetchType 0 searches from one hour before to one hour after now, in yyyyMMddHHmm.
            var byDates = Filter(terminal, 0, time + "4", new { DateFrom = DateTime.Now.AddHours(-1).ToString("yyyyMMddHHmm"), DateTo = DateTime.Now.AddHours(1).ToString("yyyyMMddHHmm"), DisplayLength = 10 });
            Assert.Equal("0", (string)byDates["RespCode"]);
            // One approved sale, of 250 hundredths, shown as 2.50.
            Assert.Equal(new[] { "1", "2.50" }, new[] { (string)byDates["TotalCountApprovedSale"], (string)byDates["TotalAmntApprovedSale"] });

            Assert.Equal("1", (string)Filter(terminal, 0, time + "5")["RespCode"]);             // no dates
            Assert.Equal("1", (string)Filter(terminal, 2, time + "3")["RespCode"]);             // a request already executed
        }

        [Fact]
        public void HTTP_host_approves_declines_and_refunds()
        {
            var terminal = NewTerminal();
            SignIn(terminal);
            // A card and PIN block that are sent to the demo bank's HTTP host.
            SaleDeclineRefund(terminal, "5123450000000016", "044315AFFFFFFFFE");
        }
    }
}
