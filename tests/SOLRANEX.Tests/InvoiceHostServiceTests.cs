/*
 * Exercises the invoice host's services in-process against its database. The constructor prepares
 * an HttpContext and a working configuration, and runs the host's Application_Start once per
 * process. Each test instance gets a random merchant ID and signs its requests with the configured
 * client secret. It seeds or inspects InvoiceOrders with raw SQL through Execute. Dispose then
 * deletes that merchant's orders and their payments and clears the HttpContext.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Web;
using INVCHost;
using INVCHost.Messages;
using INVCHost.Services;
using SOLRANEX.Security;
using Xunit;

// The tests share one database and one configuration: they run one at a time. The invoice host's tests swap Mono's
// web configuration system out again (below); another test reading its configuration meanwhile would fail.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The invoice host's services (INVCHost): ServiceBase checks the caller's hmac with the client secret
    /// (App.config INVSecretKey) and InitiateOrderService keeps a merchant under its order limit
    /// (MerchantInvoiceOrdersLimit, 2 here; InvoiceOrders on the SQL Server stand-in).
    /// </summary>
    public class InvoiceHostServiceTests : IDisposable
    {
        /// <summary>
        /// Static, so the start-up runs once across all test instances in the process; the lock
        /// below guards it.
        /// </summary>
        private static bool hostStarted;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own ID between
        /// 800000000 and 899999998, and Dispose deletes only that test's rows.
        /// </summary>
        private readonly decimal merchantId = 800000000 + new Random().Next(99999999);

        public InvoiceHostServiceTests()
        {
            // Mono's System.Web, first touched outside a web host, swaps the process's configuration system for the
            // web one, which can't read this App.config: the application's own is put back.
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            // The configuration system is captured before HttpRequest first touches System.Web, so
            // the comparison below can tell whether it was replaced.
            object appConfig = configSystem == null ? null : configSystem.GetValue(null);
            var request = new HttpRequest(string.Empty, "http://127.0.0.1/InitiateOrder", string.Empty);
            if (appConfig != null && configSystem.GetValue(null) != appConfig)
            {
                configSystem.SetValue(null, appConfig);
            }
            HttpContext.Current = new HttpContext(request, new HttpResponse(TextWriter.Null));
            lock (typeof(Global))
            {
                if (!hostStarted)
                {
                    // the host's start-up (resolves the resources the services load from "App_GlobalResources")
                    typeof(Global).GetMethod("Application_Start", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(new Global(), new object[] { null, EventArgs.Empty });
                    hostStarted = true;
                }
            }
        }

        public void Dispose()
        {
            // Payments are deleted first, because their subquery finds the orders only while those
            // orders still exist.
            Execute("DELETE FROM OrderPayments WHERE InvoiceOrderId IN (SELECT Id FROM InvoiceOrders WHERE MerchantId = " + merchantId + ")");
            Execute("DELETE FROM InvoiceOrders WHERE MerchantId = " + merchantId);
            HttpContext.Current = null;
        }

        private static object Execute(string sql)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["InvoiceCloudEntities"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                // ExecuteScalar returns the first column of the first row; the tests use it for
                // RETURNING Id and SELECT OrderStatus. For plain DELETE and INSERT it returns
                // null.
                return command.ExecuteScalar();
            }
        }

        private void SeedOrder()
        {
            // Each seeded row counts toward this merchant's order limit.
            Execute("INSERT INTO InvoiceOrders (TerminalId, MerchantId, Amount, Currency, PaymentMethod, NotificationMethod, OrderStatus) "
                + "VALUES (10000001, " + merchantId + ", 50, 818, 1, 0, 0)");
        }

        private InitiateOrderReq SignedOrder(string merchantName, decimal amount)
        {
            var request = new InitiateOrderReq
            {
                TxnDateTime = "240305150409",
                MerchantId = merchantId,
                TerminalId = 10000001,
                IsCubeRequest = true,
                MerchantName = merchantName,
                Amount = amount,
                Currency = 818
            };
            // The hmac covers only TxnDateTime, TerminalId and MerchantId, so Amount and
            // MerchantName can vary between tests under the same signing. The "0" format hashes
            // the merchant ID without decimal places.
            request.hmac = SecureHash.GenerateSecureHash(new Dictionary<string, string>
            {
                { "TxnDateTime", request.TxnDateTime },
                { "TerminalId", request.TerminalId.ToString() },
                { "MerchantId", request.MerchantId.ToString("0") }
            }.ComposeData(), ConfigurationManager.AppSettings["INVSecretKey"]);
            return request;
        }

        private static string MessageOf(ErrorMessagesEnum error)
        {
            // Reads the message the host itself attaches to this error, so the assertions do not
            // depend on the localized text.
            return new InvoiceCloudException(error).LocalMessage;
        }

        [Fact]
        public void ServiceBase_refuses_a_request_whose_hmac_does_not_match_the_client_secret()
        {
            var forged = SignedOrder(null, 10);
            // Changing a hashed field after signing makes the hmac mismatch.
            forged.MerchantId += 1;
            var refused = new InitiateOrderService().ExecuteOperation(forged);
            Assert.False(refused.Success);
            Assert.Equal(MessageOf(ErrorMessagesEnum.NotValidatedRequest), refused.Message);

            // correctly signed, the request reaches the service's own checks (here: no merchant name)
            var signed = new InitiateOrderService().ExecuteOperation(SignedOrder(null, 10));
            Assert.False(signed.Success);
            Assert.Equal(MessageOf(ErrorMessagesEnum.InvalidMerchant), signed.Message);
        }

        [Fact]
        public void InitiateOrderService_refuses_an_order_once_the_merchant_reached_its_order_limit()
        {
            // With a limit of 2, one existing order passes the limit check and the zero amount is
            // refused instead, so the limit is tested before the amount. A second seeded order
            // brings the count to 2, and the same request is then refused for the limit.
            SeedOrder();
            var underLimit = new InitiateOrderService().ExecuteOperation(SignedOrder("Corner Shop", 0));
            Assert.Equal(MessageOf(ErrorMessagesEnum.AmountNotValid), underLimit.Message);

            SeedOrder();
            var atLimit = new InitiateOrderService().ExecuteOperation(SignedOrder("Corner Shop", 0));
            Assert.False(atLimit.Success);
            Assert.Equal(MessageOf(ErrorMessagesEnum.maximumPOIDLimit), atLimit.Message);
        }

        [Fact]
        public void A_payment_reverted_from_a_paid_order_of_two_payments_leaves_it_partly_paid_and_payable_again()
        {
            // Status 1 with two of two allowed payments is the paid order the test name describes.
            var orderId = Convert.ToInt64(Execute("INSERT INTO InvoiceOrders (TerminalId, MerchantId, Amount, Currency, PaymentMethod, NotificationMethod, OrderStatus, "
                + "NumberOfPayment, MaxNumberOfPayment) VALUES (10000001, " + merchantId + ", 50, 818, 1, 0, 1, 2, 2) RETURNING Id"));
            Func<string, ConfirmPaymentOrderReq> signed = reference =>
            {
                // Confirm and revert requests are signed over TxnDateTime alone.
                var request = new ConfirmPaymentOrderReq { TxnDateTime = "240305150409", OrderRefId = orderId, PaymentRefNumber = reference, BraroNiaTxnSource = "QPAY" };
                request.hmac = SecureHash.GenerateSecureHash(new Dictionary<string, string> { { INVConstants.TxnDateTime, request.TxnDateTime } }.ComposeData(),
                    ConfigurationManager.AppSettings["INVSecretKey"]);
                return request;
            };

            var reverted = new RevertPaymentOrderService().ExecuteOperation(signed("R2"));
            Assert.True(reverted.Success, reverted.Message);
            // Reverting R2 moves the order from status 1 to 2, a state in which the following
            // confirm is accepted.
            Assert.Equal(2, Convert.ToInt32(Execute("SELECT OrderStatus FROM InvoiceOrders WHERE Id = " + orderId)));
            var paidAgain = new ConfirmPaymentOrderService().ExecuteOperation(signed("R3"));
            Assert.True(paidAgain.Success, paidAgain.Message);
        }

        [Fact]
        public void A_paid_order_is_not_taken_back_to_pay_on_delivery()
        {
            var orderId = Convert.ToInt64(Execute("INSERT INTO InvoiceOrders (TerminalId, MerchantId, Amount, Currency, PaymentMethod, NotificationMethod, OrderStatus) "
                + "VALUES (10000001, " + merchantId + ", 50, 818, 1, 0, 1) RETURNING Id"));
            var request = new PayOnDeliveryRequest { TxnDateTime = "240305150409", OrderId = orderId.ToString(), NotificationValue = "201000000001" };
            request.hmac = SecureHash.GenerateSecureHash(new Dictionary<string, string> { { INVConstants.TxnDateTime, request.TxnDateTime } }.ComposeData(),
                ConfigurationManager.AppSettings["INVSecretKey"]);
            Assert.Equal(MessageOf(ErrorMessagesEnum.InvalidOrderStatus), new PayOnDeliveryService().ExecuteOperation(request).Message);
            // The refused request leaves the status at 1.
            Assert.Equal(1, Convert.ToInt32(Execute("SELECT OrderStatus FROM InvoiceOrders WHERE Id = " + orderId)));
        }
    }
}
