/*
 * Seeds a bank and a merchant through the DB helpers and creates a merchant administrator and a
 * bank administrator with SurveyTests helpers. A direct UPDATE ties the first user to the
 * merchant. The test then drives the Portal forms in order: a request without a severity is
 * refused, and a request with a severity returns a reference number parsed from the reply. Two
 * answers are posted and their order in the thread is checked, and the closed ticket is then
 * searched for by its number.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>The started Portal's support tickets: a merchant's user opens one, the bank's user answers and closes it.</summary>
    public class SupportTicketTests
    {
        [Fact]
        public void A_ticket_is_opened_answered_with_two_messages_found_and_closed()
        {
            // The six-digit suffix marks every name and is added to 8200000000 to form the
            // merchant id.
            var suffix = SurveyTests.Random.Next(100000, 999999);
            var bankId = BankDBHelper.SaveBank(new Bank { Code = "ST" + suffix, Name = "Tickets " + suffix, IsActive = true });
            var merchant = new Merchant { MerchantId = 8200000000 + suffix, MerchantName = "Desk " + suffix, BankId = bankId, IsTerminalsActive = true, CreationDate = System.DateTime.Now };
            MerchantDBHelper.SaveMerchant(merchant);
            var merchantUser = SurveyTests.NewUser("MerchantAdministrator", bankId);
            // The Users page gives no merchant to a merchant administrator (the merchants' pages are another job's).
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString))
            using (var command = new SqlCommand("UPDATE UserProfile SET MerchantRefId = " + merchant.MerchantRefId + " WHERE UserName = '" + merchantUser + "'", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }

            var merchantBrowser = SurveyTests.SignIn(merchantUser, "Test#Pass1");
            // servirityId 0 leaves the severity unset, which the first post must answer with the
            // severity prompt.
            var form = new Dictionary<string, string> { ["selectedRequest"] = "1", ["servirityId"] = "0", ["terminalNodeId"] = "0", ["details"] = "No receipts " + suffix };
            Assert.Contains("Choose the severity", SurveyTests.Post(merchantBrowser, "/SupportTicketManagement/SupportTicket/SaveRequests", form, "/SupportTicketManagement/SupportTicket/Requests"));
            // The same dictionary is reused; Post overwrites its anti-forgery token before
            // sending.
            form["servirityId"] = "3";
            var sent = SurveyTests.Post(merchantBrowser, "/SupportTicketManagement/SupportTicket/SaveRequests", form, "/SupportTicketManagement/SupportTicket/Requests");
            // The ticket number is the digits after "reference No." in the reply; without a match
            // it is empty.
            var ticket = Regex.Match(sent, @"reference No\.(\d+)").Groups[1].Value;

            var bankBrowser = SurveyTests.SignIn(SurveyTests.NewUser("BankAdministrator", bankId), "Test#Pass1");
            var messages = "/SupportTicketManagement/SupportTicket/AllMessages?requestId=" + ticket;
            foreach (var reply in new[] { "First answer " + suffix, "Second answer " + suffix })
                SurveyTests.Post(bankBrowser, "/SupportTicketManagement/SupportTicket/SaveRequestMessage", new Dictionary<string, string> { ["requestId"] = ticket, ["messageDetails"] = reply }, messages);
            var thread = bankBrowser.GetStringAsync(PortalTests.Portal + messages).Result;
            // IndexOf positions must rise from the original request text to the first answer to
            // the second answer.
            Assert.True(thread.IndexOf("No receipts " + suffix) < thread.IndexOf("First answer " + suffix) && thread.IndexOf("First answer " + suffix) < thread.IndexOf("Second answer " + suffix));

            // The ticket number is sent as requestMessageId, together with a closing message.
            SurveyTests.Post(bankBrowser, "/SupportTicketManagement/SupportTicket/CloseMerchantRequest", new Dictionary<string, string> { ["requestMessageId"] = ticket, ["messageDetails"] = "Fixed" }, messages);
            var found = bankBrowser.GetStringAsync(PortalTests.Portal + "/SupportTicketManagement/SupportTicket/MerchantRequests?TicketNumber=" + ticket).Result;
            // The pattern expects the ticket's row to show "Terminal not working" for request type
            // 1, "High" for severity 3, and the status Closed.
            Assert.Matches(@"<td>" + ticket + @"</td>[\s\S]*<td>Terminal not working</td>\s*<td>High</td>\s*<td>Closed</td>", found);
        }
    }
}
