/*
 * Runs card and QR payments for one trial merchant against the running Cube and checks both the
 * JSON answers and the database rows they leave. Before each test, the constructor points that
 * merchant at the DEMO bank with MPGS and enforced 3-D Secure, and gives it a copy of merchant
 * 1700001's MPGS account. After each test, Dispose removes the rows those payments add and then
 * runs the base cleanup. Every Cube call goes through PayLink. A card payment is PayByCard, then
 * AuthenticateAtAcs to get a PaRes from the bank host's ACS page, then a second DorreNoCard call
 * carrying the token. QR cases build an order and its QR transaction with NewOrderWithQR and read
 * its flags back through QRStatus.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The pay page's payments through the started Cube (bash start.sh) as PayInterface posts them, for a web shop of the
    /// demo bank made with SQL (3-D Secure enforced, cards through the bank's MPGS host on the bank-host stand-in).
    /// </summary>
    public class PayPageTests : InvoiceCloudTestBase
    {
        /// <summary>
        /// Base address of the bank host: port BANKHOST_PORT, else 8500. It is used only to check
        /// that the ACS page of a waiting 3-D Secure payment is served from it.
        /// </summary>
        private static readonly string BankHost = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BANKHOST_PORT") ?? "8500");

        // the stand-in's card of the tests: enrolled in 3-D Secure, password (PIN) 4321, expiry 2911, CVV 321
        private const string Card = "5123450000000057";

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test and
        /// Dispose runs after it. Each statement ends in RETURNING, which gives Scalar a single
        /// value to read back.
        /// </summary>
        public PayPageTests()
        {
            Scalar("UPDATE Merchant SET BankId = (SELECT Id FROM Bank WHERE Code = 'DEMO'), IsTerminalsActive = true, IsMPGS = true, "
                   + "Enforce3DSecure = true WHERE MerchantId = " + Mid + " RETURNING MerchantRefId");
            // Copies merchant 1700001's MPGS account row (user name, password, URL, name and host)
            // under this merchant's MerchantRefId. If 1700001 has no account row, nothing is
            // inserted.
            Scalar("INSERT INTO MPGSAccount (UserName, Password, URL, MerchantName, MerchantRefId, BankHostId) SELECT a.UserName, a.Password, "
                   + "a.URL, a.MerchantName, m.MerchantRefId, a.BankHostId FROM MPGSAccount a JOIN Merchant d ON d.MerchantRefId = a.MerchantRefId "
                   + "AND d.MerchantId = 1700001, Merchant m WHERE m.MerchantId = " + Mid + " RETURNING Id");
        }

        public override void Dispose()
        {
            // This subquery text is pasted into three of the deletes, so each one looks up the
            // merchant's MerchantRefId when it runs.
            string merchant = "(SELECT MerchantRefId FROM Merchant WHERE MerchantId = " + Mid + ")";
            Scalar("DELETE FROM ThreeDSTransaction WHERE MerchantRefId = " + merchant + " RETURNING TxnId");
            // MPGS transactions carry the Cube transaction they belong to (CubeOriginalTxnId), so
            // they are found through the Transactions rows of terminal Mid.
            Scalar("DELETE FROM MPGSTransaction WHERE CubeOriginalTxnId IN (SELECT Id FROM Transactions WHERE TerminalId = " + Mid + ") RETURNING Id");
            Scalar("DELETE FROM MPGSAccount WHERE MerchantRefId = " + merchant + " RETURNING Id");
            Scalar("DELETE FROM ShadowBalance WHERE MerchantRefId = " + merchant + " RETURNING MerchantRefId");
            // The test's own rows are removed first, and the base class cleanup runs last.
            base.Dispose();
        }

        [Fact]
        public void Card_payment_waits_for_3DSecure_and_is_made_once_the_holder_authenticates_at_the_ACS()
        {
            // A card payment with the card's right expiry and CVV does not pay yet. It answers
            // Success with ChallengeRequired, a ThreeDSTxnId token, and a ThreeDSUrl pointing the
            // holder to the checker page for that token.
            var challenge = PayByCard("2911", "321");
            Assert.True((bool)challenge["Success"], (string)challenge["Message"]);
            Assert.True((bool)challenge["ChallengeRequired"]);
            string token = (string)challenge["ThreeDSTxnId"];
            Assert.Contains("/ThreeDSChecker/Check3DS?token=" + token, (string)challenge["ThreeDSUrl"]);

            // The first password, 0000, is wrong and the second is right. The PaRes is read from
            // the page after the last attempt, so one failed try followed by the right password
            // still authenticates.
            var paRes = AuthenticateAtAcs(token, "0000", "4321");
            var paid = PayLink("DorreNoCard", new { ThreeDSTxnId = token, ThreeDSResponseData = paRes });
            Assert.True((bool)paid["Success"], (string)paid["Message"]);
            // SystemReference is the Id of the Transactions row, and ResponseCode 0 there is how
            // an approved payment is stored.
            long reference = (long)paid["SystemReference"];
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT ResponseCode FROM Transactions WHERE Id = " + reference)));
            // The & on both sides makes the match exact: SystemReference=12 cannot pass for 123.
            Assert.Contains("Success=True&", (string)paid["ReturnURL"]);
            Assert.Contains("&SystemReference=" + reference + "&", (string)paid["ReturnURL"]);

            // the token pays once
            Assert.False((bool)PayLink("DorreNoCard", new { ThreeDSTxnId = token, ThreeDSResponseData = paRes })["Success"]);
        }

        [Fact]
        public void Card_holder_failing_3DSecure_or_a_wrong_CVV_pays_nothing()
        {
            // Only the token is kept from this first payment; its answer is not checked here.
            string token = (string)PayByCard("2911", "321")["ThreeDSTxnId"];
            // Three wrong passwords in a row; the PaRes taken from the page after the third one
            // does not authenticate the holder.
            var paRes = AuthenticateAtAcs(token, "1111", "2222", "3333");
            var refused = PayLink("DorreNoCard", new { ThreeDSTxnId = token, ThreeDSResponseData = paRes });
            Assert.False((bool)refused["Success"]);
            Assert.Contains("Success=False&", (string)refused["ReturnURL"]);

            // Same card with CVV 999 and the right password. Authentication passes, but the
            // payment is declined with action code 05.
            token = (string)PayByCard("2911", "999")["ThreeDSTxnId"];
            var declined = PayLink("DorreNoCard", new { ThreeDSTxnId = token, ThreeDSResponseData = AuthenticateAtAcs(token, "4321") });
            Assert.False((bool)declined["Success"]);
            Assert.Equal("05", (string)declined["ActionCode"]);
            // This covers both attempts: no approved row exists for terminal Mid.
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT count(*) FROM Transactions WHERE ResponseCode = 0 AND TerminalId = " + Mid)));
        }

        [Fact]
        public void QR_status_tells_a_cancelled_order_one_paid_otherwise_and_one_that_had_its_payments_from_its_own_payment()
        {
            // Item1 is the order's reference and Item2 is the Id of the QR's own Transactions row.
            var paidOtherwise = NewOrderWithQR(1);
            Assert.False((bool)QRStatus(paidOtherwise.Item2)["IsAlreadyPaid"]);
            // Confirm pays the order through ConfirmPaymentOrder rather than through the QR's
            // transaction. The order then reads IsAlreadyPaid while IsPaid stays false.
            Confirm(paidOtherwise.Item1);
            var status = QRStatus(paidOtherwise.Item2);
            Assert.True((bool)status["IsAlreadyPaid"]);
            Assert.False((bool)status["IsPaid"]);

            // An order allowing two payments: after one confirmation the maximum is not reached,
            // after the second it is. Reaching the maximum does not set IsAlreadyPaid.
            var full = NewOrderWithQR(2);
            Confirm(full.Item1);
            Assert.False((bool)QRStatus(full.Item2)["IsReachedMaxNumOfPayment"]);
            Confirm(full.Item1);
            status = QRStatus(full.Item2);
            Assert.True((bool)status["IsReachedMaxNumOfPayment"]);
            Assert.False((bool)status["IsAlreadyPaid"]);

            var cancelled = NewOrderWithQR(1);
            // CancelPaymentOrder takes the numeric InvoiceOrders Id, so it is looked up by
            // OrderKey, which holds the order reference.
            long cancelledId = Convert.ToInt64(Scalar("SELECT Id FROM InvoiceOrders WHERE OrderKey = '" + cancelled.Item1 + "'"));
            Assert.True((bool)Post(Cube + "/Cube/CancelPaymentOrder", new { OrderId = cancelledId, Status = 6 })["Success"]);
            Assert.True((bool)QRStatus(cancelled.Item2)["IsCancelled"]);

            var open = NewOrderWithQR(1);
            // Setting the QR's own transaction to ResponseCode 0 makes the order paid through its
            // own payment: IsPaid is true and neither other flag is set.
            Scalar("UPDATE Transactions SET ResponseCode = 0 WHERE Id = " + open.Item2 + " RETURNING Id");
            status = QRStatus(open.Item2);
            Assert.True((bool)status["IsPaid"]);
            Assert.False((bool)status["IsAlreadyPaid"] || (bool)status["IsCancelled"]);
        }

        private JObject PayByCard(string expiry, string cvv)
        {
            // A fixed amount of 1234 with a web-request flag and a return URL. MerchantReference
            // is REF followed by the merchant id.
            return PayLink("DorreNoCard", new
            {
                PAN = Card, DateExpiration = expiry, cvv2 = cvv, AmountTrxn = 1234, CurrencyCodeTrxn = "818", CardHolderName = "Trial payer",
                MerchantReference = "REF" + Mid, IsWebRequest = true, ReturnURL = "http://127.0.0.1/Home/Check3DSecure"
            });
        }

        /// <summary>As ThreeDSChecker/Check3DS and the holder do: the waiting payment's ACS page, then the passwords; answers the PaRes.</summary>
        private string AuthenticateAtAcs(string token, params string[] passwords)
        {
            // Fetch3DTransaction looks up the waiting 3-D Secure transaction by its token. It
            // answers the ACS address and the fields the ACS form needs.
            var waiting = PayLink("Fetch3DTransaction", new { TransactionToken = token });
            Assert.True((bool)waiting["Success"], (string)waiting["Message"]);
            var trxn = waiting["ThreeDSTrxn"];
            Assert.StartsWith(BankHost + "/acs", (string)trxn["PaymentServerURL"]);
            string page = null;
            // Each password is a separate post with the same PaReq, TermUrl and MD; only the
            // response to the last post is kept.
            foreach (var password in passwords)
            {
                page = Client.PostAsync((string)trxn["PaymentServerURL"], new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "PaReq", (string)trxn["Command"] }, { "TermUrl", (string)trxn["ResponseURL"] }, { "MD", (string)trxn["MerchTxnRef"] },
                    { "Password", password }
                })).Result.Content.ReadAsStringAsync().Result;
            }
            // Reads the hidden PaRes field of the last page; if the field is absent, the result is
            // an empty string. With no passwords at all, page stays null and Regex.Match throws.
            return Regex.Match(page, "name=\"PaRes\" value=\"([^\"]+)\"").Groups[1].Value;
        }

        /// <summary>A payment order of the Cube (as the pay page's QR link makes one) and the QR the pay page shows for it.</summary>
        private Tuple<string, long> NewOrderWithQR(int maxPayments)
        {
            // The same time string goes into the request body and into the signed fields, so the
            // hmac covers the values actually sent.
            string time = DateTime.Now.ToString("yyMMddHHmmss");
            var order = Post(Invc + "/InitiateOrder", new
            {
                TxnDateTime = time, MerchantId, TerminalId = MerchantId, Amount = 12.5m, Currency = 818, MaxNumberOfPayment = maxPayments,
                hmac = Sign(new Dictionary<string, string> { { "TxnDateTime", time }, { "TerminalId", Mid }, { "MerchantId", Mid } })
            });
            string poid = (string)order["OrderRefId"];
            // The bill number is the order reference, and the amount and currency are the order's
            // own (12.5, 818).
            var qr = PayLink("GenerateQRService", new { OrderId = poid, BillNumber = poid, Amount = 12.5m, Currency = "818" });
            Assert.True((bool)qr["Success"], (string)qr["Message"]);
            return Tuple.Create(poid, (long)qr["TxnId"]);
        }

        private void Confirm(string poid)
        {
            // Each call uses a new PaymentRefNumber (R plus 32 hex digits), so two confirmations
            // of one order count as two separate payments.
            Assert.True((bool)PayLink("ConfirmPaymentOrder", new { OrderId = poid, PaymentRefNumber = "R" + Guid.NewGuid().ToString("N"), BraroNiaTxnSource = "QPAY" })["Success"]);
        }

        private JObject QRStatus(long txnId)
        {
            // Success is asserted here so that a failed lookup fails at this point rather than
            // later, when a flag is read.
            var status = PayLink("CheckTxnStatusService", new { TxnId = txnId });
            Assert.True((bool)status["Success"], (string)status["Message"]);
            return status;
        }

        /// <summary>A pay-link request of the trial merchant and terminal (SecureHashEnabled is off by default).</summary>
        private JObject PayLink(string action, object request)
        {
            // The caller's fields are serialized first. The three fields set next overwrite any
            // fields with the same names.
            var body = JObject.FromObject(request);
            body["MerchantId"] = Mid;
            body["TerminalId"] = Mid;
            // 17 digits of local time plus four hex characters from a new Guid make 21 characters,
            // so two requests in the same millisecond still differ.
            body["DateTimeLocalTrxn"] = DateTime.Now.ToString("yyyyMMddHHmmssfff") + Guid.NewGuid().ToString("N").Substring(0, 4);
            return Post(Cube + "/Cube/" + action, body);
        }
    }
}
