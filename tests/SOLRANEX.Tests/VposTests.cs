/*
 * Runs a card payment end to end through the running portal. The constructor turns the base
 * class's test merchant into a pay-link web shop of the DEMO bank, with 3-D Secure enforced and a
 * copied gateway account, and Dispose removes those rows again. The test registers a merchant user
 * through the portal as admin, sets its password through the Cube, signs in and pays. ThreeDSecure
 * and SubmitForm then follow the 3-D Secure pages by scraping each page's form. A payment with the
 * enrolled card's expiry is approved and stored, and one with another expiry is refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The started Portal's Vpos: a merchant user's card payment through the Cube and the pay page's 3-D Secure, for a
    /// pay-link web shop of the demo bank made with SQL (3-D Secure enforced, cards through the MPGS host).
    /// </summary>
    public class VposTests : InvoiceCloudTestBase
    {
        /// <summary>
        /// A random six-digit suffix makes the merchant user's name unique for each instance.
        /// </summary>
        private readonly string userName = "vpos" + SurveyTests.Random.Next(100000, 999999);

        public VposTests()
        {
            // The settlement row is inserted first because the next statement links the merchant
            // to it through MerchantRefId.
            Scalar("INSERT INTO MerchantSettlement (MerchantRefId, SettCurrency) SELECT MerchantRefId, '818' FROM Merchant WHERE MerchantId = " + Mid + " RETURNING Id");
            Scalar("UPDATE Merchant m SET BankId = (SELECT Id FROM Bank WHERE Code = 'DEMO'), IsTerminalsActive = true, IsMPGS = true, Enforce3DSecure = true, "
                   + "IsPayLink = true, SettlementId = s.Id FROM MerchantSettlement s WHERE s.MerchantRefId = m.MerchantRefId AND m.MerchantId = " + Mid + " RETURNING m.MerchantRefId");
            // Copies the gateway credentials of merchant 1700001 to this merchant, joined by
            // MerchantRefId, so its card requests have an account.
            Scalar("INSERT INTO MPGSAccount (UserName, Password, URL, MerchantName, MerchantRefId, BankHostId) SELECT a.UserName, a.Password, "
                   + "a.URL, a.MerchantName, m.MerchantRefId, a.BankHostId FROM MPGSAccount a JOIN Merchant d ON d.MerchantRefId = a.MerchantRefId "
                   + "AND d.MerchantId = 1700001, Merchant m WHERE m.MerchantId = " + Mid + " RETURNING Id");
        }

        public override void Dispose()
        {
            // A subquery text that the statements below reuse to select this merchant's
            // MerchantRefId.
            string merchant = "(SELECT MerchantRefId FROM Merchant WHERE MerchantId = " + Mid + ")";
            // The user is marked deleted with status 4 rather than removed.
            Scalar("UPDATE UserProfile SET IsDeleted = true, Status = 4 WHERE UserName = '" + userName + "' RETURNING UserId");
            // Rows that refer to the merchant are deleted here, and base.Dispose runs last.
            Scalar("DELETE FROM ThreeDSTransaction WHERE MerchantRefId = " + merchant + " RETURNING TxnId");
            Scalar("DELETE FROM MPGSTransaction WHERE CubeOriginalTxnId IN (SELECT Id FROM Transactions WHERE TerminalId = " + Mid + ") RETURNING Id");
            Scalar("DELETE FROM MPGSAccount WHERE MerchantRefId = " + merchant + " RETURNING Id");
            Scalar("DELETE FROM ShadowBalance WHERE MerchantRefId = " + merchant + " RETURNING MerchantRefId");
            Scalar("DELETE FROM MerchantSettlement WHERE MerchantRefId = " + merchant + " RETURNING Id");
            base.Dispose();
        }

        [Fact]
        public void A_merchant_users_card_payment_is_approved_after_3DSecure_and_one_with_a_wrong_expiry_is_refused()
        {
            string merchantRefId = Scalar("SELECT MerchantRefId FROM Merchant WHERE MerchantId = " + Mid).ToString();
            string bankId = Scalar("SELECT Id FROM Bank WHERE Code = 'DEMO'").ToString();
            SurveyTests.Post(SurveyTests.SignIn("admin", "Solranex#Admin2024"), "/UserManagement/User/Register", new Dictionary<string, string>
            {
                ["UserRole"] = "Merchant", ["UserName"] = userName, ["FullName"] = "Vpos user", ["BankId"] = bankId, ["MerchantId"] = merchantRefId, ["NotificationId"] = "0"
            });
            var userId = SOLRANEX.DBHelper.UserProfileDBHelper.GetUserProfileByUserName(userName).UserId;
            // The registered user gets its password from a reset made through the Cube as user 1.
            SurveyTests.Cube("/User/ResetPassword", new { CurrentUserId = 1, UserId = userId, NewPassword = "Test#Pass1", ConfirmPassword = "Test#Pass1" });
            var browser = SurveyTests.SignIn(userName, "Test#Pass1");
            // The Vpos page names the test merchant, which shows that the sign-in reached this
            // merchant's account.
            Assert.Contains("Card payment: Trial merchant " + Mid, browser.GetStringAsync(PortalTests.Portal + "/Vpos").Result);

            // the tests' enrolled card (expiry 11/29, CVV 321, ACS password 4321)
            string Pay(string expiry) => SurveyTests.Post(browser, "/Vpos/DorreNoCard", new Dictionary<string, string>
            {
                ["MerchantId"] = Mid, ["CurrencyCode"] = "818", ["CurrSymbol"] = "EGP", ["TerminalId"] = Mid, ["Amount"] = "12.34",
                ["CardNumber"] = "5123 4500 0000 0057", ["Expiration"] = expiry, ["CVV"] = "321", ["PayerName"] = "Vpos payer", ["NotificationId"] = "0"
            }, "/Vpos", true);
            // Pay posts the payment form and returns the answer page, and ThreeDSecure follows
            // that page's 3-D Secure link to the outcome.
            string receipt = ThreeDSecure(browser, Pay("11 / 29"));
            Assert.Contains("Payment approved", receipt);
            Assert.Contains("EGP 12.34", receipt);
            // The receipt masks the card number, keeping its first six and last four digits.
            Assert.Contains("512345XXXXXX0057", receipt);
            // 12.34 is stored as 1234, in hundredths.
            Assert.Equal(1234m, Convert.ToDecimal(Scalar("SELECT Amount FROM Transactions WHERE ResponseCode = 0 AND TerminalId = " + Mid)));

            // A different expiry for the same card is refused with response code 54.
            Assert.Contains("Payment refused: Response code 54 - Expired card", ThreeDSecure(browser, Pay("12 / 29")));
        }

        /// <summary>The card holder's 3-D Secure step that the payment answered: the pay page, the ACS (the holder's password),
        /// the pay page again, and back to the Portal's page of the outcome.</summary>
        private static string ThreeDSecure(HttpClient browser, string answer)
        {
            // The link is taken from the href of the element with id threeDs and HTML-decoded, so
            // encoded ampersands become real query separators.
            var page = browser.GetAsync(WebUtility.HtmlDecode(Regex.Match(answer, "id=\"threeDs\" href=\"([^\"]+)\"").Groups[1].Value)).Result;
            // Exactly four form posts are made; a flow with a different number of pages fails the
            // URL check below.
            for (int step = 0; step < 4; step++)
                page = SubmitForm(browser, page, "4321");
            Assert.Contains("/Vpos/Check3DSecure", page.RequestMessage.RequestUri.ToString());
            return page.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts the page's (first) form as the browser would: its inputs, with the password when asked for one.</summary>
        private static HttpResponseMessage SubmitForm(HttpClient browser, HttpResponseMessage page, string password)
        {
            // Inputs are gathered from the whole page, not only from the form, and the action of
            // the first form is used.
            string html = page.Content.ReadAsStringAsync().Result;
            var action = Regex.Match(html, "<form[^>]*action=\"([^\"]*)\"");
            var fields = Regex.Matches(html, "<input[^>]*>").Cast<Match>()
                .Select(i => new { Name = Regex.Match(i.Value, "name=\"([^\"]+)\"").Groups[1].Value, Value = Regex.Match(i.Value, "value=\"([^\"]*)\"").Groups[1].Value })
                .Where(f => f.Name != "").ToDictionary(f => f.Name, f => f.Name == "Password" ? password : WebUtility.HtmlDecode(f.Value));
            // The action is resolved against the current page's URL, so a relative action such as
            // /acs/verify is posted to the same host.
            return browser.PostAsync(new Uri(page.RequestMessage.RequestUri, WebUtility.HtmlDecode(action.Groups[1].Value)), new FormUrlEncodedContent(fields)).Result;
        }
    }
}
