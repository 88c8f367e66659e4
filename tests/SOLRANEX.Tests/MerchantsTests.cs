using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using Framework.Definitions;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Merchants added through the started Portal's merchant form, and merchants' branches through the CubeServer, each
    /// under a bank of its own (Bank/Save), with the messages of their checks.
    /// </summary>
    public class MerchantsTests
    {
        private static long NewBank(int userId, string code)
        {
            var bank = CubeServerTests.Post("/Bank/Save", new { CurrentUserId = userId, Bank = new { Code = code, Name = "Merchants test bank " + code, IsActive = true }, BankConfiguration = new { IsPos = true } });
            Assert.Equal((int)SuccessEnum.Success, (int)bank["Success"]);
            return (long)bank["BankId"];
        }

        [Fact]
        public void A_merchant_added_in_the_portal_is_found_by_its_search_and_an_empty_name_or_a_taken_merchant_id_is_refused()
        {
            var userId = CubeServerTests.AdminUserId();
            var code = "M" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            var bankId = NewBank(userId, code);
            var merchantId = (decimal)CubeServerTests.Post("/Merchant/GetNewMerchantId", new { CurrentUserId = userId, BankId = bankId })["MerchantId"];
            var admin = PortalTests.NewBrowser();
            PortalTests.SignIn(admin, "Solranex#Admin2024");

            string Save(string name)
            {
                var page = admin.GetStringAsync(PortalTests.Portal + "/MerchantManagement/Merchants/EditRecord?editID=-1").Result;
                var form = new MultipartFormDataContent
                {
                    { new StringContent(Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value), "__RequestVerificationToken" },
                    { new StringContent("0"), "Merchant.MerchantRefId" },
                    { new StringContent(bankId.ToString()), "Merchant.BankId" },
                    { new StringContent(merchantId.ToString("0")), "Merchant.MerchantId" },
                    { new StringContent(name), "Merchant.MerchantName" },
                    { new StringContent("5411"), "Merchant.CategoryCodeId" },
                    { new StringContent("1"), "MerchantLimits.MinTxnAmount" },
                    { new StringContent("1000"), "MerchantLimits.MaxTxnLimit" }
                };
                return admin.PostAsync(PortalTests.Portal + "/MerchantManagement/Merchants/EditRecord", form).Result.Content.ReadAsStringAsync().Result;
            }

            Assert.Contains("Merchant name is required", Save(""));
            Assert.Contains("was saved", Save("Shop " + code));
            var found = admin.GetStringAsync(PortalTests.Portal + "/MerchantManagement/Merchants?BankId=" + bankId).Result;
            Assert.Contains("Shop " + code, found);
            Assert.Contains(merchantId.ToString("0"), found);
            Assert.Contains("This merchant ID already exists", Save("Other shop " + code));
        }

        [Fact]
        public void A_branch_saved_through_the_Cube_is_found_by_its_search_and_its_code_is_unique_within_its_merchant()
        {
            var userId = CubeServerTests.AdminUserId();
            var code = "B" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            var bankId = NewBank(userId, code);
            var merchantId = (decimal)CubeServerTests.Post("/Merchant/GetNewMerchantId", new { CurrentUserId = userId, BankId = bankId })["MerchantId"];
            var merchant = CubeServerTests.Post("/Merchant/Save", new { CurrentUserId = userId, Merchant = new { BankId = bankId, MerchantId = merchantId, MerchantName = "Branches " + code, CategoryCodeId = 5812 } });
            var merchantRefId = (int)merchant["MerchantRefId"];

            var saved = CubeServerTests.Post("/Merchant/SaveMerchantBranch", new { CurrentUserId = userId, MerchantBranch = new { MerchantRefId = merchantRefId, Code = "B1", Name = "Branch " + code } });
            Assert.Equal((int)SuccessEnum.Success, (int)saved["Success"]);
            var sameCode = CubeServerTests.Post("/Merchant/SaveMerchantBranch", new { CurrentUserId = userId, MerchantBranch = new { MerchantRefId = merchantRefId, Code = "b1", Name = "Other " + code } });
            Assert.Equal("This merchant branch Code already exists with this merchant!", (string)sameCode["Errors"][0]);

            var found = CubeServerTests.Post("/Merchant/SearchMerchantBranch", new { CurrentUserId = userId, BankId = bankId, DisplayLength = 10 });
            Assert.Equal(1, (int)found["TotalCount"]);
            Assert.Equal("Branch " + code, (string)found["MerchantBranches"][0]["Name"]);
            Assert.Equal("Branches " + code, (string)found["MerchantBranches"][0]["MerchantName"]);
        }
    }
}
