/*
 * Two xunit tests cover the maker-checker pipeline, once through the Cube's endpoints and once
 * through the portal's pages. The internal helpers Scalar, NewBank and NewMerchant are shared with
 * other test classes. Credit files a maker's request as operation type 6, and checkers are
 * registered with access to module 6, so only they may decide on these requests. Each test checks
 * the result through AMSTransactions counts read by SQL. The first test polls the bulk worker's
 * master record until it reaches status 5 before reading details.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Framework.Definitions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Maker-checker through the started CubeServer (ApprovalPipeline/Save, SaveBulkApprovalMasterDetails and the bulk
    /// worker): a maker's debit/credit requests for two merchants wait for a checker; the maker can't approve them, a
    /// checker with the module's access approves them in bulk and the merchants are credited; another is rejected. On the
    /// Portal's pipeline page a maker's request waits for the checker, who approves it; the maker's own approval is refused.
    /// </summary>
    public class ApprovalPipelineTests
    {
        /// <summary>
        /// Opens a new connection per call on the "Cube2" connection string and returns the first
        /// column of the first row; other test classes use it for inserts and updates too.
        /// </summary>
        internal static object Scalar(string sql)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        internal static long NewBank(int adminId, string code)
        {
            // Every test bank is created with POS enabled; the returned BankId is read as a long.
            return (long)CubeServerTests.Post("/Bank/Save", new { CurrentUserId = adminId, Bank = new { Code = code, Name = "Bank " + code, IsActive = true }, BankConfiguration = new { IsPos = true } })["BankId"];
        }

        /// <summary>
        /// The merchant id is first requested from the Cube for the bank and then saved with
        /// category 5411; returns the new MerchantRefId.
        /// </summary>
        internal static int NewMerchant(int adminId, long bankId, string name, bool isAggregator = false, int? aggregatorId = null)
        {
            var merchantId = (decimal)CubeServerTests.Post("/Merchant/GetNewMerchantId", new { CurrentUserId = adminId, BankId = bankId })["MerchantId"];
            return (int)CubeServerTests.Post("/Merchant/Save", new { CurrentUserId = adminId, Merchant = new { BankId = bankId, MerchantId = merchantId, MerchantName = name, CategoryCodeId = 5411, IsAggregator = isAggregator, AggregatorId = aggregatorId } })["MerchantRefId"];
        }

        private static int NewUser(int adminId, long bankId, string userName, string role, params int[] approvalModules)
        {
            // Every user gets the password "Pipe#Pass1" so the portal test can sign them in;
            // approvalModules becomes the user's approval module access, which is empty for
            // makers.
            var user = CubeServerTests.Post("/User/Register", new { CurrentUserId = adminId, UserName = userName, FullName = userName, Password = "Pipe#Pass1", UserRole = role, BankId = bankId, ApprovalModuleAccessList = approvalModules });
            Assert.Equal((int)SuccessEnum.Success, (int)user["Success"]);
            return (int)user["UserId"];
        }

        private static long Credit(int makerId, long bankId, int merchantRefId, decimal amount)
        {
            // The credit request is serialized to a string and carried inside the pipeline; it is
            // applied only once a checker approves it.
            var request = new JObject { ["BankId"] = bankId, ["MerchantRefId"] = merchantRefId, ["AmountTxn"] = amount, ["TransactionAction"] = 1, ["Reason"] = "Pipeline test" };
            // OperationType 6 matches the approval module given to checkers.
            var saved = CubeServerTests.Post("/ApprovalPipeline/Save", new { CurrentUserId = makerId, Pipeline = new { MakerId = makerId, BankId = bankId, OperationType = 6, ActionType = 1, SerializedRequest = request.ToString() } });
            return (long)saved["PipelineId"];
        }

        [Fact]
        public void A_makers_requests_are_approved_in_bulk_by_a_checker_only_and_another_is_rejected()
        {
            var admin = CubeServerTests.AdminUserId();
            var code = "P" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
            var bankId = NewBank(admin, code);
            int first = NewMerchant(admin, bankId, "First " + code), second = NewMerchant(admin, bankId, "Second " + code);
            var maker = NewUser(admin, bankId, "mk" + code, "BankMerchantsAdministrator");
            var checker = NewUser(admin, bankId, "ck" + code, "Approver", 6);
            // Three requests: 2500 for first, 1500 for second, and 99 for first, which is later
            // rejected.
            long firstPipeline = Credit(maker, bankId, first, 2500), secondPipeline = Credit(maker, bankId, second, 1500), rejected = Credit(maker, bankId, first, 99);

            var byMaker = CubeServerTests.Post("/ApprovalPipeline/Save", new { CurrentUserId = maker, Pipeline = new { Id = firstPipeline, BankId = bankId, Status = 1 } });
            // The maker registered with no module access, so the approval is refused with this
            // message.
            Assert.Equal("Not Authorized Approval Module Access", (string)byMaker["Errors"][0]);

            // The ids are sent as strings, with ApprovalCount matching their number; status 1
            // approves them all.
            var bulk = CubeServerTests.Post("/ApprovalPipeline/SaveBulkApprovalMasterDetails", new { CurrentUserId = checker, ApprovalIds = new[] { firstPipeline.ToString(), secondPipeline.ToString() }, ApprovalCount = 2, BulkApprovalStatus = 1 });
            Assert.Equal((int)SuccessEnum.Success, (int)bulk["Success"]);
            var reject = CubeServerTests.Post("/ApprovalPipeline/Save", new { CurrentUserId = checker, Pipeline = new { Id = rejected, BankId = bankId, Status = 2, RejectReason = "Not agreed" } });
            Assert.Equal((int)SuccessEnum.Success, (int)reject["Success"]);

            JObject master = null;
            // Polls every 5 seconds for up to 150 seconds (30 reads) until the bulk master reaches
            // status 5; the loop always runs at least once because master starts null.
            for (var wait = 0; wait < 150 && (master == null || (int)master["Status"] != 5); wait += 5)
            {
                Thread.Sleep(TimeSpan.FromSeconds(5));
                master = (JObject)CubeServerTests.Post("/ApprovalPipeline/SearchBulkApprovalMaster", new { CurrentUserId = checker, Id = (long)bulk["BulkApprovalMasterId"], DisplayLength = 10 })["BulkApprovalMasters"][0];
            }
            Assert.Equal(5, (int)master["Status"]);
            var details = CubeServerTests.Post("/ApprovalPipeline/SearchBulkApprovalDetails", new { CurrentUserId = checker, BulkApprovalMasterId = (long)bulk["BulkApprovalMasterId"], DisplayLength = 10 })["BulkApprovalDetails"];
            // Every detail row of the bulk must report a successful save.
            Assert.All(details, d => Assert.Equal("Saved Successfully.", (string)d["InsertionMessage"]));

            var pipelines = CubeServerTests.Post("/ApprovalPipeline/Search", new { CurrentUserId = checker, BankId = bankId, DisplayLength = 10 })["ApprovalPipelines"];
            // In the search's order the rejected request (status 2) comes first, then the two
            // approved ones (status 1).
            Assert.Equal(new[] { 2, 1, 1 }, pipelines.Select(p => (int)p["Status"]).ToArray());
            Assert.All(pipelines, p => Assert.Equal(checker, (int)p["CheckerId"]));
            // The first merchant has one transaction although it had two requests, because the 99
            // request was rejected.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT count(*) FROM AMSTransactions WHERE MerchantRefID = " + first)));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT count(*) FROM AMSTransactions WHERE MerchantRefID = " + second)));
        }

        [Fact]
        public void A_makers_request_shows_on_the_checkers_pipeline_page_where_only_the_checker_approves_it()
        {
            var admin = CubeServerTests.AdminUserId();
            var code = "Q" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
            var bankId = NewBank(admin, code);
            var merchant = NewMerchant(admin, bankId, "Shop " + code);
            // The maker's role has no approval module access.
            var pipeline = Credit(NewUser(admin, bankId, "mk" + code, "RALTERIXMaker"), bankId, merchant, 2500);
            var checkerId = NewUser(admin, bankId, "ck" + code, "Approver", 6);
            HttpClient maker = PortalTests.NewBrowser(), checker = PortalTests.NewBrowser();
            // The pipeline id appears as a table cell.
            Assert.Contains($"<td>{pipeline}</td>", PortalTests.SignIn(maker, "Pipe#Pass1", "mk" + code)); // his landing page
            PortalTests.SignIn(checker, "Pipe#Pass1", "ck" + code);
            // StatusId=0 lists the requests still waiting.
            Assert.Contains($"<td>{pipeline}</td>", checker.GetStringAsync(PortalTests.Portal + "/ApprovalPipelineManagement/ApprovalPipeline?StatusId=0").Result);

            // Opens the request's details page for its antiforgery token, then posts status 1 to
            // the same URL and returns the response body.
            Func<HttpClient, string> approve = browser =>
            {
                var url = PortalTests.Portal + "/ApprovalPipelineManagement/ApprovalPipeline/Details/" + pipeline;
                var token = Regex.Match(browser.GetStringAsync(url).Result, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
                return browser.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { ["__RequestVerificationToken"] = token, ["status"] = "1" })).Result.Content.ReadAsStringAsync().Result;
            };
            Assert.Contains("Not Authorized Approval Module Access", approve(maker));
            // The maker's refused approval must credit nothing.
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT count(*) FROM AMSTransactions WHERE MerchantRefID = " + merchant)));
            Assert.Contains($"Request {pipeline} approved.", approve(checker));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT count(*) FROM AMSTransactions WHERE MerchantRefID = " + merchant)));

            // approving it again is refused each time and credits nothing more
            for (var again = 0; again < 2; again++)
                Assert.Equal("This pipeline is already Approved", (string)CubeServerTests.Post("/ApprovalPipeline/Save",
                    new { CurrentUserId = checkerId, Pipeline = new { Id = pipeline, BankId = bankId, Status = 1 } })["Errors"][0]);
            // Still one transaction after both repeated approvals.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT count(*) FROM AMSTransactions WHERE MerchantRefID = " + merchant)));
        }
    }
}
