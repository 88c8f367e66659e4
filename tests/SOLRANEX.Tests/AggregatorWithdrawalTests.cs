/*
 * Two xunit tests drive the server and the portal over HTTP. They use helpers from
 * ApprovalPipelineTests and CubeServerTests to create a fresh bank, an aggregator and two
 * merchants under a random code. Movement writes balance rows straight to the database, so the
 * search endpoint sees open movements without any real transaction. The first test marks the
 * search rows for withdrawal, sends them back, and then reads the history and its per-merchant
 * details. The second signs a new aggregator user in to the portal, scrapes the antiforgery token
 * and one merchant's amount from the page, and posts a tick for that merchant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Framework.Definitions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// An aggregator's withdrawal through the started CubeServer: its two merchants' open balance movements (made here
    /// with SQL, with the shadow balances the transactions would leave) are withdrawn within their balance and listed by
    /// the withdrawal history and its details; a withdrawal above the balance is refused with its message.
    /// </summary>
    public class AggregatorWithdrawalTests
    {
        /// <summary>
        /// Adds one open movement for a merchant: a type-1 AMSTransactions row whose Amount and
        /// NetAmount are both the given amount, plus the matching change to that merchant's
        /// ShadowBalance.
        /// </summary>
        private static void Movement(int merchantRefId, int amount)
        {
            ApprovalPipelineTests.Scalar("INSERT INTO AMSTransactions (TransactionTypeId, Amount, NetAmount, MerchantRefID, CreateDateTime) VALUES (1, "
                + amount + ", " + amount + ", " + merchantRefId + ", now())");
            // Upsert on MerchantRefId, so repeated movements accumulate: calls with 3000 and then
            // 2000 leave a CurrentBalance of 5000.
            ApprovalPipelineTests.Scalar("INSERT INTO ShadowBalance (MerchantRefId, CurrentBalance) VALUES (" + merchantRefId + ", " + amount
                + ") ON CONFLICT (MerchantRefId) DO UPDATE SET CurrentBalance = ShadowBalance.CurrentBalance + " + amount);
        }

        /// <summary>A new bank (its code) with an aggregator and the aggregator's two merchants.</summary>
        private static (int Admin, string Code, long BankId, int Aggregator, int First, int Second) NewAggregator(string prefix)
        {
            var admin = CubeServerTests.AdminUserId();
            // Prefix plus the first 7 hex digits of a new GUID, upper-cased (for example "A"
            // followed by 7 characters), so each run gets its own bank and merchant names.
            var code = prefix + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
            var bankId = ApprovalPipelineTests.NewBank(admin, code);
            var aggregator = ApprovalPipelineTests.NewMerchant(admin, bankId, "Aggregator " + code, isAggregator: true);
            // Both merchants are saved with the aggregator's MerchantRefId as their AggregatorId,
            // which puts them under that aggregator.
            return (admin, code, bankId, aggregator, ApprovalPipelineTests.NewMerchant(admin, bankId, "First " + code, aggregatorId: aggregator),
                ApprovalPipelineTests.NewMerchant(admin, bankId, "Second " + code, aggregatorId: aggregator));
        }

        [Fact]
        public void An_aggregator_withdraws_its_merchants_balance_within_it_and_is_refused_above_it()
        {
            var (admin, _, bankId, aggregator, first, second) = NewAggregator("A");
            Movement(first, 3000);
            Movement(first, 2000);
            Movement(second, 4500);

            // DisplayLength of int.MaxValue returns every open row on one page.
            JToken Search() => CubeServerTests.Post("/Transaction/AggAMSTransactionSearch", new { CurrentUserId = admin, BankId = bankId, AggregatorId = aggregator, DisplayLength = int.MaxValue });
            var open = Search();
            // The three movements total 3000 + 2000 + 4500 = 9500.
            Assert.Equal(3, (int)open["TotalTransactionCount"]);
            Assert.Equal(9500m, (decimal)open["TotalTransactionNetAmount"]);
            var rows = (JArray)open["TransactionlList"];
            // Every row is flagged, so the whole balance is withdrawn; the rows are sent back
            // exactly as the search returned them.
            foreach (var row in rows) row["IsWithdrawal"] = true;

            var withdrawal = CubeServerTests.Post("/Transaction/AggMerchantWithdrawal", new { CurrentUserId = admin, AggregatorId = aggregator, WithdrawalAmount = 9500, AggAMSMerchantBalance = rows });
            Assert.Equal((int)SuccessEnum.Success, (int)withdrawal["Success"]);
            // Once withdrawn, the movements no longer count as open.
            Assert.Equal(0, (int)Search()["TotalTransactionCount"]);
            // Here TransactionlList is a JSON string that must be parsed again, unlike the
            // search's array.
            var history = JArray.Parse((string)CubeServerTests.Post("/Transaction/WithdrawalHistorySearch", new { CurrentUserId = admin, AggregatorId = aggregator, DisplayLength = 10 })["TransactionlList"]);
            Assert.Equal(9500m, (decimal)history.Single()["Amount"]);
            var details = CubeServerTests.Post("/Transaction/WithdrawalHistoryDetailsSearch", new { CurrentUserId = admin, WithdrawalHistoryId = (long)history[0]["Id"], DisplayLength = 10 })["TransactionlList"];
            // One detail per merchant: first is 3000 + 2000 = 5000 and second is 4500; ordering by
            // name ("First …" before "Second …") fixes the order.
            Assert.Equal(new[] { 5000m, 4500m }, details.OrderBy(d => (string)d["MerchantName"]).Select(d => (decimal)d["Amount"]).ToArray());

            Movement(first, 1000);
            // Single holds only because the earlier movements were withdrawn; the only open row is
            // the new 1000.
            var row1 = (JObject)Search()["TransactionlList"].Single();
            row1["IsWithdrawal"] = true;
            // 5000 asked against the 1000 now available, so this withdrawal must be refused.
            row1["WithdrawalAmount"] = 5000;
            var above = CubeServerTests.Post("/Transaction/AggMerchantWithdrawal", new { CurrentUserId = admin, AggregatorId = aggregator, WithdrawalAmount = 5000, AggAMSMerchantBalance = new[] { row1 } });
            Assert.Equal("The withdrawal amount is more than the merchants' available balance", (string)above["Errors"][0]);
            // The refused withdrawal leaves the 1000 movement open.
            Assert.Equal(1, (int)Search()["TotalTransactionCount"]);
        }

        [Fact]
        public void Ticking_one_merchant_on_the_aggregators_page_selects_that_merchants_amount_only()
        {
            var (admin, code, bankId, aggregator, first, second) = NewAggregator("T");
            Movement(first, 400);
            Movement(second, 250);
            var user = "agg_" + code.ToLowerInvariant();
            // The new user is an AggregatorMerchantAdmin bound to the aggregator's MerchantRefId,
            // so the portal page shows that aggregator's merchants.
            Assert.Equal((int)SuccessEnum.Success, (int)CubeServerTests.Post("/User/Register", new { CurrentUserId = admin, UserName = user, FullName = user, Password = "Aggr#Pass1", UserRole = "AggregatorMerchantAdmin", BankId = bankId, MerchantRefId = aggregator })["Success"]);

            var browser = PortalTests.NewBrowser();
            PortalTests.SignIn(browser, "Aggr#Pass1", user);
            var page = browser.GetStringAsync(PortalTests.Portal + "/AggregatorMerchant/AggregatorAMSTransactions").Result;
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value,
                ["amount"] = Regex.Match(page, "value=\"" + first + "\" data-amount=\"([^\"]+)\"").Groups[1].Value, ["isChecked"] = "true", ["merchantRefID"] = first.ToString()
            });
            var answer = JObject.Parse(browser.PostAsync(PortalTests.Portal + "/AggregatorMerchant/AggregatorAMSTransactions/UpdateWithdrawalAmount", form).Result.Content.ReadAsStringAsync().Result);
            // The first merchant's stored 400 comes back as 4, and the second merchant's 250 is
            // not included because only the first is ticked.
            Assert.Equal(4m, (decimal)answer["SelectedAmount"]);
        }
    }
}
