/*
 * Works with a bank's merchant-category groups through a running CubeServer's Bank actions. The
 * bank is stored directly with BankDBHelper. Two groups are then created, and their code sets and
 * accounts are saved and fetched back, with each step building on the ids returned before it. The
 * test checks the rejection of a group name that differs only in case and of a code already used
 * by another group. Nothing is removed afterwards, and the random suffix keeps bank codes and
 * account names apart between runs.
 */
using System;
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
    /// A bank's groups of merchant category codes and the groups' accounts, through the started CubeServer's Bank actions,
    /// for a bank the test stores in the database.
    /// </summary>
    public class GroupCategoryTests
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");

        private static JObject Post(string action, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            // The action is appended to "/Bank/", so every call here goes to the Bank service.
            return JObject.Parse(Client.PostAsync(CubeServer + "/Bank/" + action, body).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void A_group_keeps_its_codes_apart_from_the_other_groups_and_its_accounts_are_found_again()
        {
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The bank is saved directly rather than through the server, and its returned id
            // scopes every call below.
            var bankId = BankDBHelper.SaveBank(new Bank { Code = "G" + suffix, Name = "Group bank " + suffix, IsActive = true });
            const int CurrentUserId = 1; // the seeded admin

            var travel = (long)Post("SaveBankGroup", new { CurrentUserId, BankId = bankId, GroupName = "Travel", AutoSettlementDays = 3 })["Id"];
            var food = (long)Post("SaveBankGroup", new { CurrentUserId, BankId = bankId, GroupName = "Food" })["Id"];
            // The name check ignores case, so "travel" clashes with "Travel".
            Assert.Equal("Group name already exist", (string)Post("SaveBankGroup", new { CurrentUserId, BankId = bankId, GroupName = "travel" })["Errors"][0]);
            // The groups are expected back in the order they were created.
            Assert.Equal(new[] { "Travel", "Food" }, Post("FetchBankGroups", new { CurrentUserId, BankId = bankId })["BankGroups"].Select(g => (string)g["GroupName"]));

            Assert.Equal((int)SuccessEnum.Success, (int)Post("SaveGroupCodes", new { CurrentUserId, BankId = bankId, GroupId = travel, GroupCodesIds = new[] { 4111, 7011 } })["Success"]);
            // 7011 already belongs to Travel, so saving it for Food fails and returns this error
            // text.
            Assert.Equal("Category codes must not duplicated",
                (string)Post("SaveGroupCodes", new { CurrentUserId, BankId = bankId, GroupId = food, GroupCodesIds = new[] { 5411, 7011 } })["Errors"][0]);
            var codes = Post("FetchGroupCodes", new { CurrentUserId, BankId = bankId, GroupId = travel });
            Assert.Equal(new[] { 4111, 7011 }, codes["BankGroupCategoryCodes"].Select(c => (int)c["Id"]));
            // MerchantCategoryCodes in the answer leaves out the codes already taken, so 7011 is
            // not offered again.
            Assert.DoesNotContain(codes["MerchantCategoryCodes"], c => (int)c["Id"] == 7011);

            // Only the CyberSource and MPGS accounts are sent; the fetch below shows MiGSAccount
            // as null.
            Assert.Equal((int)SuccessEnum.Success, (int)Post("SaveGroupAccounts", new
            {
                CurrentUserId, BankId = bankId, GroupId = travel, SettlementCurrency = 818,
                CyberSourceAccount = new { MerchantId = "cs-" + suffix }, MPGSAccount = new { UserName = "mpgs-" + suffix }
            })["Success"]);
            // This fetch passes the bank as CurrentUserBankId rather than BankId.
            var accounts = Post("FetchGroupAccounts", new { CurrentUserId, CurrentUserBankId = bankId, GroupId = travel });
            Assert.Equal("cs-" + suffix, (string)accounts["CyberSourceAccount"]["MerchantId"]);
            Assert.Equal("mpgs-" + suffix, (string)accounts["MPGSAccount"]["UserName"]);
            Assert.Equal(JTokenType.Null, accounts["MiGSAccount"].Type);
            Assert.Equal(818, (int)accounts["SettlementCurrency"]);
        }
    }
}
