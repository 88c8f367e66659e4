/*
 * Runs invoice-cloud scenarios over HTTP against the started Cube, the invoice host and a biller
 * service. The base class's constructor inserts a merchant and a terminal with SQL under one
 * random id. Its Dispose removes them together with their orders and transactions. InitiateOrder,
 * OrderStatus and PostSigned add an hmac from Sign, which reads the shared secret from
 * ConfParameter. InvoiceOrderTests follows orders through payment, cancellation and one-time-code
 * checks. InvoiceBillerTests adds biller rows, so the Cube can fetch and settle a bill issued on
 * the biller service, and it deletes those rows before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using SOLRANEX.Security;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Payment orders end to end over HTTP on the started programs (bash start.sh): a merchant's system initiates an order
    /// at the invoice host (INVCHost, signed with the client secret), the pay page opens its link, the Cube confirms its
    /// payment (as the pay page does once paid) and the invoice host's status inquiry and the payer's e-mail say paid.
    /// The merchant and its terminal are made with SQL.
    /// </summary>
    public class InvoiceOrderTests : InvoiceCloudTestBase
    {
        [Fact]
        public void Order_initiated_with_its_hmac_opens_on_the_pay_page_is_paid_and_then_inquired_paid()
        {
            // The payer address contains the merchant id, so the mail search below finds only this
            // run's mail.
            string payer = "payer" + MerchantId + "@example.com";
            var order = InitiateOrder(150.5m, payer);
            // If Success is false, the reply's Message becomes the failure text.
            Assert.True((bool)order["Success"], (string)order["Message"]);
            // Fetching OrderURL must return a page naming the merchant, which shows the link
            // resolves to this order.
            Assert.Contains("Trial merchant " + MerchantId, Client.GetStringAsync((string)order["OrderURL"]).Result);

            // Payment is confirmed by the order's reference OrderRefId rather than its numeric
            // OrderId. PaymentRefNumber must come back as TransactionRefNo.
            var paid = Post(Cube + "/Cube/ConfirmPaymentOrder", new { MerchantId = Mid, TerminalId = Mid, OrderId = (string)order["OrderRefId"], PaymentRefNumber = "QR" + MerchantId, BraroNiaTxnSource = "QPAY" });
            Assert.True((bool)paid["Success"], (string)paid["Message"]);

            var status = OrderStatus((long)order["OrderId"]);
            Assert.True((bool)status["IsPaid"]);
            Assert.Equal("QR" + MerchantId, (string)status["TransactionRefNo"]);
            // Mail is read from the .eml files in MailFolder. One of them must be addressed to the
            // payer and carry the confirmation text.
            Assert.Contains(Directory.GetFiles(MailFolder, "*.eml").Select(File.ReadAllText),
                mail => mail.Contains("X-Envelope-To: " + payer) && mail.Contains("Payment confirmation from Trial merchant " + MerchantId));
        }

        [Fact]
        public void Cancelled_order_can_not_be_paid_and_a_wrong_one_time_code_pays_nothing()
        {
            // A null e-mail sets NotificationMethod to 0 and leaves NotificationValue null.
            var cancelled = InitiateOrder(20, null);
            // Status 6 is sent as the cancel status, and the inquiry below reads the same 6 back
            // as OrderStatusCode.
            Assert.True((bool)Post(Cube + "/Cube/CancelPaymentOrder", new { OrderId = (long)cancelled["OrderId"], Status = 6 })["Success"]);
            var refused = Post(Cube + "/Cube/ConfirmPaymentOrder", new { MerchantId = Mid, TerminalId = Mid, OrderId = (string)cancelled["OrderRefId"], PaymentRefNumber = "R1", BraroNiaTxnSource = "QPAY" });
            Assert.False((bool)refused["Success"]);
            // A cancelled order is reported as not found instead of being paid.
            Assert.Equal("Order not found", (string)refused["Message"]);
            Assert.Equal(6, (int)OrderStatus((long)cancelled["OrderId"])["OrderStatusCode"]);

            var order = InitiateOrder(30, null);
            string poid = (string)order["OrderRefId"];
            // SendOTP stores a code for the order, which the test then reads straight from Otps by
            // the order's key.
            Assert.True((bool)PostSigned("SendOTP", new { POID = poid, MobileNumber = "01001234567" })["Success"]);
            var code = (string)Scalar("SELECT o.Code FROM Otps o JOIN InvoiceOrders i ON i.Id = o.InvoiceOrderId WHERE i.OrderKey = '" + poid + "'");
            // The wrong code is picked to differ from the stored one: 111111 when the stored code
            // is 000000, else 000000.
            var wrong = PostSigned("CheckOTP", new { POID = poid, MobileNumber = "01001234567", OTP = code == "000000" ? "111111" : "000000" });
            Assert.False((bool)wrong["Success"]);
            // A wrong code leaves the order unpaid, and the right code then pays it.
            Assert.False((bool)OrderStatus((long)order["OrderId"])["IsPaid"]);
            Assert.True((bool)PostSigned("CheckOTP", new { POID = poid, MobileNumber = "01001234567", OTP = code })["Success"]);
            Assert.True((bool)OrderStatus((long)order["OrderId"])["IsPaid"]);
        }

        private JObject InitiateOrder(decimal amount, string email)
        {
            // Format yyMMddHHmmss, e.g. 240305150409. The same string goes into the body and into
            // the signed fields, so the hmac covers the time that is sent.
            string time = DateTime.Now.ToString("yyMMddHHmmss");
            // The hmac covers only the time, the terminal and the merchant, using Mid as their
            // text. MaxNumberOfPayment and the currency are fixed.
            return Post(Invc + "/InitiateOrder", new
            {
                TxnDateTime = time, MerchantId, TerminalId = MerchantId, Amount = amount, Currency = 818, PayerName = "Trial payer",
                MaxNumberOfPayment = 1, NotificationMethod = email == null ? 0 : 2, NotificationValue = email,
                hmac = Sign(new Dictionary<string, string> { { "TxnDateTime", time }, { "TerminalId", Mid }, { "MerchantId", Mid } })
            });
        }

        private JObject OrderStatus(long orderId)
        {
            string time = DateTime.Now.ToString("yyMMddHHmmss");
            // A status inquiry signs only its time and the numeric order id.
            return Post(Invc + "/OrderStatusInq", new { TxnDateTime = time, OrderId = orderId, hmac = Sign(new Dictionary<string, string> { { "TxnDateTime", time }, { "OrderId", orderId.ToString() } }) });
        }
    }

    /// <summary>
    /// An online biller's invoice fetched and paid through the Cube (FetchInvoice, NotifyInvoice as a POS sends them): the
    /// invoice host asks the biller's API (the biller stand-in, whose bill the test issues) through its OnlineAdapter. An
    /// unknown bill reference and a payment notice sent again are refused, and a paid bill is not fetched again. The
    /// biller's rows are made with SQL.
    /// </summary>
    public class InvoiceBillerTests : InvoiceCloudTestBase
    {
        /// <summary>
        /// The biller service's port comes from BILLER_PORT, or is 8601 when that variable is
        /// unset.
        /// </summary>
        private static readonly string BillerApi = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("BILLER_PORT") ?? "8601");

        public InvoiceBillerTests()
        {
            // The base constructor has already inserted the merchant, so the biller can be tied to
            // MerchantId.
            Scalar("INSERT INTO Billers (Name, MerchantId) VALUES ('Trial biller', " + MerchantId + ") RETURNING Id");
            // Points the inquiry and notify calls at the biller service. The secret key comes from
            // BILLER_SECRET_KEY or a default. Like the inserts after it, this INSERT finds the
            // biller by MerchantId, so it must follow the biller insert.
            Scalar("INSERT INTO BillerConfigurations (BillerId, IntegrationType, AdapterType, InquiryApi, NotifyApi, SecretKey) SELECT Id, 1, 1, '"
                   + BillerApi + "/inquiry', '" + BillerApi + "/notify', '" + (Environment.GetEnvironmentVariable("BILLER_SECRET_KEY") ?? "SOLRANEXBillerSecret")
                   + "' FROM Billers WHERE MerchantId = " + MerchantId + " RETURNING Id");
            Scalar("INSERT INTO Services (BillerId, Name, ExternalServiceId) SELECT Id, 'Bill', '1' FROM Billers WHERE MerchantId = " + MerchantId + " RETURNING Id");
            // Links the service to the ReferenceNumber1 field under the external name
            // PS_InvoiceNo.
            Scalar("INSERT INTO ServiceFields (ServiceId, FieldId, ExternalServiceField) SELECT s.Id, f.Id, 'PS_InvoiceNo' FROM Services s JOIN Billers b ON b.Id = s.BillerId, Fields f "
                   + "WHERE b.MerchantId = " + MerchantId + " AND f.Name = 'ReferenceNumber1' RETURNING Id");
        }

        public override void Dispose()
        {
            // Biller rows are deleted children first, and base.Dispose then removes the merchant
            // and terminal.
            string billerIds = "(SELECT Id FROM Billers WHERE MerchantId = " + MerchantId + ")";
            Scalar("DELETE FROM ServiceFields WHERE ServiceId IN (SELECT Id FROM Services WHERE BillerId IN " + billerIds + ") RETURNING Id");
            Scalar("DELETE FROM Services WHERE BillerId IN " + billerIds + " RETURNING Id");
            Scalar("DELETE FROM BillerConfigurations WHERE BillerId IN " + billerIds + " RETURNING Id");
            Scalar("DELETE FROM Billers WHERE MerchantId = " + MerchantId + " RETURNING Id");
            base.Dispose();
        }

        [Fact]
        public void Biller_invoice_is_fetched_and_paid_through_the_Cube_and_an_unknown_reference_is_refused()
        {
            // The reference is B plus the merchant id, e.g. B26123456. The bill is first issued on
            // the biller service, so the fetch has a bill to find.
            string reference = "B" + MerchantId;
            Post(BillerApi + "/bills", new { Reference = reference, Name = "Trial customer", Amount = 245.75m });
            // Both ids are sent as text in the POS request.
            var service = Scalar("SELECT s.Id FROM Services s JOIN Billers b ON b.Id = s.BillerId WHERE b.MerchantId = " + MerchantId).ToString();
            var field = Scalar("SELECT Id FROM Fields WHERE Name = 'ReferenceNumber1'").ToString();

            var fetched = PosRequest("FetchInvoice", service, field, reference, null);
            // A null MWMessage means the fetch raised no error.
            Assert.Null((string)fetched["MWMessage"]);
            Assert.Equal("Trial customer", (string)fetched["AccountName"]);
            // 245.75 comes back as 24575, the amount without its decimal point.
            Assert.Equal("24575", (string)fetched["Invoices"][0]["AmountTrxn"]);

            // Built once and posted twice, so the second notice repeats the first one exactly,
            // time included.
            var notify = PosBody(service, field, reference, new { AmountTrxn = 24575, Currency = "EGP", PaymentMethod = 2, InvoiceNo = reference, CheqNum = "RRN" + MerchantId });
            Assert.Null((string)Post(Cube + "/Cube/NotifyInvoice", notify)["MWMessage"]);
            Assert.EndsWith(":Invalid request", (string)Post(Cube + "/Cube/NotifyInvoice", notify)["MWMessage"]); // the same request again
            // Once paid, the same reference can no longer be fetched.
            Assert.Equal("The bill is already paid", (string)PosRequest("FetchInvoice", service, field, reference, null)["MWMessage"]);
            Assert.Equal("Unknown bill reference", (string)PosRequest("FetchInvoice", service, field, reference + "X", null)["MWMessage"]);
        }

        private JObject PosRequest(string action, string serviceId, string fieldId, string reference, object payment) =>
            Post(Cube + "/Cube/" + action, PosBody(serviceId, fieldId, reference, payment));

        private JObject PosBody(string serviceId, string fieldId, string reference, object payment)
        {
            // DateTimeLocalTrxn includes milliseconds (yyMMddHHmmssfff), e.g. 240305150409123.
            var request = JObject.FromObject(new
            {
                CardAcceptorIDcode = Mid, CardAcceptorTerminalID = Mid, DateTimeLocalTrxn = DateTime.Now.ToString("yyMMddHHmmssfff"),
                ServiceId = serviceId, Fields = new[] { new { Id = fieldId, Value = reference } }
            });
            // Merge adds the payment's properties at the top level; fetch requests pass null and
            // carry only the bill lookup.
            if (payment != null)
                request.Merge(JObject.FromObject(payment));
            return request;
        }
    }

    /// <summary>A merchant with a card and mVisa terminal, made with SQL, and the started programs' addresses.</summary>
    public abstract class InvoiceCloudTestBase : IDisposable
    {
        protected static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        protected static readonly string Cube = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        protected static readonly string Invc = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("INVC_PORT") ?? "8083");
        /// <summary>
        /// The mail subfolder of RUN_DIR, or of /tmp/solranex-run when RUN_DIR is unset.
        /// </summary>
        protected static readonly string MailFolder = Path.Combine(Environment.GetEnvironmentVariable("RUN_DIR") ?? "/tmp/solranex-run", "mail");

        /// <summary>
        /// Next(899999) returns 0 to 899998, so the id ranges from 26100000 to 26999998. The one id
        /// serves as both merchant and terminal id.
        /// </summary>
        protected readonly decimal MerchantId = 26100000 + new Random().Next(899999);

        protected InvoiceCloudTestBase()
        {
            // The link insert finds the merchant and the terminal by this id, so it must run after
            // both of their inserts.
            Scalar("INSERT INTO Merchant (MerchantId, MerchantName, Address1, IsInvoiceCloud) VALUES (" + Mid + ", 'Trial merchant " + Mid + "', 'Cairo', true) RETURNING MerchantRefId");
            Scalar("INSERT INTO Terminal (TerminalId, Name, Status, IsCard, IsMVisa, WT_PublicKey) VALUES (" + Mid + ", 'Trial terminal', 1, true, true, 'KEY') RETURNING NodeId");
            Scalar("INSERT INTO TerminalMerchant (MerchantRefId, NodeId) SELECT m.MerchantRefId, t.NodeId FROM Merchant m, Terminal t WHERE m.MerchantId = " + Mid
                   + " AND t.TerminalId = " + Mid + " RETURNING Id");
        }

        protected string Mid
        {
            // Format 0 drops any decimal part, e.g. 26123456, giving the text used in SQL, in
            // signatures and in request ids.
            get { return MerchantId.ToString("0"); }
        }

        public virtual void Dispose()
        {
            // Rows that hang off the merchant's orders go first, then the orders, the terminal
            // link, the transactions, the terminal and the merchant.
            string orders = "(SELECT Id FROM InvoiceOrders WHERE MerchantId = " + Mid + ")";
            foreach (var table in new[] { "OrderPayments", "Otps", "InvoiceOrderLogs" })
                Scalar("DELETE FROM " + table + " WHERE InvoiceOrderId IN " + orders + " RETURNING Id");
            Scalar("DELETE FROM InvoiceOrders WHERE MerchantId = " + Mid + " RETURNING Id");
            Scalar("DELETE FROM TerminalMerchant WHERE NodeId IN (SELECT NodeId FROM Terminal WHERE TerminalId = " + Mid + ") RETURNING Id");
            Scalar("DELETE FROM Transactions WHERE TerminalId = " + Mid + " RETURNING Id");
            Scalar("DELETE FROM Terminal WHERE TerminalId = " + Mid + " RETURNING NodeId");
            Scalar("DELETE FROM Merchant WHERE MerchantId = " + Mid + " RETURNING MerchantRefId");
        }

        protected static object Scalar(string sql)
        {
            // Each call opens its own connection from the Cube2 connection string and closes it
            // when the using block ends.
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                var value = command.ExecuteScalar();
                // DBNull becomes null so callers can cast the result straight to string.
                return value == DBNull.Value ? null : value;
            }
        }

        protected static JObject Post(string url, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            return JObject.Parse(Client.PostAsync(url, body).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A request to the invoice host signed as the Cube signs it: over its time and client id.</summary>
        protected static JObject PostSigned(string service, object request)
        {
            // The caller's fields are kept, and TxnDateTime, ClientId and hmac are set or
            // overwritten. Only the time and the client id are signed.
            string time = DateTime.Now.ToString("yyMMddHHmmss");
            var signed = JObject.FromObject(request);
            signed["TxnDateTime"] = time;
            signed["ClientId"] = "Trial";
            signed["hmac"] = Sign(new Dictionary<string, string> { { "TxnDateTime", time }, { "ClientId", "Trial" } });
            return Post(Invc + "/" + service, signed);
        }

        /// <summary>The hmac of the invoice host's client secret (the Cube's InvoiceCloudSecretKey).</summary>
        protected static string Sign(Dictionary<string, string> fields)
        {
            // The secret is read on every call from the ConfParameter row that has no BankId.
            var secret = (string)Scalar("SELECT ParamValue FROM ConfParameter WHERE BankId IS NULL AND ParamKey = 'InvoiceCloudSecretKey'");
            return SecureHash.GenerateSecureHash(fields.ComposeData(), secret);
        }
    }
}
