/*
 * Checks that writes from separate exchange-rate operations inside one TransactionScope commit or
 * roll back as a unit. Each case saves two rates under fresh codes and completes the scope only
 * when asked. After disposal it fetches both rates, expects them present only if the scope was
 * completed, and deletes any that remain.
 */
using System;
using System.Transactions;
using Common.DbPropertyLayer;
using Common.Message.ExchangeRatesMessages;
using Framework.Definitions;
using SOLRANEX.Data;
using SOLRANEX.ExchangeRateManagement;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// What SaveBank, SharedBetweenWorkers, CubeRefundTransaction and CheckRefundCustomerByTransferService rest on: the
    /// writes of several operations inside one TransactionScope, each on its own SqlConnection, are kept together when
    /// the scope completes and undone together when it does not (through the stand-in to PostgreSQL).
    /// </summary>
    public class TransactionScopeTests
    {
        private static readonly UserProfile Admin = new UserProfile { UserId = 1, UserName = "admin" };

        public TransactionScopeTests()
        {
            // xUnit creates a new instance for each test case, so Enable runs before both the
            // completed case and the abandoned case.
            MonoTransactionScope.Enable();
        }

        private static long Save(string code) =>
            new SaveExchangeRate { CurrentUserProfile = Admin }.ExecuteOperation(new SaveExchangeRateReq
            {
                ExRate = new ExchangeRate { CurrencyName = "Scope", CurrencyCode = code, Buy = 1, Sell = 1 }
            }).ExRateId;

        private static ExchangeRate Fetch(string code) =>
            new FetchExchangeRate { CurrentUserProfile = Admin }.ExecuteOperation(new FetchExchangeRateReq { CurrencyCode = code }).ExRate;

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Writes_inside_a_TransactionScope_are_kept_or_undone_together(bool complete)
        {
            // A seven-character code that is new for each run, extended with 1 and 2, keeps rates
            // from other runs out of the fetches.
            var code = "S" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                Assert.True(Save(code + "1") > 0);
                Assert.True(Save(code + "2") > 0);
                if (complete)
                {
                    // Without Complete, disposing the scope at the end of the using block rolls
                    // back both saves.
                    scope.Complete();
                }
            }

            Assert.Equal(complete, Fetch(code + "1") != null);
            Assert.Equal(complete, Fetch(code + "2") != null);
            // Cleanup finds rows only in the completed case; after a rollback both fetches return
            // null and nothing is deleted.
            foreach (var n in new[] { "1", "2" })
            {
                var rate = Fetch(code + n);
                if (rate != null)
                {
                    new DeleteExchangeRate { CurrentUserProfile = Admin }.ExecuteOperation(new DeleteExchangeRateReq { ExRate = rate });
                }
            }
        }
    }
}
