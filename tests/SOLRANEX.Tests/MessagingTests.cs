/*
 * Drives the CubeServer's SMS and e-mail endpoints over HTTP, then reads what arrived from the
 * listener at StandIn, whose /messages and /mails listings return JSON arrays. Each test makes a
 * bank with a random six-digit suffix and a ConfParameter template for one key, and asks the Cube
 * to reload its configuration. It then triggers a message and compares the delivered text with the
 * filled-in template. Database rows are written directly through the Cube2 connection string and
 * through BankDBHelper and MerchantDBHelper.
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
using Framework.Definitions;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// SMS and e-mail through the started CubeServer to the SMS/SMTP stand-in (its listings /messages and /mails): a
    /// completed transaction's SMS with the bank's template, read after the configuration reload, a receiver that is no
    /// number refused by the gateway, and a new user's and a reset password's e-mail with the bank's template.
    /// </summary>
    public class MessagingTests
    {
        /// <summary>
        /// One client is shared by all tests, with a two-minute timeout per request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// Ports come from CUBE_PORT and SMS_PORT when those are set, else 8081 and 8700.
        /// </summary>
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        private static readonly string StandIn = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("SMS_PORT") ?? "8700");
        private static readonly Random Random = new Random();

        /// <summary>
        /// Serializes the request to JSON, posts it and blocks on .Result for the reply, which must
        /// parse as a JSON object.
        /// </summary>
        private static JObject Post(string path, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            return JObject.Parse(Client.PostAsync(CubeServer + path, body).Result.Content.ReadAsStringAsync().Result);
        }

        private static JArray Received(string listing) => JArray.Parse(Client.GetStringAsync(StandIn + listing).Result);

        /// <summary>
        /// Opens a connection for each statement and returns the first column of the first row,
        /// which is why the inserts end with RETURNING to hand back a value.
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

        /// <summary>A bank (the banks' pages are another job's) with its own template of the key, and a merchant of it.</summary>
        private static (long BankId, Merchant Merchant) BankWithTemplate(int suffix, string key, string template)
        {
            var bankId = BankDBHelper.SaveBank(new Bank { Code = "M" + suffix, Name = "Message bank " + suffix, IsActive = true });
            Scalar($"INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem) VALUES ({bankId}, '{key}', '{template}', false) RETURNING Id");
            // 8200000000 plus the suffix gives each merchant its own MerchantId; for example,
            // suffix 123456 gives 8200123456.
            var merchant = new Merchant { MerchantId = 8200000000 + suffix, MerchantName = "Shop " + suffix, BankId = bankId, CreationDate = DateTime.Now };
            MerchantDBHelper.SaveMerchant(merchant);
            return (bankId, merchant);
        }

        [Fact]
        public void A_transaction_sms_carries_the_banks_template_read_after_the_reload_and_a_receiver_that_is_no_number_fails()
        {
            var suffix = Random.Next(100000, 999999);
            var (_, merchant) = BankWithTemplate(suffix, "TransactionSMSTemplate", "Paid {Amount} at {MerchantName}, reference {ReferenceNumber}");
            // The stored Amount of 4050 shows up in the SMS as 40.50, as the expected text below
            // states. The suffixed merchant ties the transaction to this test's bank and its
            // template.
            var transactionId = Scalar("INSERT INTO Transactions (Date, Amount, MerchantId, MerchantRefId, TerminalId, CardNo, ResponseCode, CurrencyId) "
                + $"VALUES (now(), 4050, {merchant.MerchantId}, {merchant.MerchantRefId}, 0, '411111******1111', 0, 818) RETURNING ID");
            // Building the phone number from the suffix lets the listing be filtered down to this
            // test's SMS.
            var phone = "2010" + suffix + "12";
            var request = new { MerchantId = merchant.MerchantId.ToString("0"), MobileNumber = phone, TransactionId = transactionId.ToString(), NotificationData = new { NotificationType = 1 } };

            // The reload comes before the send, so the template row inserted directly into the
            // database is read before the SMS is built.
            Assert.Equal((int)SuccessEnum.Success, (int)Post("/Cube/ReloadCaching", new { LoadConfParam = true })["Success"]);
            var sent = Post("/Cube/SendSms", request);
            Assert.True((bool)sent["Success"], (string)sent["Message"]);
            var sms = Received("/messages").Last(m => (string)m["To"] == phone);
            Assert.Equal($"Paid 40.50 EGP at Shop {suffix}, reference {transactionId}", (string)sms["Text"]);
            Assert.Equal("Accepted", (string)sms["Status"]);

            // "20-" plus the suffix is not a number. The send fails with "Send message error", and
            // the listener records the message as Failed.
            var refused = Post("/Cube/SendSms", new { request.MerchantId, MobileNumber = "20-" + suffix, SmsMessage = "Hello " + suffix });
            Assert.False((bool)refused["Success"]);
            Assert.Equal("Send message error", (string)refused["Message"]);
            Assert.Equal("Failed", (string)Received("/messages").Last(m => (string)m["To"] == "20-" + suffix)["Status"]);
        }

        [Fact]
        public void A_new_user_gets_his_credentials_by_e_mail_in_his_banks_template()
        {
            var suffix = Random.Next(100000, 999999);
            var (bankId, _) = BankWithTemplate(suffix, "UserCreationBodyEmailTemplate", "Welcome {FullName}: {UserName} / {Password}");
            Post("/Cube/ReloadCaching", new { LoadConfParam = true });
            var email = $"user{suffix}@bank.test";
            var registered = Post("/User/Register", new
            {
                CurrentUserId = 1, UserName = "user" + suffix, Password = "Pass#" + suffix, FullName = "User " + suffix, Email = email,
                UserRole = "BankAdmin", BankId = bankId, NotificationMethod = 2
            });
            Assert.Equal((int)SuccessEnum.Success, (int)registered["Success"]);

            // The address is unique to the suffix, so exactly one mail is expected.
            var mail = Received("/mails").Single(m => (string)m["To"] == email);
            Assert.Equal($"Welcome User {suffix}: user{suffix} / Pass#{suffix}", (string)mail["Body"]);
            // The subject carries the bank's name, "Message bank" plus the suffix.
            Assert.Equal($"Your Message bank {suffix} portal account", (string)mail["Subject"]);
        }

        [Fact]
        public void A_reset_password_reaches_the_user_by_e_mail_in_his_banks_template_and_signs_him_in()
        {
            var suffix = Random.Next(100000, 999999);
            var (bankId, _) = BankWithTemplate(suffix, "UserResetPasswordBodyEmailTemplate", "Reset for {FullName}: {UserName} / {Password}");
            Post("/Cube/ReloadCaching", new { LoadConfParam = true });
            var email = $"reset{suffix}@bank.test";
            var userId = (int)Post("/User/Register", new
            {
                CurrentUserId = 1, UserName = "reset" + suffix, Password = "Pass#" + suffix, FullName = "User " + suffix, Email = email,
                UserRole = "BankAdmin", BankId = bankId, NotificationMethod = 2
            })["UserId"];
            var reset = Post("/User/ResetPassword", new { CurrentUserId = 1, UserId = userId, NewPassword = "New#" + suffix, ConfirmPassword = "New#" + suffix });
            Assert.Equal((int)SuccessEnum.Success, (int)reset["Success"]);

            // Registration also mails this address, as the previous test shows, so the reset mail
            // is the last one listed.
            var mail = Received("/mails").Last(m => (string)m["To"] == email);
            Assert.Equal($"Reset for User {suffix}: reset{suffix} / New#{suffix}", (string)mail["Body"]);
            Assert.Equal($"Your Message bank {suffix} portal password", (string)mail["Subject"]);
            // The password is the body's last space-separated word: "Reset for User 123456:
            // reset123456 / New#123456" gives "New#123456". Signing in with it shows that the
            // mailed password works.
            var password = ((string)mail["Body"]).Split(' ').Last();
            Assert.Equal((int)SuccessEnum.Success, (int)Post("/User/UserLogin", new { UserName = "reset" + suffix, Password = password })["Success"]);
        }
    }
}
