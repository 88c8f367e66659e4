/*
 * Drives the running Portal as the admin user through the helpers of SurveyTests, RoutesTests and
 * PortalTests. It creates a Tahweel bank with its scheme and mVisa bin, and expects a second bank
 * with the same bin not to be saved. It then checks the Void SMS template page's fallback, reads
 * the bank's schemes back through GetBankSchemes and signs in to the NPS.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>The started Portal's Tahweel pages: a bank's scheme saved with the bank and found, the NPS sign-in; a bank's bin and SMS templates.</summary>
    public class TahweelTests
    {
        [Fact]
        public void A_banks_Tahweel_scheme_is_saved_and_found_and_the_NPS_signs_in()
        {
            // A six-digit suffix keeps the bank codes TW… and TX… and the bin 4<suffix>1, for
            // example 41234561 for 123456, apart from other runs.
            var suffix = SurveyTests.Random.Next(100000, 999999).ToString();
            var admin = SurveyTests.SignIn("admin", "Solranex#Admin2024");
            SurveyTests.Post(admin, "/BankManagement/Banks/Create", new Dictionary<string, string>
            {
                ["Bank.Id"] = "0", ["Bank.Code"] = "TW" + suffix, ["Bank.Name"] = "Tahweel " + suffix, ["Bank.IsActive"] = "true", ["CurrencyCode"] = "EGP",
                ["BankConfiguration.Id"] = "0", ["BankConfiguration.DigQR_IsTahweel"] = "true", ["BankTahweelScheme.SchemeClientId"] = "C" + suffix,
                ["BankTahweelScheme.TahweelBankId"] = "0170", ["BankTahweelScheme.TahweelSchemeId"] = "S" + suffix, ["BankTahweelScheme.TahweelSchemeName"] = "Scheme " + suffix,
                ["BankConfiguration.mVisaBin"] = "4" + suffix + "1"
            }, "/BankManagement/Banks/Create?editID=-1");
            // Reads the new bank straight from the database by its code to get the Id that the
            // later pages take.
            var bankId = SOLRANEX.DBHelper.BankDBHelper.GetBankByCode("TW" + suffix).Id.ToString();
            SurveyTests.Post(admin, "/BankManagement/Banks/Create", new Dictionary<string, string>
            {
                ["Bank.Id"] = "0", ["Bank.Code"] = "TX" + suffix, ["Bank.Name"] = "Same bin " + suffix, ["Bank.IsActive"] = "true", ["CurrencyCode"] = "EGP",
                ["BankConfiguration.Id"] = "0", ["BankConfiguration.mVisaBin"] = "4" + suffix + "1"
            }, "/BankManagement/Banks/Create?editID=-1");
            Assert.Null(SOLRANEX.DBHelper.BankDBHelper.GetBankByCode("TX" + suffix)); // its bin is the first bank's

            // a bank without its own void SMS template is shown the system's void template, not the sale's
            RoutesTests.Scalar("DELETE FROM ConfParameter WHERE BankId = " + bankId + " AND ParamKey = 'TransactionSMSTemplateVoid' RETURNING Id");
            // The system's void text must be shown once the bank's own void row has been deleted.
            Assert.Contains("was voided", admin.GetStringAsync(PortalTests.Portal + "/BankManagement/Banks/TransactionSMSTemplate?editID=" + bankId + "&transactionType=Void").Result);

            var schemes = JObject.Parse(SurveyTests.Post(admin, "/Tahweel/GetBankSchemes", new Dictionary<string, string> { ["bankId"] = bankId }, "/Tahweel/UnregisterMerchant"));
            // Index 1 is read, so the scheme saved with the bank is expected as the second list
            // entry, with its id as Value and its name as Text.
            Assert.Equal(new[] { "S" + suffix, "Scheme " + suffix }, new[] { (string)schemes["schemesList"][1]["Value"], (string)schemes["schemesList"][1]["Text"] });

            // NPSLogin is posted with no fields; the Tahweel page must then show the status as
            // signed in.
            SurveyTests.Post(admin, "/Tahweel/NPSLogin", new Dictionary<string, string>(), "/Tahweel");
            Assert.Contains("<strong id=\"npsStatus\">signed in</strong>", admin.GetStringAsync(PortalTests.Portal + "/Tahweel").Result);
        }
    }
}
