/*
 * Drives MoMo payments end to end against the running Cube server over HTTP. Each test's bank, two
 * MoMo hosts, a paying merchant and a commission merchant are inserted straight into the Cube2
 * database, and the server's cache is then reloaded. AskToPay signs and posts a request to pay,
 * RequestToPay polls its status through WaitFor, and Paid turns a paid status into its transaction
 * id; Refund posts a refund and polls its callback row. Assertions read the database through
 * Scalar, mostly the MomoPayCallBackRequest and MomoPayTransferAfterDeliveryStatus rows written by
 * the server's recurring job, so several tests first wait for that job to run once.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Common.Constants;
using Newtonsoft.Json.Linq;
using SOLRANEX.Security;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// A MoMo order paid, transferred and refunded through the started CubeServer and the MoMo API stand-in
    /// (stubs/MomoApiStandIn): a bank with its MoMo hosts, a MoMo merchant and the bank's commission merchant with their
    /// wallets of the stand-in's wallets.json. A request to pay from an unknown wallet ends failed with MoMo's message; a
    /// paid one is one transaction, stored in minor units, and the recurring job transfers the merchant's share from the
    /// OVA to its wallet and the commission to the commission merchant's; a share refunded before its transfer is not
    /// transferred, one refunded in part is transferred less its refund, and one refunded after it is taken back at the
    /// merchant's next transfer, or, beyond it, requested from the merchant's wallet.
    /// </summary>
    public class MomoPayTests
    {
        /// <summary>
        /// One client for every test; its two-minute timeout bounds each blocking call, which the
        /// helpers wait on with .Result.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// Base address of the Cube server, from CUBE_PORT or 8081 when the variable is unset;
        /// MOMO_PORT (where both hosts point) and SMS_PORT (where sent messages are read back) work
        /// the same way.
        /// </summary>
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        private static readonly string MomoPort = Environment.GetEnvironmentVariable("MOMO_PORT") ?? "8800";
        private static readonly string SmsPort = Environment.GetEnvironmentVariable("SMS_PORT") ?? "8700";

        /// <summary>
        /// Five-digit random number, 10000 to 99998, that makes this instance's merchant, terminal,
        /// bank code and host ref ids unlikely to clash with rows of other runs; xUnit builds a new
        /// instance per test, so each test gets its own set.
        /// </summary>
        private readonly int suffix = new Random().Next(10000, 99999);
        private readonly string merchantId, terminalId;
        private readonly long merchantRefId, commissionMerchantRefId;

        public MomoPayTests()
        {
            // The paying merchant's ids start with 18 and 180, the commission merchant's with 19
            // and 190, so for suffix 12345 they are 1812345, 18012345, 1912345 and 19012345.
            merchantId = "18" + suffix;
            terminalId = "180" + suffix;
            // The bank's Id returned here ties both hosts and both merchants to this bank.
            var bankId = Scalar("INSERT INTO Bank (Code, Name) VALUES ('M" + suffix + "', 'MoMo bank " + suffix + "') RETURNING Id");
            Scalar("INSERT INTO Host (HostRefId, HostName, BankId, CommunicationMessageFormatId, CommuncationMessageTypeId, ServerIP, ServerPort, ManualCheckStatus, APIUserId, APIUserPassword) VALUES "
                + "(" + suffix + ", 'MoMo collection', " + bankId + ", " + (int)MessageFormat.MOMOPay + ", 2, '127.0.0.1', " + MomoPort + ", true, '0d1f6f3c-5b7e-4c2a-9a41-7d0e2b8c1a01', 'collection-key-1'), "
                + "(" + (suffix + 100000) + ", 'MoMo disbursement', " + bankId + ", " + (int)MessageFormat.MOMPayREST + ", 2, '127.0.0.1', " + MomoPort + ", true, '0d1f6f3c-5b7e-4c2a-9a41-7d0e2b8c1a02', 'disbursement-key-1') RETURNING HostId");
            // The paying merchant's wallet number is the one the last test expects as payer when
            // the merchant pays back its debt.
            merchantRefId = AddMerchant(bankId, merchantId, terminalId, "INSERT INTO MomoPayAccount (BankId, MomoPayMobileNumber) VALUES (" + bankId + ", '233240000101') RETURNING Id");
            // The second merchant's account is marked IsCommission and
            // AllowTransferCommissionAmount; the tests expect commission transfers to be recorded
            // under commissionMerchantRefId.
            commissionMerchantRefId = AddMerchant(bankId, "19" + suffix, "190" + suffix,
                "INSERT INTO MomoPayAccount (BankId, MomoPayMobileNumber, IsCommission, AllowTransferCommissionAmount) VALUES (" + bankId + ", '233240000102', true, true) RETURNING Id");
            // Reload with LoadMWServer set, after every insert, so the server sees the new bank,
            // hosts, merchants and terminals before the first request.
            Post("/Cube/ReloadCaching", new { LoadMWServer = true });
        }

        /// <summary>
        /// The account insert runs first, while the merchant's SQL is being concatenated, and its
        /// Id becomes MomoPayAccountId. The merchant, an active default terminal and a primary
        /// TerminalMerchant link follow, and the method returns the merchant's MerchantRefId.
        /// </summary>
        private static long AddMerchant(object bankId, string merchantId, string terminalId, string accountSql)
        {
            var merchantRefId = Convert.ToInt64(Scalar("INSERT INTO Merchant (MerchantId, MerchantName, BankId, IsMoMoPay, MomoPayAccountId) VALUES ("
                + merchantId + ", 'MoMo merchant " + merchantId + "', " + bankId + ", true, " + Scalar(accountSql) + ") RETURNING MerchantRefId"));
            Scalar("INSERT INTO Terminal (TerminalId, Name, BankId, Status, IsDefaultTerminal) VALUES (" + terminalId + ", 'MoMo', " + bankId + ", 1, true) RETURNING NodeId");
            // The link takes NodeId by selecting the terminal through its TerminalId, not from the
            // value returned above, which is discarded.
            Scalar("INSERT INTO TerminalMerchant (MerchantRefId, NodeId, IsPrimary) SELECT " + merchantRefId + ", NodeId, true FROM Terminal WHERE TerminalId = " + terminalId + " RETURNING Id");
            return merchantRefId;
        }

        /// <summary>
        /// Runs one statement on a fresh connection of the Cube2 connection string and returns the
        /// first column of the first row. Database NULL becomes null, as does a statement with no
        /// row, so callers can test for null.
        /// </summary>
        private static object Scalar(string sql)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                var value = command.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        /// <summary>
        /// Posts request as JSON and parses the reply as one JSON object, blocking on .Result; a
        /// reply that is not a JSON object makes JObject.Parse throw.
        /// </summary>
        private static JObject Post(string path, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            return JObject.Parse(Client.PostAsync(CubeServer + path, body).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Asks until the answer is there (MoMo settles requests a few seconds after taking them; jobs run every 30 s).</summary>
        private static T WaitFor<T>(Func<T> ask, Func<T, bool> done, int seconds)
        {
            // Asks once before any wait, then at most seconds more times one second apart, and
            // returns the last answer whether or not done holds; callers assert on it. With
            // seconds = 30 a status is asked up to 31 times.
            var answer = ask();
            for (int waited = 0; !done(answer) && waited < seconds; waited++)
            {
                Thread.Sleep(1000);
                answer = ask();
            }
            return answer;
        }

        /// <summary>
        /// Fails the test at once if the Cube refuses the request. Otherwise it polls
        /// MomoPayCheckStatus with the returned MoMoPayR2PRef until the status succeeds or its
        /// Message is a string, as the unknown-wallet case is expected to end, for about 30 s at
        /// most.
        /// </summary>
        private JObject RequestToPay(string mobileNumber, string subMerchants, string amount = "100.00")
        {
            var requested = AskToPay(mobileNumber, subMerchants, amount);
            Assert.True((bool)requested["Success"], (string)requested["Message"]);
            return WaitFor(() => Post("/Cube/MomoPayCheckStatus", new { ReferenceId = (string)requested["MoMoPayR2PRef"] }),
                status => (bool)status["Success"] || status["Message"].Type == JTokenType.String, 30);
        }

        /// <summary>The Cube's answer to a request to pay (of the stored transaction txnId, if given).</summary>
        private JObject AskToPay(string mobileNumber, string subMerchants, string amount, long txnId = 0)
        {
            // Seven fraction digits make the time, and so the order reference ORD-<time>, differ
            // between requests of one test unless two fall in the same tick.
            string time = DateTime.Now.ToString("yyyyMMddHHmmssfffffff");
            // Signed over the three fields in ordinal key order, joined as key=value with &. For
            // time t the data is DateTimeLocalTrxn=t&MerchantId=18…&TerminalId=180…, which is
            // hashed with the terminal secret key.
            var hash = SecureHash.GenerateSecureHash(string.Join("&", new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "DateTimeLocalTrxn", time }, { "MerchantId", merchantId }, { "TerminalId", terminalId }
            }.Select(p => p.Key + "=" + p.Value)), MwServerConstants.TerminalSecretKey);
            // TxnId 0 sends no stored order; the first test passes a stored order's ID and expects
            // a request of a different amount to be refused.
            return Post("/Cube/RequestToPay", new
            {
                MerchantId = merchantId, TerminalId = terminalId, DateTimeLocalTrxn = time, SecureHash = hash, MobileNumber = mobileNumber,
                Amount = amount, Currency = "818", MerchantReference = "ORD-" + time, MomoPaySubMerchantsDataStr = subMerchants, TxnId = txnId
            });
        }

        /// <summary>The sub-merchants' data of a request to pay of which 100.00 is the merchant's share, 2.50 its commission.</summary>
        private string OwnShare => "{\"SubMerchantsData\":[{\"MerchantId\":\"" + merchantId + "\",\"Amount\":100,\"CommissionAmount\":2.5}]}";

        /// <summary>
        /// Filter of this merchant's share-transfer callback rows, used with CallBackStatus and to
        /// read their TransactionAmount in Id order.
        /// </summary>
        private string Transfers => "MerchantRefId = " + merchantRefId + " AND CallBackType = " + (int)MOMOPayCallBackType.TransactionRefundFromMerchantToMOMO;

        /// <summary>
        /// Highest CallBackStatus of the matching rows, or 0 when none exists yet; the tests wait
        /// for above 0 to see a row appear and above 1 to see it move past its first status.
        /// </summary>
        private static long CallBackStatus(string where) =>
            Convert.ToInt64(Scalar("SELECT coalesce(max(CallBackStatus), 0) FROM MomoPayCallBackRequest WHERE " + where));

        /// <summary>The transaction of a paid request to pay (its MoMo reference's external id).</summary>
        private static long Paid(JObject status)
        {
            Assert.True((bool)status["Success"], (string)status["Message"]);
            // ResponseStr is JSON held as a string inside the reply, so it is parsed a second
            // time; Convert.ToInt64 accepts externalId as a string or a number.
            return Convert.ToInt64(JObject.Parse((string)status["ResponseStr"])["externalId"]);
        }

        /// <summary>Refunds the merchant's own share of a paid request to pay and asks MoMo its state until it is done.</summary>
        private void Refund(long transactionId, long amount, long commission)
        {
            // The refund names the request-to-pay callback row by its IdGuid and carries amounts
            // in minor units, for example 9750 with a commission of 250 for the 100.00 share; the
            // same transaction is both TransactionId and MasterTransactionId.
            var request = JObject.FromObject(new
            {
                ReferenceForR2P = Scalar("SELECT IdGuid::text FROM MomoPayCallBackRequest WHERE TransactionId = " + transactionId + " AND CallBackType = " + (int)MomoPayCallBackType.RequestToPay),
                TransactionAmount = amount, TransactionCommissionAmount = commission, TransactionId = transactionId, MasterTransactionId = transactionId,
                MerchantRefId = merchantRefId, TerminalNodeId = Scalar("SELECT TerminalNodeId FROM Transactions WHERE ID = " + transactionId)
            });
            var refund = Post("/Cube/MomoPayRefundService", request);
            Assert.True((bool)refund["Success"]);
            // The refund's ReferenceId is added to the same request object, so each status check
            // posts the refund's data plus that reference.
            request["ReferenceId"] = refund["ReferenceId"];
            // Each poll posts a status check and then reads the refund's callback row. It stops
            // once the status is above 1 or after about 60 s, and the status must then be
            // Successful.
            Assert.Equal((long)MomoPayCallBackStatus.Successful, WaitFor(() =>
            {
                Post("/Cube/MomoPayCheckRefundStatusService", request);
                return CallBackStatus("IdGuid = '" + refund["ReferenceId"] + "'");
            }, s => s > 1, 60));
        }

        [Fact]
        public void A_request_to_pay_of_42_75_is_stored_in_minor_units_and_its_SMS_says_42_75()
        {
            // 42.75 is sent as text and must be stored as 4275, that is times 100, and the SMS for
            // that transaction must show 42.75 EGP again.
            var paid = Paid(RequestToPay("233240000201", null, "42.75"));
            Assert.Equal(4275m, Convert.ToDecimal(Scalar("SELECT Amount FROM Transactions WHERE ID = " + paid)));
            Assert.True((bool)Post("/Cube/SendSms", new
            {
                MerchantId = merchantId, TerminalId = terminalId, MobileNumber = "233240000201", TransactionId = paid.ToString(), NotificationData = new { NotificationType = 1 }
            })["Success"]);
            var sms = JArray.Parse(Client.GetStringAsync("http://127.0.0.1:" + SmsPort + "/messages").Result).Last(m => ((string)m["Text"]).Contains(merchantId));
            Assert.Contains("42.75 EGP", (string)sms["Text"]);

            // a request to pay of a stored order of 42.75 that asks another amount is refused
            var order = Convert.ToInt64(Scalar("INSERT INTO Transactions (Date, Amount, CurrencyId, MerchantRefId, TxnTypeId) VALUES (now(), 4275, 818, " + merchantRefId + ", 1) RETURNING ID"));
            // The stored order's ID goes as TxnId with 1.00, while the order holds 4275 minor
            // units.
            Assert.False((bool)AskToPay("233240000201", null, "1.00", order)["Success"]);
        }

        [Fact]
        public void A_paid_request_to_pay_is_one_approved_transaction_with_its_reference_and_one_credit()
        {
            var paid = Paid(RequestToPay("233240000201", null));
            // For the URN of the paid transaction, counts approved non-refund transactions and
            // their positive AMS entries; "1 1" means one transaction and exactly one credit.
            Assert.Equal("1 1", Scalar("SELECT count(DISTINCT t.ID) || ' ' || count(a.Id) FROM Transactions t LEFT JOIN AMSTransactions a ON a.TxnId = t.ID AND a.Amount > 0"
                + " WHERE t.ResponseCode = 0 AND NOT t.IsRefund AND t.URN = (SELECT URN FROM Transactions WHERE ID = " + paid + ")"));
        }

        [Fact]
        public void A_share_is_transferred_from_the_OVA_with_its_commission_a_refunded_one_is_not_and_a_refund_after_the_transfer_is_taken_back_at_the_next()
        {
            var unknownWallet = RequestToPay("233249" + suffix, null);
            Assert.False((bool)unknownWallet["Success"]);
            Assert.Equal("The payer's wallet does not exist", (string)unknownWallet["Message"]);

            var paid = Paid(RequestToPay("233240000201", OwnShare));
            // 9750 is the 100.00 share less its 2.50 commission in minor units: 10000 − 250.
            Assert.Equal(9750L, Convert.ToInt64(Scalar("SELECT NetAmount FROM MomoPayTransferAfterDeliveryStatus WHERE TransactionId = " + paid)));
            WaitFor(() => CallBackStatus(Transfers), s => s > 0, 90); // the recurring job has just run: the next is at least 15 s away
            // A 42.75 payment refunded in full before the job reaches it; the transfer rows read
            // below must not include it.
            Refund(Paid(RequestToPay("233240000201", null, "42.75")), 4275, 0);
            // The first transfer must end Successful before the paid share is refunded, so that
            // the refund comes after its transfer.
            Assert.Equal((long)MomoPayCallBackStatus.Successful, WaitFor(() => CallBackStatus(Transfers), s => s > 1, 60));
            Refund(paid, 9750, 250);

            // This 100.00 payment (10000) is expected to be transferred less the 9750 refunded
            // after the first transfer, which gives the second transfer of 250 read below.
            var next = Paid(RequestToPay("233240000201", null));
            Assert.Equal(true, WaitFor(() => Scalar("SELECT IsSettled FROM MomoPayTransferAfterDeliveryStatus WHERE TransactionId = " + next), s => true.Equals(s), 90));
            Assert.Equal("9750 250", Scalar("SELECT string_agg(TransactionAmount::text, ' ' ORDER BY Id) FROM MomoPayCallBackRequest WHERE " + Transfers));
            // The commission merchant's commission transfer must get past Processing and end
            // RanSuccessfully.
            Assert.Equal((long)MomoPayCallBackStatus.RanSuccessfully, WaitFor(() => CallBackStatus("MerchantRefId = " + commissionMerchantRefId
                + " AND CallBackType = " + (int)MomoPayCallBackType.TransferCommission), s => s > (long)MomoPayCallBackStatus.Processing, 60));
        }

        [Fact]
        public void A_share_refunded_in_part_before_its_transfer_is_transferred_less_its_refund()
        {
            // The first payment's transfer is the one awaited on the next line.
            Paid(RequestToPay("233240000201", OwnShare));
            WaitFor(() => CallBackStatus(Transfers), s => s > 0, 90); // the recurring job has just run: the next is at least 15 s away
            var paid = Paid(RequestToPay("233240000201", OwnShare));
            // Refunds 30.00 of the second 97.50 share before its transfer, so the expected
            // transfers are 9750 for the first share and 9750 − 3000 = 6750 for this one.
            Refund(paid, 3000, 0);
            Assert.Equal(true, WaitFor(() => Scalar("SELECT IsSettled FROM MomoPayTransferAfterDeliveryStatus WHERE TransactionId = " + paid), s => true.Equals(s), 90));
            Assert.Equal("9750 6750", Scalar("SELECT string_agg(TransactionAmount::text, ' ' ORDER BY Id) FROM MomoPayCallBackRequest WHERE " + Transfers));
        }

        [Fact]
        public void A_refund_after_the_transfer_beyond_the_next_share_is_paid_back_by_a_request_to_pay_from_the_merchants_wallet()
        {
            var paid = Paid(RequestToPay("233240000201", OwnShare));
            // The share must be settled before it is refunded, so the refund lands after its
            // transfer.
            Assert.Equal(true, WaitFor(() => Scalar("SELECT IsSettled FROM MomoPayTransferAfterDeliveryStatus WHERE TransactionId = " + paid), s => true.Equals(s), 90));
            Refund(paid, 9750, 250);
            // The next payment is only 42.75, less than the 97.50 refunded, so the rest is
            // expected to be asked of the merchant's own wallet.
            var next = Paid(RequestToPay("233240000201", null, "42.75"));

            // Callback rows of the request to pay from the merchant's wallet to the OVA.
            string debt = "MerchantRefId = " + merchantRefId + " AND CallBackType = " + (int)MomoPayCallBackType.R2PMerchantToOVA;
            // Waits up to about 90 s for that request to be created and reads its IdGuid.
            var reference = WaitFor(() => Scalar("SELECT IdGuid::text FROM MomoPayCallBackRequest WHERE " + debt), r => r != null, 90);
            Thread.Sleep(4000); // MoMo ends it 2 s after taking it (wallets.json); the poller would check it 5 minutes later
            // Posts the status check the poller would make, with the debt row's ids, MerchantDebt
            // 9750 and the collection host found by HostRefId = suffix.
            Post("/Cube/MTNR2PMerchantToOVAStatusService", new
            {
                Id = reference, MerchantRefId = merchantRefId, TransactionId = Scalar("SELECT TransactionId FROM MomoPayCallBackRequest WHERE " + debt),
                TerminalNodeId = Scalar("SELECT TerminalNodeId FROM MomoPayCallBackRequest WHERE " + debt), MerchantDebt = 9750,
                HostId = Scalar("SELECT HostId FROM Host WHERE HostRefId = " + suffix)
            });
            // The check is expected to store MoMo's reply in that row's ResponseStr.
            var paidBack = JObject.Parse((string)Scalar("SELECT ResponseStr FROM MomoPayCallBackRequest WHERE " + debt));
            // 54.75 is the 97.50 refunded less the 42.75 next payment, paid from the merchant's
            // wallet 233240000101.
            Assert.Equal("SUCCESSFUL 54.75 233240000101", paidBack["status"] + " " + paidBack["amount"] + " " + paidBack["payer"]["partyId"]);
            Assert.Equal((long)MomoPayCallBackStatus.Successful, CallBackStatus(debt));
            Assert.Equal(next + " true", Scalar("SELECT string_agg(TransactionId || ' ' || IsSettled, ' ') FROM MomoPayTransferAfterDeliveryStatus WHERE MerchantRefId = "
                + merchantRefId + " AND HoldReason = " + (int)MomoPayTransferAfterDeliveryHoldReason.R2POVAResponse)); // it settles the share it held, no other
            // Besides the first 9750, no transfer row exists; the held 42.75 share is settled
            // without a transfer of its own.
            Assert.Equal("9750", Scalar("SELECT string_agg(TransactionAmount::text, ' ') FROM MomoPayCallBackRequest WHERE " + Transfers));
        }
    }
}
