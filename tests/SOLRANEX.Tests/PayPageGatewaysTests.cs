/*
 * Pays through the Cube's pay-link actions as the base class's test merchant Mid. The constructor
 * attaches Mid to the bank and gateway accounts of merchant 2400001, and Dispose removes what the
 * tests left. Card payments that need 3-D Secure return a challenge. The test then fetches the
 * waiting 3-D Secure transaction, plays the payer against the URLs it names, and hands the result
 * back to DorreNoCard. Every request goes through PayLink, which adds the merchant, the terminal
 * and a unique local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The pay page's other gateways through the started Cube and the bank-host stand-in, for a web shop of the demo bank made
    /// with SQL (3-D Secure enforced): the card's route leads to CyberSource (BIN 411111) or EPG (BIN 400056) 3-D Secure,
    /// Samsung Pay and Apple Pay wallets, a customer's saved cards and a local invoice paid by card.
    /// </summary>
    public class PayPageGatewaysTests : InvoiceCloudTestBase
    {
        private static readonly string BankHost = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BANKHOST_PORT") ?? "8500");
        /// <summary>
        /// Redirects are not followed, so the Samsung Pay sheet's 302 response and its Location
        /// header can be read.
        /// </summary>
        private static readonly HttpClient Browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        // the stand-in's cards of the tests: PIN 4321, expiry 2911, CVV 321; the CyberSource one is enrolled in 3-D Secure
        private const string CyberSourceCard = "4111110000000037", EpgCard = "4000560000000024";

        /// <summary>
        /// Returns SQL text, not a value: it is pasted into statements so the database resolves the
        /// test merchant's MerchantRefId itself.
        /// </summary>
        private string Merchant
        {
            get { return "(SELECT MerchantRefId FROM Merchant WHERE MerchantId = " + Mid + ")"; }
        }

        public PayPageGatewaysTests()
        {
            // Copies the bank and gateway account Ids of merchant 2400001 onto the test merchant.
            // It also turns on terminals, CyberSource and EPG, and enforces 3-D Secure.
            Scalar("UPDATE Merchant m SET BankId = d.BankId, IsTerminalsActive = true, IsCyberSource = true, IsEPG = true, Enforce3DSecure = true, "
                   + "EPGAccountId = d.EPGAccountId, ApplePayAccountId = d.ApplePayAccountId, TokenizationAccountId = d.TokenizationAccountId "
                   + "FROM Merchant d WHERE d.MerchantId = 2400001 AND m.MerchantId = " + Mid + " RETURNING m.MerchantRefId");
            // Clones 2400001's CyberSource account under a Samsung Pay service Id of its own,
            // 'SPAY' plus Mid, attached to the test merchant.
            Scalar("INSERT INTO CyberSourceAccount (MerchantId, KeyId, SecretKey, SamsungPayServiceId, MerchantRefId, BankHostId) SELECT MerchantId, KeyId, "
                   + "SecretKey, 'SPAY" + Mid + "', " + Merchant + ", BankHostId FROM CyberSourceAccount WHERE SamsungPayServiceId = 'SPAY2400001' RETURNING Id");
            // Clones the MPGS account that 2400001 holds on the bank host with HostRefId 24007,
            // attached to the test merchant.
            Scalar("INSERT INTO MPGSAccount (UserName, Password, URL, MerchantName, MerchantRefId, BankHostId) SELECT a.UserName, a.Password, a.URL, "
                   + "a.MerchantName, " + Merchant + ", a.BankHostId FROM MPGSAccount a JOIN BankHost h ON h.Id = a.BankHostId AND h.HostRefId = 24007 "
                   + "JOIN Merchant d ON d.MerchantRefId = a.MerchantRefId AND d.MerchantId = 2400001 RETURNING Id");
        }

        public override void Dispose()
        {
            // PayLink sends Mid as TerminalId, so every transaction of these tests is found
            // through it.
            string transactions = "(SELECT Id FROM Transactions WHERE TerminalId = " + Mid + ")";
            // Rows that refer to the test transactions or to the merchant are deleted before
            // base.Dispose runs.
            Scalar("DELETE FROM TransactionsToken WHERE OriginalTrxnId IN " + transactions + " RETURNING OriginalTrxnId");
            Scalar("DELETE FROM MPGSTransaction WHERE CubeOriginalTxnId IN " + transactions + " RETURNING Id");
            foreach (var table in new[] { "ThreeDSTransaction", "CyberSourceAccount", "MPGSAccount", "ShadowBalance" })
                Scalar("DELETE FROM " + table + " WHERE MerchantRefId = " + Merchant + " RETURNING 1");
            // Payments go before invoices, and invoices before billers, following how each row
            // refers to the next.
            Scalar("DELETE FROM Payments WHERE InvoiceId IN (SELECT i.Id FROM Invoices i JOIN Billers b ON b.Id = i.BillerId WHERE b.MerchantId = " + Mid + ") RETURNING Id");
            Scalar("DELETE FROM Invoices WHERE BillerId IN (SELECT Id FROM Billers WHERE MerchantId = " + Mid + ") RETURNING Id");
            Scalar("DELETE FROM Billers WHERE MerchantId = " + Mid + " RETURNING Id");
            Scalar("DELETE FROM Accounts WHERE Name = 'Trial account " + Mid + "' RETURNING Id");
            base.Dispose();
        }

        [Fact]
        public void Card_holder_authenticates_at_the_gateway_that_the_card_route_leads_to()
        {
            var challenge = PayByCard(CyberSourceCard, "321");
            // The CyberSource card's route leads to CYBERSOURCE. The waiting transaction carries
            // the ACS URL, the PaReq in Command and the return URL.
            Assert.Equal("CYBERSOURCE", (string)challenge["GatewayType"]);
            var trxn = Waiting((string)challenge["ThreeDSTxnId"]);
            // Posting PaReq, TermUrl and the card's PIN acts as the cardholder at the ACS, whose
            // reply page holds the PaRes that completes the payment.
            string acs = Form((string)trxn["PaymentServerURL"], new Dictionary<string, string>
            {
                { "PaReq", (string)trxn["Command"] }, { "TermUrl", (string)trxn["ResponseURL"] }, { "Password", "4321" }
            });
            var paid = PayLink("DorreNoCard", new { ThreeDSTxnId = (string)challenge["ThreeDSTxnId"], ThreeDSResponseData = Field(acs, "PaRes") });
            Assert.True((bool)paid["Success"], (string)paid["Message"]);

            challenge = PayByCard(EpgCard, "321");
            Assert.Equal("EPG", (string)challenge["GatewayType"]);
            trxn = Waiting((string)challenge["ThreeDSTxnId"]);
            // CVV 999 differs from the card's 321. The EPG flow runs through, but the payment is
            // declined and its return URL reports Success=False.
            var card = new Dictionary<string, string> { { "TransactionID", (string)trxn["ThreeDSXID"] }, { "CardNumber", EpgCard }, { "ExpiryYear", "29" }, { "ExpiryMonth", "11" }, { "CVV", "999" } };
            // Called only for its assertion that the EPG page returned a TransactionID field.
            Field(Form((string)trxn["PaymentServerURL"], card), "TransactionID");
            // Returned wraps {"TransactionID": xid} as base64 JSON, the shape that is passed on
            // from a gateway's return query.
            var declined = PayLink("DorreNoCard", new { ThreeDSTxnId = (string)challenge["ThreeDSTxnId"], ThreeDSResponseData = Returned("TransactionID", (string)trxn["ThreeDSXID"]) });
            Assert.False((bool)declined["Success"]);
            Assert.Contains("Success=False&", (string)declined["ReturnURL"]);
        }

        [Fact]
        public void Samsung_Pay_and_Apple_Pay_pay_the_wallet_card_once()
        {
            var samsung = PayLink("InitiateSamsungPay", new { AmountTrxn = 1500, CurrencyCodeTrxn = "818", ReturnURL = "http://127.0.0.1/Home/Check3DSecure" });
            Assert.True((bool)samsung["Success"], (string)samsung["Message"]);
            // The value after CheckWallet?token= is the token of the wallet payment's waiting 3-D
            // Secure transaction.
            string token = Regex.Match((string)samsung["ThreeDSUrl"], "CheckWallet\\?token=(\\w+)").Groups[1].Value;
            var trxn = Waiting(token);
            Assert.Equal("SAMSUNG", (string)trxn["GatewayType"]);
            // Command holds JSON whose href is the payment sheet. Posting the card and PIN there
            // answers with a redirect whose Location carries ref_id.
            var sheet = Browser.PostAsync((string)JObject.Parse((string)trxn["Command"])["href"], new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "CardNumber", CyberSourceCard }, { "Pin", "4321" }
            })).Result;
            Assert.Equal(HttpStatusCode.Redirect, sheet.StatusCode);
            string referenceId = Regex.Match(sheet.Headers.Location.ToString(), "ref_id=(\\w+)").Groups[1].Value;
            var paid = PayLink("DorreNoCard", new { ThreeDSTxnId = token, ThreeDSResponseData = Returned("ref_id", referenceId) });
            Assert.True((bool)paid["Success"], (string)paid["Message"]);
            Assert.Contains("IsSamsungPay=True&Success=True&", (string)paid["ReturnURL"]);

            Assert.NotNull((string)PayLink("ApplePayStartSession", new { })["merchantSessionIdentifier"]);
            // The Apple Pay token is issued by the bank host at /applepay/token from the card and
            // its PIN.
            string wallet = Browser.PostAsync(BankHost + "/applepay/token", new StringContent("{\"card\":\"" + CyberSourceCard + "\",\"pin\":\"4321\"}")).Result.Content.ReadAsStringAsync().Result;
            var applePay = new { ApplePayPaymentToken = wallet, AmountTrxn = 1600, CurrencyCodeTrxn = "818", IsWebRequest = true };
            // The same wallet payment is sent twice: the first call succeeds and the second is
            // refused.
            Assert.True((bool)PayLink("DorreNoCard", applePay)["Success"]);
            Assert.False((bool)PayLink("DorreNoCard", applePay)["Success"]);
        }

        [Fact]
        public void Saved_card_is_listed_for_its_customer_only_and_pays_with_its_CVV()
        {
            // Disable3DS skips the challenge, so one call both pays and stores the card, returning
            // TokenCustomerId.
            var saved = PayLink("DorreNoCard", new
            {
                PAN = EpgCard, DateExpiration = "2911", cvv2 = "321", AmountTrxn = 1700, CurrencyCodeTrxn = "818", IsWebRequest = true, Disable3DS = true,
                IsSaveCard = true, TokenCardAliasName = "Salary card"
            });
            Assert.True((bool)saved["Success"], (string)saved["Message"]);
            string customer = (string)saved["TokenCustomerId"];
            var cards = PayLink("GetAllCardsForCustomerToken", new { CustomerId = customer, SessionId = "S" + Mid })["cardsLists"];
            // The display name joins the alias, the masked PAN (the first six and last four digits
            // of 4000560000000024) and the expiry "2911" shown as 11/29.
            Assert.Equal("Salary card 400056******0024 11/29", (string)cards.Single()["DisplayName"]);
            // Another customer Id gets an empty card list.
            Assert.Empty(PayLink("GetAllCardsForCustomerToken", new { CustomerId = "other" + Mid, SessionId = "S" })["cardsLists"]);

            var payment = new { TokenCardId = (long)cards[0]["CardId"], TokenCustomerId = customer, cvv2 = "321", AmountTrxn = 1800, CurrencyCodeTrxn = "818", IsWebRequest = true, Disable3DS = true };
            Assert.True((bool)PayLink("DorreNoCard", payment)["Success"]);
            // The same card Id sent under another customer is refused.
            Assert.False((bool)PayLink("DorreNoCard", new { payment.TokenCardId, TokenCustomerId = "other", payment.cvv2, payment.AmountTrxn, payment.CurrencyCodeTrxn })["Success"]);
        }

        [Fact]
        public void Local_invoice_paid_by_card_is_marked_paid()
        {
            long biller = Convert.ToInt64(Scalar("INSERT INTO Billers (Name, MerchantId) VALUES ('Trial bills', " + Mid + ") RETURNING Id"));
            long account = Convert.ToInt64(Scalar("INSERT INTO Accounts (Name, ReferenceNumber1) VALUES ('Trial account " + Mid + "', 'A" + Mid + "') RETURNING Id"));
            // The invoice is numbered Mid, for 19.00 and expiring in a day; the payment below
            // sends AmountTrxn 1900 against it.
            Scalar("INSERT INTO Invoices (Number, Amount, BillerId, AccountId, CurrencyId, ExpireDate) SELECT " + Mid + ", 19.00, " + biller
                   + ", " + account + ", Id, now() + interval '1 day' FROM Currencies WHERE Code = 818 RETURNING Id");
            var paid = PayLink("DorreNoCard", new
            {
                PAN = EpgCard, DateExpiration = "2911", cvv2 = "321", AmountTrxn = 1900, CurrencyCodeTrxn = "818", IsWebRequest = true, Disable3DS = true,
                InvoiceNo = Mid, BillerId = biller, IsLocalInvoice = true, IsICNotify = true
            });
            Assert.True((bool)paid["Success"], (string)paid["Message"]);
            // After payment the invoice's Status is 1, and its Payments row holds the response's
            // SystemReference.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT Status FROM Invoices WHERE BillerId = " + biller)));
            Assert.Equal(paid["SystemReference"].ToString(), (string)Scalar("SELECT p.SystemReferenceNumber FROM Payments p JOIN Invoices i ON i.Id = p.InvoiceId WHERE i.BillerId = " + biller));
        }

        private JObject PayByCard(string pan, string cvv)
        {
            var challenge = PayLink("DorreNoCard", new
            {
                PAN = pan, DateExpiration = "2911", cvv2 = cvv, AmountTrxn = 1400, CurrencyCodeTrxn = "818", IsWebRequest = true,
                ReturnURL = "http://127.0.0.1/Home/Check3DSecure"
            });
            // An enrolled card must come back with ChallengeRequired instead of a finished
            // payment; the Cube's message is shown if it does not.
            Assert.True((bool)challenge["ChallengeRequired"], (string)challenge["Message"]);
            return challenge;
        }

        private JToken Waiting(string token)
        {
            // Fetch3DTransaction must succeed. Its ThreeDSTrxn carries the gateway type, the URLs
            // and the command the payer side needs.
            var waiting = PayLink("Fetch3DTransaction", new { TransactionToken = token });
            Assert.True((bool)waiting["Success"], (string)waiting["Message"]);
            return waiting["ThreeDSTrxn"];
        }

        private static string Form(string url, Dictionary<string, string> fields)
        {
            return Browser.PostAsync(url, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
        }

        private static string Field(string page, string name)
        {
            // [^\"]+ needs a non-empty value. On failure, the whole page is printed as the
            // assertion message.
            var value = Regex.Match(page, "name=\"" + name + "\" value=\"([^\"]+)\"");
            Assert.True(value.Success, page);
            return value.Groups[1].Value;
        }

        /// <summary>What the pay page's ThreeDSChecker/Process3DS passes on of the query a gateway returned the payer with.</summary>
        private static string Returned(string name, string value)
        {
            // For example, ("ref_id", "abc") gives the base64 of the JSON object {"ref_id":
            // "abc"}, as JObject.ToString prints it.
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(new JObject { [name] = value }.ToString()));
        }

        private JObject PayLink(string action, object request)
        {
            // Mid is sent as both MerchantId and TerminalId. DateTimeLocalTrxn is the local time
            // to the millisecond plus four hex digits, so no two calls carry the same value, even
            // within one millisecond.
            var body = JObject.FromObject(request);
            body["MerchantId"] = Mid;
            body["TerminalId"] = Mid;
            body["DateTimeLocalTrxn"] = DateTime.Now.ToString("yyyyMMddHHmmssfff") + Guid.NewGuid().ToString("N").Substring(0, 4);
            return Post(Cube + "/Cube/" + action, body);
        }
    }
}
