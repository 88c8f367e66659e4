/*
 * Checks the two Cube calls the pay page opens with against the running Cube server, with secure
 * hashing switched on for the run. The constructor sets the global SecureHashEnabled parameter to
 * true, inserting it if absent, reloads the parameter cache, and inserts a merchant and a terminal
 * that are not yet linked. Dispose deletes them and puts the parameter back, reloading again. The
 * test signs each call as that call expects and sees a terminal that is not the merchant's get no
 * merchant name. It then links the terminal and sends each call with the other call's hash to see
 * it refused.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text;
using Common.Constants;
using Newtonsoft.Json.Linq;
using SOLRANEX.Security;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The Cube operations the pay page (PayInterface Home/Index) opens with, through the started CubeServer over HTTP with
    /// SecureHashEnabled: CheckPaymentMethod (a pay-link request signed over DateTimeLocalTrxn, MerchantId and TerminalId) and
    /// FetchMerchantDetails (signed over CardAcceptorIDcode and CardAcceptorTerminalID) for a merchant and its terminal of the
    /// database; a wrong secure hash is refused.
    /// </summary>
    public class PayPageCubeTests : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");

        /// <summary>
        /// Random.Next(99999) gives 0 to 99998, so merchant ids run from 1900000 to 1999998 and
        /// terminal ids from 29000000 to 29999998. They are decimal so they print with
        /// ToString("0") without a fraction.
        /// </summary>
        private readonly decimal merchantId = 1900000 + new Random().Next(99999);
        private readonly decimal terminalId = 29000000 + new Random().Next(999999);
        /// <summary>
        /// The global value found before the test, or null when no global row existed; Dispose uses
        /// it to choose between deleting the row and restoring the value.
        /// </summary>
        private readonly string previousSecureHashEnabled;

        public PayPageCubeTests()
        {
            previousSecureHashEnabled = (string)Scalar("SELECT ParamValue FROM ConfParameter WHERE BankId IS NULL AND ParamKey = 'SecureHashEnabled'");
            Scalar(previousSecureHashEnabled == null
                ? "INSERT INTO ConfParameter (ParamKey, ParamValue, IsSystem) VALUES ('SecureHashEnabled', 'true', true)"
                : "UPDATE ConfParameter SET ParamValue = 'true' WHERE BankId IS NULL AND ParamKey = 'SecureHashEnabled'");
            // Reloaded so the server reads the changed parameter before the test's calls.
            Post("/Cube/ReloadCaching", new { LoadConfParam = true });
            Scalar("INSERT INTO Merchant (MerchantId, MerchantName, Address1) VALUES (" + merchantId + ", 'Pay page merchant', 'Cairo') RETURNING MerchantRefId");
            // The terminal is IsCard and IsMVisa with public key KEY1, which the test reads back
            // as IsmVisa and TerminalPublicKey; the test links it to the merchant later.
            Scalar("INSERT INTO Terminal (TerminalId, Name, Status, IsCard, IsMVisa, WT_PublicKey) VALUES (" + terminalId + ", 'Pay page', 1, true, true, 'KEY1') RETURNING NodeId");
        }

        public void Dispose()
        {
            // The TerminalMerchant link is deleted first because it names the terminal's NodeId;
            // the terminal and the merchant follow.
            Scalar("DELETE FROM TerminalMerchant WHERE NodeId IN (SELECT NodeId FROM Terminal WHERE TerminalId = " + terminalId + ") RETURNING Id");
            Scalar("DELETE FROM Terminal WHERE TerminalId = " + terminalId + " RETURNING NodeId");
            Scalar("DELETE FROM Merchant WHERE MerchantId = " + merchantId + " RETURNING MerchantRefId");
            Scalar(previousSecureHashEnabled == null
                ? "DELETE FROM ConfParameter WHERE BankId IS NULL AND ParamKey = 'SecureHashEnabled' RETURNING Id"
                : "UPDATE ConfParameter SET ParamValue = '" + previousSecureHashEnabled + "' WHERE BankId IS NULL AND ParamKey = 'SecureHashEnabled' RETURNING Id");
            Post("/Cube/ReloadCaching", new { LoadConfParam = true });
        }

        private static object Scalar(string sql)
        {
            // Same helper as in the MoMo tests: first column of the first row, with NULL or no row
            // giving null.
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                var value = command.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        private static JObject Post(string path, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            var response = Client.PostAsync(CubeServer + path, body).Result;
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>As PayInterface's CubeCommunicator.GenerateRequestSecureHash signs a pay-link request.</summary>
        private static string PayLinkHash(string dateTimeLocalTrxn, string mid, string tid)
        {
            // Data is DateTimeLocalTrxn=…&MerchantId=…&TerminalId=… in ordinal key order, hashed
            // with the terminal secret key.
            var data = string.Join("&", new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "DateTimeLocalTrxn", dateTimeLocalTrxn }, { "MerchantId", mid }, { "TerminalId", tid }
            }.Select(p => p.Key + "=" + p.Value));
            return SecureHash.GenerateSecureHash(data, MwServerConstants.TerminalSecretKey);
        }

        private string MerchantDetailsHash()
        {
            // Composed by SecureHash.ComposeData over the two CardAcceptor keys instead of the
            // pay-link fields. For the same merchant and terminal its data differs from
            // PayLinkHash's, which the test uses to send each call a hash made for the other.
            return SecureHash.GenerateSecureHash(SecureHash.ComposeData(new Dictionary<string, string>
            {
                { MwServerConstants.CardAcceptorTerminalID, terminalId.ToString("0") },
                { MwServerConstants.CardAcceptorIDcode, merchantId.ToString("0") }
            }), MwServerConstants.TerminalSecretKey);
        }

        [Fact]
        public void Pay_page_opening_gets_the_terminals_channels_and_the_merchant_and_a_wrong_secure_hash_is_refused()
        {
            // The pay-link call carries the ids as whole-number strings and a 17-digit time to the
            // millisecond, both of which the hash signs.
            string mid = merchantId.ToString("0"), tid = terminalId.ToString("0");
            string time = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            var channels = Post("/Cube/CheckPaymentMethod", new
            {
                MerchantId = mid, TerminalId = tid, PaymentMethod = 3, DateTimeLocalTrxn = time, SecureHash = PayLinkHash(time, mid, tid)
            });
            Assert.True((bool)channels["Success"], (string)channels["Message"]);
            // PaymentMethod 3 must come back unchanged, and IsmVisa must reflect the terminal's
            // IsMVisa.
            Assert.Equal(3, (int)channels["PaymentMethod"]);
            Assert.True((bool)channels["IsmVisa"]);
            Assert.False((bool)channels["IsMerchantOrTerminalInactive"]);

            // The ids go as JSON numbers here, while the hash signs their "0"-formatted strings.
            var notHis = Post("/Cube/FetchMerchantDetails", new { MerchantId = merchantId, TerminalId = terminalId, SecureHash = MerchantDetailsHash() });
            Assert.Null((string)notHis["MerchantName"]); // a terminal not (yet) the merchant's
            Scalar("INSERT INTO TerminalMerchant (MerchantRefId, NodeId) SELECT m.MerchantRefId, t.NodeId FROM Merchant m, Terminal t WHERE m.MerchantId = "
                + merchantId + " AND t.TerminalId = " + terminalId + " RETURNING Id");
            var merchant = Post("/Cube/FetchMerchantDetails", new { MerchantId = merchantId, TerminalId = terminalId, SecureHash = MerchantDetailsHash() });
            Assert.True((bool)merchant["Success"], (string)merchant["Message"]);
            // Once linked, the call gives Status 0 with the merchant's name and the terminal's
            // key; the refused call below gives Status 1.
            Assert.Equal(0, (int)merchant["Status"]);
            Assert.Equal("Pay page merchant", (string)merchant["MerchantName"]);
            Assert.Equal("KEY1", (string)merchant["TerminalPublicKey"]);

            // The pay-link hash sent to the merchant-details call must be refused, with no
            // merchant name.
            var refused = Post("/Cube/FetchMerchantDetails", new { MerchantId = merchantId, TerminalId = terminalId, SecureHash = PayLinkHash(time, mid, tid) });
            Assert.False((bool)refused["Success"]);
            Assert.Equal(1, (int)refused["Status"]);
            Assert.Null((string)refused["MerchantName"]);

            // A time one second later, so this request's timestamp differs from the first
            // CheckPaymentMethod's; it carries the merchant-details hash and must fail.
            string later = DateTime.Now.AddSeconds(1).ToString("yyyyMMddHHmmssfff");
            var refusedLink = Post("/Cube/CheckPaymentMethod", new
            {
                MerchantId = mid, TerminalId = tid, PaymentMethod = 3, DateTimeLocalTrxn = later, SecureHash = MerchantDetailsHash()
            });
            Assert.False((bool)refusedLink["Success"]);
        }
    }
}
