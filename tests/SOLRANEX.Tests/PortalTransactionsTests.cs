/*
 * Makes POS sales through PosTransactionsTests' helpers, then checks how the Portal's transaction
 * pages and the CubeServer's /Transaction actions see them. Sales gives a new signed-in terminal
 * with two approved sales and one decline. NewUser writes a demo-bank user straight into the
 * database, and SignIn opens a Portal session for that user. Refund drives the Portal's refund
 * form, and Cube posts JSON to /Transaction/{action} and parses the reply. Sale amounts are sent
 * in hundredths (100 shows as 1.00 EGP), while refunds and withdrawals are entered as decimals.
 * Each test builds its own terminal and users with random ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Common.Constants;
using Common.DbPropertyLayer;
using Framework.Definitions;
using Newtonsoft.Json.Linq;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The Portal's transactions pages and the Cube's Transaction service after POS transactions of a new merchant of the
    /// demo bank (PosTransactionsTests' terminal, on the ISO host of the bank-host stand-in): search and receipt and
    /// refund and void as a bank user of the Portal; AMS search, settlement, approval batch and withdrawal through the Cube;
    /// the balance audit page of the admin.
    /// </summary>
    public class PortalTransactionsTests
    {
        /// <summary>
        /// The card used for every sale here, sent with the PIN block below.
        /// </summary>
        private const string Card = "4761730000000029";
        private const string PinBlock = "044336CFFFFFFFFD";
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// The port is taken from CUBE_PORT, else 8081.
        /// </summary>
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        /// <summary>
        /// One shared generator supplies the random suffixes of the user names and the aggregator's
        /// MerchantId.
        /// </summary>
        private static readonly Random Random = new Random();

        /// <summary>A new terminal that signed in, with two approved sales (1.00, 2.00) and one declined; their ids.</summary>
        private static ((Merchant Merchant, decimal TerminalId, int NodeId, string UserName) Terminal, long[] Ids) Sales()
        {
            // The terminal has to sign in first; a terminal that has not signed in is refused.
            var terminal = PosTransactionsTests.NewTerminal();
            PosTransactionsTests.SignIn(terminal);
            // Trace numbers 1, 2 and 3 keep the three requests apart.
            var first = PosTransactionsTests.Transaction(terminal, Card, "000000", 100, 1, new { PinBlock });
            var second = PosTransactionsTests.Transaction(terminal, Card, "000000", 200, 2, new { PinBlock });
            // This amount is more than the card's balance, so the host declines it with 51.
            var declined = PosTransactionsTests.Transaction(terminal, Card, "000000", 999999999999, 3, new { PinBlock });
            // The three codes are compared as one array, so a failure shows all of them at once.
            Assert.Equal(new[] { "00", "00", "51" }, new[] { (string)first["ActionCode"], (string)second["ActionCode"], (string)declined["ActionCode"] });
            // The ids come back in order: the 1.00 sale, the 2.00 sale, then the declined one.
            return (terminal, new[] { (long)first["SystemReference"], (long)second["SystemReference"], (long)declined["SystemReference"] });
        }

        /// <summary>A user of the given kind of the demo bank (of the merchant when given), password Bank#Pass9.</summary>
        private static UserProfile NewUser(SystemUserType type, int? merchantRefId = null)
        {
            // The name is the user type in lower case plus a random suffix, for example
            // bankfinancial_123456.
            var userName = type.ToString().ToLower() + "_" + Random.Next(100000, 999999);
            // The membership row holds the hashed password with an empty salt.
            WebPagesMembershipDBHelper.InsertMembership(userName, new WebPagesMembership { CreateDate = DateTime.Now, IsConfirmed = true, Password = PasswordHash.HashPassword("Bank#Pass9"), PasswordSalt = string.Empty });
            var user = new UserProfile
            {
                UserName = userName, FullName = userName, UserType = type.ToString(), Status = (int)UserStatus.Active, MerchantRefId = merchantRefId,
                BankId = Convert.ToInt64(PosTransactionsTests.Sql("SELECT Id FROM Bank WHERE Code = 'DEMO'"))
            };
            UserProfileDBHelper.SaveUserProfile(user);
            // After the save, the user's id is read back by user name and set on the returned
            // profile.
            user.UserId = Convert.ToInt32(PosTransactionsTests.Sql("SELECT UserId FROM UserProfile WHERE UserName = '" + userName + "'"));
            return user;
        }

        private static HttpClient SignIn(UserProfile user)
        {
            var browser = PortalTests.NewBrowser();
            PortalTests.SignIn(browser, "Bank#Pass9", user.UserName);
            return browser;
        }

        /// <summary>Posts the refund form of a transaction (with the form's anti-forgery token); answers the page's text.</summary>
        private static string Refund(HttpClient browser, long transactionId, string amount, bool isVoid = false)
        {
            // The refund form is fetched first, for its anti-forgery token.
            var form = browser.GetStringAsync(PortalTests.Portal + "/Transactions/ShowRefund?tid=" + transactionId).Result;
            var token = Regex.Match(form, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var fields = new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = token, ["TxnId"] = transactionId.ToString(), ["refundAmount"] = amount, ["RefundReason"] = "test refund"
            };
            // The isVoid field is sent only for a void and left out of the form otherwise.
            if (isVoid)
                fields["isVoid"] = "true";
            // Returns the text of the page the post ends on, which is where the outcome messages
            // appear.
            return browser.PostAsync(PortalTests.Portal + "/Transactions/RefundTransaction", new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
        }

        private static JObject Cube(string action, object request)
        {
            // The anonymous request is serialized to JSON. The reply must be JSON, or
            // JObject.Parse throws.
            var response = Client.PostAsync(CubeServer + "/Transaction/" + action, new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void The_search_finds_a_terminals_transactions_by_merchant_terminal_and_date_and_the_receipt_shows_their_amounts_and_codes()
        {
            var (terminal, ids) = Sales();
            var browser = SignIn(NewUser(SystemUserType.Bank));
            // The window runs from yesterday 00:00 to today 23:59, in the yyyy-MM-ddTHH:mm form of
            // the page's fields.
            var period = "&startDate=" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-ddTHH:mm") + "&endDate=" + DateTime.Today.AddDays(1).AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm");
            // a later page asked before any first page (no totals kept from it yet) still opens
            Assert.Equal(HttpStatusCode.OK, browser.GetAsync(PortalTests.Portal + "/Transactions/Index?grid_page=2&ResponseCode=-1" + period).Result.StatusCode);
            // With ResponseCode=-1 the declined sale is listed too, as the loop over all three ids
            // requires.
            var found = browser.GetStringAsync(PortalTests.Portal + "/Transactions/Index?ResponseCode=-1&MerchantRefID=" + terminal.Merchant.MerchantRefId + "&TerminalID=" + terminal.TerminalId + period).Result;
            foreach (var id in ids)
                Assert.Contains("ShowDetails?tid=" + id + "\"", found);
            Assert.Contains("<td>1.00 EGP</td>", found);
            Assert.Contains("<td>2.00 EGP</td>", found);

            // Prefixing 1 gives a different terminal id (60123456 becomes 160123456), whose
            // results must not include this terminal's sale.
            var otherTerminal = browser.GetStringAsync(PortalTests.Portal + "/Transactions/Index?ResponseCode=-1&TerminalID=1" + terminal.TerminalId + period).Result;
            Assert.DoesNotContain("ShowDetails?tid=" + ids[0] + "\"", otherTerminal);

            // The receipt puts the currency before the amount, unlike the search grid.
            var receipt = browser.GetStringAsync(PortalTests.Portal + "/Transactions/ShowReceipt?tid=" + ids[1]).Result;
            Assert.Contains("EGP 2.00", receipt);
            // The expected approval code is read from the transaction's own row.
            Assert.Contains(Convert.ToString(PosTransactionsTests.Sql("SELECT AuthCode FROM Transactions WHERE ID = " + ids[1])), receipt);
            Assert.Contains("Approved", receipt);
            var declined = browser.GetStringAsync(PortalTests.Portal + "/Transactions/ShowReceipt?tid=" + ids[2]).Result;
            // The declined receipt shows its code 51 as the whole text of an element.
            Assert.Contains(">51<", declined);
            Assert.DoesNotContain("Approved", declined);
        }

        [Fact]
        public void A_merchant_user_lands_on_his_merchants_transactions_and_their_receipts_only()
        {
            var (terminal, ids) = Sales();
            // A second merchant with its own sale, used to test that one merchant's user cannot
            // see another merchant's sales.
            var other = PosTransactionsTests.NewTerminal();
            PosTransactionsTests.SignIn(other);
            var otherSale = (long)PosTransactionsTests.Transaction(other, Card, "000000", 300, 1, new { PinBlock })["SystemReference"];

            // A merchant user tied to the first terminal's merchant.
            var browser = SignIn(NewUser(SystemUserType.MerchantUser, terminal.Merchant.MerchantRefId));
            var landing = browser.GetAsync(PortalTests.Portal + "/").Result;
            // For a merchant user, the root address redirects to /Transactions.
            Assert.Equal("/Transactions", landing.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("ShowDetails?tid=" + ids[1] + "\"", landing.Content.ReadAsStringAsync().Result);
            // Naming the other merchant explicitly, as MerchantRefID or as SubMerchantRefId, still
            // does not show its sale.
            Assert.DoesNotContain("ShowDetails?tid=" + otherSale + "\"",
                browser.GetStringAsync(PortalTests.Portal + "/Transactions/Index?MerchantRefID=" + other.Merchant.MerchantRefId).Result);
            Assert.DoesNotContain("ShowDetails?tid=" + otherSale + "\"",
                browser.GetStringAsync(PortalTests.Portal + "/Transactions/Index?SubMerchantRefId=" + other.Merchant.MerchantRefId).Result);
            Assert.Contains("EGP 2.00", browser.GetStringAsync(PortalTests.Portal + "/Transactions/ShowReceipt?tid=" + ids[1]).Result);
            // The settlement page is not open to a merchant user, so the request ends at the login
            // page.
            Assert.Contains("Account/Login", browser.GetAsync(PortalTests.Portal + "/Transactions/MerchantSettlement").Result.RequestMessage.RequestUri.ToString());
        }

        [Fact]
        public void A_bank_user_refunds_part_of_a_sale_then_is_refused_more_than_is_left_and_voids_another_sale()
        {
            var (_, ids) = Sales();
            var browser = SignIn(NewUser(SystemUserType.Bank));

            // An empty amount is refused with a prompt to enter one.
            Assert.Contains("Please enter the amount to refund.", Refund(browser, ids[0], ""));
            // Refunding 0.40 of the 1.00 sale leaves 0.60, which the form shows as the amount left
            // to refund.
            Assert.Contains("Refunded 0.40 of 1.00", Refund(browser, ids[0], "0.40"));
            Assert.Contains("left to refund: <span id=\"remaining\">0.60</span>", browser.GetStringAsync(PortalTests.Portal + "/Transactions/ShowRefund?tid=" + ids[0]).Result);
            // 0.90 is more than the 0.60 left, so it is refused; either of the two refusal
            // messages is accepted.
            Assert.Matches("Amount not valid|Transaction already refunded", Refund(browser, ids[0], "0.90"));
            // The refunded total is stored in hundredths: 0.40 is stored as 40.
            Assert.Equal(40m, Convert.ToDecimal(PosTransactionsTests.Sql("SELECT TotalAmountRefunded FROM Transactions WHERE ID = " + ids[0])));

            // A void with an empty amount voids the whole 2.00 sale.
            Assert.Contains("Voided 2.00 of 2.00", Refund(browser, ids[1], "", true));
            // The void is a new approved transaction of type VOID_SALE whose OriginalTxnId points
            // to the sale.
            Assert.Equal(1L, Convert.ToInt64(PosTransactionsTests.Sql("SELECT count(*) FROM Transactions WHERE ResponseCode = 0 AND TxnTypeId = "
                + (int)Common.Constants.TransactionType.VOID_SALE + " AND OriginalTxnId = " + ids[1])));
        }

        [Fact]
        public void The_merchants_totals_are_settled_through_an_approval_batch_and_a_withdrawal_above_the_balance_is_refused()
        {
            var (terminal, _) = Sales();
            var merchant = terminal.Merchant;
            var financial = NewUser(SystemUserType.BankFinancial);
            // The declined sale is left out of the count, so the two approved sales give 2 and 100
            // + 200 = 300.
            var ams = Cube("AMSTransactionSearch", new { CurrentUserId = financial.UserId, BankId = financial.BankId, SelectedMerchantRefId = merchant.MerchantRefId, DisplayLength = 10 });
            Assert.Equal(2, (int)ams["TotalCount"]);
            Assert.Equal(300m, (decimal)ams["TotalNetAmount"]);
            Assert.Equal(300L, (long)ams["MerchantBalance"]);
            Assert.Equal(300L, (long)Cube("FetchMerchantBalance", new { CurrentUserId = financial.UserId, merchant.MerchantRefId })["MerchantBalance"]);

            // A settlement of type 1 for today only, under a new SettlementId each run.
            var settlement = Cube("FetchMerchantSettlement", new
            {
                CurrentUserId = financial.UserId, BankId = financial.BankId, MerchantRefId = merchant.MerchantRefId, SettlementType = 1,
                DateFrom = DateTime.Today, DateTo = DateTime.Today, SettlementId = Guid.NewGuid().ToString("N")
            });
            // The report is written under the folder set by PathToSaveManualSettlementReports, at
            // the relative path the reply gives.
            var report = System.IO.File.ReadAllText(System.IO.Path.Combine(Convert.ToString(PosTransactionsTests.Sql(
                "SELECT ParamValue FROM ConfParameter WHERE ParamKey = 'PathToSaveManualSettlementReports'")), (string)settlement["GenerateFilePath"]));
            // Report line: merchant id, name, Sale, a count of 2, and 3.00 in both amount columns
            // (300 hundredths).
            Assert.Contains(merchant.MerchantId + "," + merchant.MerchantName + ",Sale,2,3.00,3.00", report);

            // The merchant's aggregator's admin puts its merchants' movements in a batch, which he may not approve himself.
            var aggregator = Convert.ToInt32(PosTransactionsTests.Sql("INSERT INTO Merchant (MerchantId, MerchantName, BankId, IsAggregator) SELECT "
                + Random.Next(100000000, 999999999) + ", 'Aggregator', BankId, true FROM Merchant WHERE MerchantRefId = " + merchant.MerchantRefId + " RETURNING MerchantRefId"));
            // Links the test merchant to the new aggregator, so the aggregator's admin sees the
            // merchant's movements.
            PosTransactionsTests.Sql("UPDATE Merchant SET AggregatorId = " + aggregator + " WHERE MerchantRefId = " + merchant.MerchantRefId);
            var maker = NewUser(SystemUserType.AggregatorMerchantAdmin, aggregator);
            // Searching as the maker, by the aggregator, lists the merchant's movements that are
            // not yet settled.
            var open = Cube("AMSTransactionSearch", new { CurrentUserId = maker.UserId, BankId = maker.BankId, MerchantRefID = aggregator, AggregatorId = aggregator, DisplayLength = 10 });
            // The batch takes the transaction ids as one comma-separated string.
            var txnList = string.Join(",", ((JArray)open["TransactionNonSettledList"]).Select(t => (long)t["TxnId"]));
            var batch = Cube("SaveApprovalBatch", new { CurrentUserId = maker.UserId, IsSettle = true, TxnList = txnList });
            Assert.True((long)batch["TicketId"] > 0);
            // Sending the same list a second time is refused, because those movements are already
            // in a batch; the message is matched as the server spells it.
            Assert.Equal("Transaction already setteled", (string)Cube("SaveApprovalBatch", new { CurrentUserId = maker.UserId, IsSettle = true, TxnList = txnList })["Errors"][0]);
            Assert.Equal("Not Authorized Approval Module Access", (string)Cube("ManualSettlement", new { CurrentUserId = maker.UserId, ApprovalStatus = 1, BatchIdsList = batch["TicketId"].ToString() })["Errors"][0]);
            // The bank financial user approves the batch with ApprovalStatus 1.
            Assert.Equal((int)SuccessEnum.Success, (int)Cube("ManualSettlement", new { CurrentUserId = financial.UserId, ApprovalStatus = 1, BatchIdsList = batch["TicketId"].ToString() })["Success"]);
            // After approval, the search with TypeId 1 counts both sales.
            Assert.Equal(2, (int)Cube("AMSTransactionSearch", new { CurrentUserId = financial.UserId, BankId = financial.BankId, SelectedMerchantRefId = merchant.MerchantRefId, TypeId = 1, DisplayLength = 10 })["TotalCount"]);

            // 2m is 200 hundredths out of the balance of 300.
            var withdrawal = new { CurrentUserId = financial.UserId, AMSTransactionAmount = 2m, Merchant = new { merchant.MerchantRefId }, SettlementDate = DateTime.Now };
            Assert.Equal((int)SuccessEnum.Success, (int)Cube("MerchantSVAWithdrawal", withdrawal)["Success"]);
            // The same withdrawal again asks for 200 when only 100 is left, so it is refused.
            Assert.Equal("The amount is more than the merchant's available balance", (string)Cube("MerchantSVAWithdrawal", withdrawal)["Errors"][0]);
            var balances = (JArray)Cube("FetchMerchantAvailableWithdrawalBalance", new { CurrentUserId = financial.UserId, BankId = financial.BankId })["Merchant"];
            // The available balance is 300 − 200 = 100.
            Assert.Equal(100m, balances.Single(b => (int)b["MerchantRefID"] == merchant.MerchantRefId)["Amount"].Value<decimal>());
        }

        [Fact]
        public void The_balance_audit_page_lists_each_change_of_the_merchants_shadow_and_AMS_balances()
        {
            var terminal = PosTransactionsTests.NewTerminal();
            PosTransactionsTests.SignIn(terminal);
            Assert.Equal("00", (string)PosTransactionsTests.Transaction(terminal, Card, "000000", 100, 1, new { PinBlock })["ActionCode"]);
            // Withdrawing 0.4 takes 40 hundredths from the 100 of the sale.
            var withdrawal = new { CurrentUserId = NewUser(SystemUserType.BankFinancial).UserId, AMSTransactionAmount = 0.4m, Merchant = new { terminal.Merchant.MerchantRefId } };
            Assert.Equal((int)SuccessEnum.Success, (int)Cube("MerchantSVAWithdrawal", withdrawal)["Success"]);

            var admin = PortalTests.NewBrowser();
            PortalTests.SignIn(admin, "Solranex#Admin2024");
            var page = admin.GetStringAsync(PortalTests.Portal + "/BalanceManagement/Balance/Index?BankId=" + terminal.Merchant.BankId + "&MerchantRefId=" + terminal.Merchant.MerchantRefId).Result;
            // The MerchantId is formatted with no decimals, the way the page prints it.
            var merchant = "Merchant " + terminal.Merchant.MerchantId.ToString("0") + ": ";
            // The sale's credit is committed at once. The page prints its arrows HTML-encoded, as
            // -&gt;.
            Assert.Contains(merchant + "credit of 100.00 committed, transaction type 1: current balance 0.00 -&gt; 100.00, booked 0.00 -&gt; 0.00", page);
            // The withdrawal is first booked, raising the booked amount from 0.00 to 40.00 while
            // the current balance stays 100.00.
            Assert.Contains(merchant + "debit of 40.00 booked, transaction type 1000: current balance 100.00 -&gt; 100.00, booked 0.00 -&gt; 40.00", page);
            // The withdrawal is then committed: the current balance goes from 100.00 to 60.00 and
            // the booked amount returns to 0.00.
            Assert.Contains(merchant + "debit of 40.00 committed, transaction type 1000: current balance 100.00 -&gt; 60.00, booked 40.00 -&gt; 0.00", page);
            // The AMS balance has its own lines, one change for the sale and one for the
            // withdrawal.
            Assert.Contains("transaction type 1: AMS balance 0.00 -&gt; 100.00", page);
            Assert.Contains("transaction type 1000: AMS balance 100.00 -&gt; 60.00", page);
        }
    }
}
