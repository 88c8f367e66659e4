/*
 * Tests merchant creation through the Portal's EditRecord form, an MPGS account entered on that
 * same form, and merchant branches through the CubeServer's JSON endpoints. Each portal test signs
 * an admin into a fresh browser, reads the form's hidden fields from a GET of the edit page, and
 * posts them back as multipart data together with the typed values. Merchant IDs come from
 * /Merchant/GetNewMerchantId before each save. Results are checked through the portal's list page,
 * the Cube's search or direct SQL.
 */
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
        /// <summary>
        /// Creates a bank with POS enabled and a code unique to the calling test. The test fails
        /// unless the Cube reports success, and the new BankId is returned for later requests to
        /// scope to.
        /// </summary>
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
            // Eight upper-case hex digits make both the bank code and the merchant name unique, so
            // the list page below can only match this test's merchant.
            var code = "M" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            var bankId = NewBank(userId, code);
            var merchantId = (decimal)CubeServerTests.Post("/Merchant/GetNewMerchantId", new { CurrentUserId = userId, BankId = bankId })["MerchantId"];
            var admin = PortalTests.NewBrowser();
            PortalTests.SignIn(admin, "Solranex#Admin2024");

            // Fetches the new-record form (editID=-1) on every call, so each post carries a
            // freshly read antiforgery token. MerchantRefId 0 marks a new merchant, and every call
            // reuses the same merchantId.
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

            // The order matters. The empty name is refused first, the real save then takes the
            // merchant ID, and only after that can the third save meet the taken-ID message.
            Assert.Contains("Merchant name is required", Save(""));
            Assert.Contains("was saved", Save("Shop " + code));
            var found = admin.GetStringAsync(PortalTests.Portal + "/MerchantManagement/Merchants?BankId=" + bankId).Result;
            Assert.Contains("Shop " + code, found);
            Assert.Contains(merchantId.ToString("0"), found);
            Assert.Contains("This merchant ID already exists", Save("Other shop " + code));
        }

        [Fact]
        public void A_merchants_MPGS_account_typed_on_its_page_is_stored_encrypted_and_shown_again_in_clear_and_an_empty_host_row_adds_no_account()
        {
            var userId = CubeServerTests.AdminUserId();
            // Runs under the existing DEMO bank, whose Id is read by SQL rather than created.
            var bankId = Convert.ToInt64(ApprovalPipelineTests.Scalar("SELECT Id FROM Bank WHERE Code = 'DEMO'"));
            var merchantId = (decimal)CubeServerTests.Post("/Merchant/GetNewMerchantId", new { CurrentUserId = userId, BankId = bankId })["MerchantId"];
            // The merchant is created through the Cube so that the portal's edit page can be
            // opened on an existing MerchantRefId.
            var merchantRefId = (int)CubeServerTests.Post("/Merchant/Save", new { CurrentUserId = userId, Merchant = new { BankId = bankId, MerchantId = merchantId, MerchantName = "Gateway shop " + merchantId, CategoryCodeId = 5411 } })["MerchantRefId"];
            var admin = PortalTests.NewBrowser();
            PortalTests.SignIn(admin, "Solranex#Admin2024");
            var edit = PortalTests.Portal + "/MerchantManagement/Merchants/EditRecord";
            var page = admin.GetStringAsync(edit + "?editID=" + merchantRefId).Result;
            // Reads a hidden input's value from the edit page. Regex.Escape is needed because
            // names such as MPGSAccount[0].BankHostId contain brackets and dots. [^\"]* also
            // accepts an empty value, whereas the token pattern in the first test needs at least
            // one character.
            string Hidden(string name) => Regex.Match(page, "name=\"" + Regex.Escape(name) + "\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value;
            var user = "merchant.GW" + merchantId.ToString("0");
            // Id 0 marks each account row as new. The MPGS row gets a user and a password, while
            // the CyberSource row sends only its host; the count of zero below shows such a row
            // adds no account.
            var form = new MultipartFormDataContent
            {
                { new StringContent(Hidden("__RequestVerificationToken")), "__RequestVerificationToken" },
                { new StringContent(merchantRefId.ToString()), "Merchant.MerchantRefId" },
                { new StringContent(bankId.ToString()), "Merchant.BankId" },
                { new StringContent(merchantId.ToString("0")), "Merchant.MerchantId" },
                { new StringContent("Gateway shop " + merchantId), "Merchant.MerchantName" },
                { new StringContent("5411"), "Merchant.CategoryCodeId" },
                { new StringContent("0"), "MPGSAccount[0].Id" },
                { new StringContent(Hidden("MPGSAccount[0].BankHostId")), "MPGSAccount[0].BankHostId" },
                { new StringContent(user), "MPGSAccount[0].UserName" },
                { new StringContent("Gw#Pass1"), "MPGSAccount[0].Password" },
                { new StringContent("0"), "CyberSourceAccount[0].Id" },
                { new StringContent(Hidden("CyberSourceAccount[0].BankHostId")), "CyberSourceAccount[0].BankHostId" }
            };
            Assert.Contains("was saved", admin.PostAsync(edit, form).Result.Content.ReadAsStringAsync().Result);

            // The stored UserName must differ from what was typed, yet decrypt with
            // RC4DataEncryption back to it. The edit page must then show it in clear again.
            var stored = (string)ApprovalPipelineTests.Scalar("SELECT UserName FROM MPGSAccount WHERE MerchantRefId = " + merchantRefId);
            Assert.Equal(user, SOLRANEX.Security.RC4DataEncryption.DecryptData(stored));
            Assert.NotEqual(user, stored);
            Assert.Equal(0L, Convert.ToInt64(ApprovalPipelineTests.Scalar("SELECT count(*) FROM CyberSourceAccount WHERE MerchantRefId = " + merchantRefId)));
            Assert.Contains("value=\"" + user + "\"", admin.GetStringAsync(edit + "?editID=" + merchantRefId).Result);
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

            // The first branch is saved with code "B1". The next save, with "b1" under the same
            // merchant, is refused, so branch codes are compared without regard to case.
            var saved = CubeServerTests.Post("/Merchant/SaveMerchantBranch", new { CurrentUserId = userId, MerchantBranch = new { MerchantRefId = merchantRefId, Code = "B1", Name = "Branch " + code } });
            Assert.Equal((int)SuccessEnum.Success, (int)saved["Success"]);
            var sameCode = CubeServerTests.Post("/Merchant/SaveMerchantBranch", new { CurrentUserId = userId, MerchantBranch = new { MerchantRefId = merchantRefId, Code = "b1", Name = "Other " + code } });
            Assert.Equal("This merchant branch Code already exists with this merchant!", (string)sameCode["Errors"][0]);

            // The bank belongs to this test only, so its search returns exactly one branch, with
            // its merchant's name joined in.
            var found = CubeServerTests.Post("/Merchant/SearchMerchantBranch", new { CurrentUserId = userId, BankId = bankId, DisplayLength = 10 });
            Assert.Equal(1, (int)found["TotalCount"]);
            Assert.Equal("Branch " + code, (string)found["MerchantBranches"][0]["Name"]);
            Assert.Equal("Branches " + code, (string)found["MerchantBranches"][0]["MerchantName"]);
        }
    }
}
