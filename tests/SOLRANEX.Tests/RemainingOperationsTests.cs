/*
 * Calls CubeServer operations through CubeServerTests.Post as the admin user, then checks the
 * stored rows with PosTransactionsTests.Sql. The account test saves one merchant twice through its
 * local Save helper. The first save sends every account id as 0; the second sends the ids the
 * first save recorded on the Merchant row, and the test checks those ids stay the same while the
 * account fields change. The dashboard test writes AMS rows directly and compares the formatted
 * balance.
 */
using System;
using Framework.Definitions;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The remaining operations through the started CubeServer: a save without its required part is refused as invalid,
    /// a merchant saved with its aggregator, MasterPass, touch points and CYDAREL accounts keeps them, an edit updating
    /// them in place, and a merchant's dashboard shows its AMS balance.
    /// </summary>
    public class RemainingOperationsTests
    {
        [Fact]
        public void A_bank_without_its_configuration_and_a_group_without_its_name_are_refused_as_invalid()
        {
            var userId = CubeServerTests.AdminUserId();
            // The first call sends neither Bank nor BankConfiguration, and the second sends a
            // group name that is only whitespace; each reply's first error must be the generic
            // message.
            Assert.Equal("Invalid request", (string)CubeServerTests.Post("/Bank/Save", new { CurrentUserId = userId })["Errors"][0]);
            Assert.Equal("Invalid request", (string)CubeServerTests.Post("/Bank/SaveBankGroup", new { CurrentUserId = userId, BankId = 1, GroupName = " " })["Errors"][0]);
        }

        [Fact]
        public void A_merchant_keeps_the_accounts_it_is_saved_with_and_an_edit_updates_them()
        {
            var userId = CubeServerTests.AdminUserId();
            // "A" plus the first eight hex characters of a new GUID in upper case gives each run
            // its own bank code.
            var code = "A" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            var bankId = (long)CubeServerTests.Post("/Bank/Save", new { CurrentUserId = userId, Bank = new { Code = code, Name = "Accounts bank " + code, IsActive = true }, BankConfiguration = new { IsPos = true } })["BankId"];
            var merchantId = (decimal)CubeServerTests.Post("/Merchant/GetNewMerchantId", new { CurrentUserId = userId, BankId = bankId })["MerchantId"];
            // The id function maps each account's Merchant column name to the Id sent. Passing
            // column => 0 asks for new accounts, while passing saved sends the stored ids so the
            // same rows are targeted. The name goes into one field of each account so the two
            // saves can be told apart.
            object Save(int merchantRefId, string name, Func<string, long> id) => CubeServerTests.Post("/Merchant/Save", new
            {
                CurrentUserId = userId,
                Merchant = new { MerchantRefId = merchantRefId, BankId = bankId, MerchantId = merchantId, MerchantName = "Shop " + code, CategoryCodeId = 5812 },
                MerchantAggregatorAccount = new { Id = id("AggregatorAccountId"), ContractRefNum = name, Currency = "EGP", MerchantServiceFee = 1.5m },
                MerchantMasterPassAccount = new { Id = id("MasterPathAccountId"), AccountId = name, IsMerchant = true },
                TouchPointAccount = new { Id = id("TouchPointAccountId"), SubMerchantId = name, SubMerchantName = "Store " + name },
                CYDARELAccountData = new { Id = id("CYDARELAccountId"), CYDARELMerchantId = name, IsDigitalQR = true, CreationDate = DateTime.Now }
            })["MerchantRefId"];
            var refId = Convert.ToInt32(Save(0, "C1" + code, column => 0));
            // Re-queries the merchant row on every call, so it returns whatever the latest save
            // stored.
            Func<string, long> saved = column => Convert.ToInt64(PosTransactionsTests.Sql("SELECT " + column + " FROM Merchant WHERE MerchantRefId = " + refId));
            var ids = new[] { "AggregatorAccountId", "MasterPathAccountId", "TouchPointAccountId", "CYDARELAccountId" };
            // Snapshot of the four account ids after the first save, in the order of ids.
            var first = Array.ConvertAll(ids, c => saved(c));
            // Joins the four name fields with || from the accounts whose ids are in first; after
            // the first save this is "C1" plus the code, four times over.
            string Names() => (string)PosTransactionsTests.Sql("SELECT a.ContractRefNum || m.AccountId || t.SubMerchantId || c.CYDARELMerchantId FROM AggregatorAccount a, MasterVisaAccount m, "
                + "TouchPointAccount t, CYDARELAccountData c WHERE a.Id = " + first[0] + " AND m.Id = " + first[1] + " AND t.Id = " + first[2] + " AND c.Id = " + first[3]);
            Assert.Equal(string.Concat("C1" + code, "C1" + code, "C1" + code, "C1" + code), Names());

            Assert.Equal(refId, Convert.ToInt32(Save(refId, "C2" + code, saved)));
            // Equal ids after the edit show the accounts were updated in place rather than
            // replaced with new rows.
            Assert.Equal(first, Array.ConvertAll(ids, c => saved(c)));
            Assert.Equal(string.Concat("C2" + code, "C2" + code, "C2" + code, "C2" + code), Names());
            // Both saves send 1.5, so the fee must survive the edit unchanged.
            Assert.Equal(1.5m, Convert.ToDecimal(PosTransactionsTests.Sql("SELECT MerchantServiceFee FROM AggregatorAccount WHERE Id = " + first[0])));
        }

        [Fact]
        public void A_merchants_dashboard_shows_the_sum_of_its_AMS_movements_as_its_balance()
        {
            var userId = CubeServerTests.AdminUserId();
            // Next(9999999) yields 0 to 9999998, so ids fall between 1790000000 and 1799999998.
            var merchantId = 1790000000 + new Random().Next(9999999);
            var refId = (int)CubeServerTests.Post("/Merchant/Save", new
            {
                CurrentUserId = userId, Merchant = new { BankId = 1, MerchantId = merchantId, MerchantName = "Dashboard shop " + merchantId, CategoryCodeId = 5812 },
                MerchantSettlementData = new { SettCurrency = "818" }
            })["MerchantRefId"];
            // The two movements sum to 12345 − 45 = 12300, and the assertion below expects that
            // total shown as 123.00.
            PosTransactionsTests.Sql("INSERT INTO AMSTransactions (MerchantRefID, Amount, NetAmount) VALUES (" + refId + ", 12345, 12345), (" + refId + ", -45, -45) RETURNING Id");
            var dashboard = CubeServerTests.Post("/Dashboard/FetchMerchantDashboard", new { CurrentUserId = userId, BankId = 1, MerchantRefId = refId })["Dashboard"];
            Assert.Equal("123.00", (string)dashboard["MerchantBalanceFormatted"]);
        }
    }
}
