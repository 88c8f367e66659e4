/*
 * Runs the Bank management operation classes in process rather than over HTTP, each with the admin
 * profile and its request message. The constructor inserts a bank with a random code. Dispose
 * removes that bank's routes, then its installment BINs, then the bank itself, so the rows are
 * cleared even when an assertion fails; xUnit disposes a test class instance after its test. The
 * test walks routes through save, partial-BIN search, edit, fetch and delete, then checks that a
 * duplicate installment BIN is refused.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using Common.DbPropertyLayer;
using Common.Message.InstallmentBinMessages;
using Common.Message.TransactionRouteMessages;
using Framework.Definitions;
using SOLRANEX.BankManagement;
using SearchTransactionRoute = SOLRANEX.BankManagement.SearchTransactionRoute;
using SearchInstallmentBin = SOLRANEX.BankManagement.SearchInstallmentBin;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// A bank's BIN routes and installment BINs through the Cube's Bank operations (the Routes and InstallmentBin pages),
    /// for a bank of the test's own.
    /// </summary>
    public class RoutesTests : IDisposable
    {
        /// <summary>
        /// Passed as the current user to every operation call in the test.
        /// </summary>
        private static readonly UserProfile Admin = new UserProfile { UserId = 1, UserName = "admin" };
        private readonly long bankId;

        public RoutesTests()
        {
            // "RT" plus eight hex characters of a new GUID keeps bank codes apart between runs.
            var code = "RT" + Guid.NewGuid().ToString("N").Substring(0, 8);
            bankId = Convert.ToInt64(Scalar($"INSERT INTO Bank (Code, Name) VALUES ('{code}', 'Routes bank {code}') RETURNING Id"));
        }

        public void Dispose()
        {
            // Rows that point to the bank are removed before the bank row itself.
            Scalar($"DELETE FROM TransactionRoute WHERE BankId = {bankId} RETURNING Id");
            Scalar($"DELETE FROM InstallmentBin WHERE BankId = {bankId} RETURNING Id");
            Scalar($"DELETE FROM Bank WHERE Id = {bankId} RETURNING Id");
        }

        /// <summary>
        /// Internal so that other test classes can share it; each call opens and closes its own
        /// connection.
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

        [Fact]
        public void Routes_are_saved_found_by_bank_and_BIN_edited_and_deleted_and_an_installment_BIN_is_kept_once_a_bank()
        {
            Assert.Equal(SuccessEnum.Success, new SaveTransactionRoute { CurrentUserProfile = Admin }.ExecuteOperation(
                new SaveTransactionRouteReq { Route = new TransactionRoute { BankId = bankId, HostRefId = 7001, Bin = "412345" } }).Success);
            new SaveTransactionRoute { CurrentUserProfile = Admin }.ExecuteOperation(
                new SaveTransactionRouteReq { Route = new TransactionRoute { BankId = bankId, HostRefId = 7002, Bin = "520000" } });

            // Of the two BINs saved, only 412345 starts with "4123", so exactly one route must
            // come back.
            var found = new SearchTransactionRoute { CurrentUserProfile = Admin }.ExecuteOperation(
                new SearchTransactionRouteReq { BankId = bankId, Bin = "4123", DisplayLength = 10 });
            var route = Assert.Single(found.Routes);
            // Host, BIN and total count are compared together in one assertion.
            Assert.Equal(new object[] { 7001, "412345", 1 }, new object[] { route.HostRefId, route.Bin, found.TotalCount });
            Assert.StartsWith("Routes bank", route.BankName);

            // The found route keeps its Id, so saving it back is expected to update that row
            // rather than add one.
            route.Bin = "412346";
            new SaveTransactionRoute { CurrentUserProfile = Admin }.ExecuteOperation(new SaveTransactionRouteReq { Route = route });
            Assert.Equal("412346", new FetchTransactionRoute { CurrentUserProfile = Admin }.ExecuteOperation(
                new FetchTransactionRouteReq { Id = (int)route.Id }).Route.Bin);

            new DeleteTransactionRoute { CurrentUserProfile = Admin }.ExecuteOperation(new DeleteTransactionRouteReq { Id = route.Id });
            // After the delete, only the 520000 route is expected to remain for the bank.
            var left = new SearchTransactionRoute { CurrentUserProfile = Admin }.ExecuteOperation(new SearchTransactionRouteReq { BankId = bankId, DisplayLength = 10 });
            Assert.Equal(new[] { "520000" }, left.Routes.Select(r => r.Bin));

            var saved = new SaveInstallmentBin { CurrentUserProfile = Admin }.ExecuteOperation(
                new SaveInstallmentBinReq { InstallmentBin = new InstallmentBin { BankId = bankId, Bin = "455555" } });
            // A second save of the same bank and BIN must fail with the duplicate message.
            var again = new SaveInstallmentBin { CurrentUserProfile = Admin }.ExecuteOperation(
                new SaveInstallmentBinReq { InstallmentBin = new InstallmentBin { BankId = bankId, Bin = "455555" } });
            Assert.Equal(SuccessEnum.Failure, again.Success);
            Assert.Equal(new[] { "This BIN already used before with this bank!" }, again.Errors);
            var bins = new SearchInstallmentBin { CurrentUserProfile = Admin }.ExecuteOperation(new SearchInstallmentBinReq { BankId = bankId, DisplayLength = 10 });
            // Only the first save's id is listed, so the refused save added no row.
            Assert.Equal(new[] { saved.Id }, bins.InstallmentBin.Select(b => b.Id));

            new DeleteInstallmentBin { CurrentUserProfile = Admin }.ExecuteOperation(new DeleteInstallmentBinReq { Id = saved.Id });
            // Fetching the deleted id answers with a null InstallmentBin.
            Assert.Null(new FetchInstallmentBin { CurrentUserProfile = Admin }.ExecuteOperation(new FetchInstallmentBinReq { Id = saved.Id }).InstallmentBin);
        }
    }
}
