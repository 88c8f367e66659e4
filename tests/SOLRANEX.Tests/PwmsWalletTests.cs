/*
 * Drives one merchant terminal's wallet calls end to end over HTTP. The constructor writes a bank,
 * a merchant, a terminal linked to that merchant and one transaction straight into the Cube2
 * database. Each insert takes the key the previous one returned, so every test instance works on
 * rows of its own. Post adds the terminal's identifiers, a timestamp and a hash over those three
 * values to each JSON body, then parses CubeServer's reply. The single test must run its steps in
 * order (fees, OTP start, wrong then right confirmation, status lookup), because the OTP is read
 * from the wallet service's message list between start and confirm.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Common.Constants;
using Newtonsoft.Json.Linq;
using SOLRANEX.Security;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The PWMS wallet operations of a merchant's terminal through the started CubeServer and the PWMS stand-in
    /// (stubs/PWMSStandIn, whose wallet 01000000001 has PIN 1234): the fees of a payment, a wrong PIN refused, an OTP
    /// transfer started and confirmed with the OTP sent to the wallet's number after a wrong OTP is refused, and the
    /// status of the terminal's transaction answered from the database.
    /// </summary>
    public class PwmsWalletTests
    {
        /// <summary>
        /// One client is shared by all instances, and the two-minute timeout covers slow round
        /// trips through CubeServer to the wallet service.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// CUBE_PORT and PWMS_PORT move the targets to other local ports; when they are unset, 8081
        /// and 8400 are used.
        /// </summary>
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        private static readonly string Pwms = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PWMS_PORT") ?? "8400");
        private const string Wallet = "01000000001";

        /// <summary>
        /// Next's upper bound is exclusive, so the suffix runs from 10000 to 99998 and the id has
        /// seven digits, e.g. 1754321; runs that pick different suffixes use different rows.
        /// </summary>
        private readonly string merchantId = "17" + new Random().Next(10000, 99999);
        private readonly string terminalId;
        private readonly long paidTransactionId;

        public PwmsWalletTests()
        {
            // Built from the merchant id with a leading 1, e.g. 11754321, so it follows the
            // merchant's uniqueness.
            terminalId = "1" + merchantId;
            var bankId = Scalar("INSERT INTO Bank (Name) VALUES ('Wallet bank " + merchantId + "') RETURNING Id");
            var merchantRefId = Scalar("INSERT INTO Merchant (MerchantId, MerchantName, BankId, IsCYDAREL) VALUES (" + merchantId + ", 'Wallet merchant', " + bankId + ", true) RETURNING MerchantRefId");
            var nodeId = Scalar("INSERT INTO Terminal (TerminalId, Name, Status, IsTahweel) VALUES (" + terminalId + ", 'Wallet terminal', 1, true) RETURNING NodeId");
            Scalar("INSERT INTO TerminalMerchant (MerchantRefId, NodeId, IsPrimary) VALUES (" + merchantRefId + ", " + nodeId + ", true) RETURNING Id");
            // ResponseCode 0 and TxnTypeId 1 describe the row that the final CheckTxnStatus call
            // is expected to report as paid.
            paidTransactionId = Convert.ToInt64(Scalar("INSERT INTO Transactions (Date, Amount, MerchantId, MerchantRefId, TerminalId, TerminalNodeId, ResponseCode, TxnTypeId) VALUES (now(), 25, "
                + merchantId + ", " + merchantRefId + ", " + terminalId + ", " + nodeId + ", 0, 1) RETURNING ID"));
        }

        /// <summary>
        /// Opens a fresh connection for each statement and returns the first column of the first
        /// row, which is how each RETURNING key reaches the next insert.
        /// </summary>
        private static object Scalar(string sql)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>A PWMS request of the terminal, signed as PWMSOperationBase checks when SecureHashEnabled.</summary>
        private JObject Post(string action, object fields)
        {
            var request = JObject.FromObject(fields);
            // These are set after the caller's fields are copied, so they overwrite any same-named
            // fields and each request carries this instance's merchant and terminal.
            request["CardAcceptorIDcode"] = merchantId;
            request["CardAcceptorTerminalID"] = terminalId;
            // Seven fractional-second digits are used, and the same string goes into both the body
            // and the hash input below.
            request["DateTimeLocalTrxn"] = DateTime.Now.ToString("yyyyMMddHHmmssfffffff");
            // Only the terminal id, merchant id and timestamp are hashed, composed by ComposeData
            // and keyed with TerminalSecretKey; amounts, PIN and other body fields are outside the
            // hash.
            request["SecureHash"] = SecureHash.GenerateSecureHash(new Dictionary<string, string>
            {
                { MwServerConstants.CardAcceptorTerminalID, terminalId }, { MwServerConstants.CardAcceptorIDcode, merchantId },
                { MwServerConstants.DateTimeLocalTrxn, (string)request["DateTimeLocalTrxn"] }
            }.ComposeData(), MwServerConstants.TerminalSecretKey);
            var body = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
            // The call blocks on Result, and a reply that is not JSON makes JObject.Parse throw,
            // which fails the test.
            return JObject.Parse(Client.PostAsync(CubeServer + "/Cube/" + action, body).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Fees_an_OTP_transfer_confirmed_after_a_wrong_OTP_and_a_transaction_status_from_the_database()
        {
            var fees = Post("CheckFees", new { Amount = 10000, MobileNumber = Wallet, PIN = "1234" });
            Assert.True((string)fees["Success"] == "True", (string)fees["Message"]);
            // For an amount of 10000, the fee expected back is 150.
            Assert.Equal("150", (string)fees["FeesAmount"]);
            // The same request with a different PIN must be refused by message text.
            Assert.Equal("Invalid PIN", (string)Post("CheckFees", new { Amount = 10000, MobileNumber = Wallet, PIN = "0000" })["Message"]);

            var started = Post("StartOTPTransfer", new { Amount = 10000, FeesAmount = 150, MobileNumber = Wallet, PIN = "1234", OrderId = "PO-" + merchantId });
            Assert.Equal("True", (string)started["Success"]);
            // Lists every message held for the wallet and keeps the last one that contains this
            // merchant's id, skipping messages left by other runs; Last throws if none contains
            // it.
            var sent = JArray.Parse(Client.GetStringAsync(Pwms + "/Messages/" + Wallet).Result).Select(m => m.ToString()).Last(m => m.Contains(merchantId));
            // Takes the six digits that end the message after " is "; if nothing matches, Value is
            // an empty string.
            var otp = Regex.Match(sent, @" is (\d{6})$").Groups[1].Value;
            // The wrong code is chosen so that it can never equal the real OTP: 000000 normally,
            // or 111111 when the OTP itself is 000000.
            var confirm = new { TxnId = (long)started["TxnId"], Amount = 10000, FeesAmount = 150, MobileNumber = Wallet, VerificationCode = otp == "000000" ? "111111" : "000000" };

            var refused = Post("ConfirmOTPTransfer", confirm);
            Assert.Equal("False", (string)refused["Success"]);
            Assert.Equal("Invalid verification code", (string)refused["Message"]);
            // Resends the same TxnId, amounts and wallet with only the verification code swapped
            // for the real one.
            var confirmed = Post("ConfirmOTPTransfer", new { confirm.TxnId, confirm.Amount, confirm.FeesAmount, confirm.MobileNumber, VerificationCode = otp });
            Assert.Equal("True", (string)confirmed["Success"]);
            Assert.Equal((string)started["TxnId"], (string)confirmed["TxnId"]);

            // Asks about the transaction seeded by the constructor, not about the transfer just
            // confirmed.
            Assert.Equal("True", (string)Post("CheckTxnStatus", new { TxnId = paidTransactionId })["IsPaid"]);
        }
    }
}
