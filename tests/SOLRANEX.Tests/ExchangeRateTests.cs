/*
 * Runs the exchange-rate operations in process against the configured database. Save, Fetch and
 * Delete wrap the operations with the shared admin profile, and Save asserts success and returns
 * the new or updated id. Each test makes fresh currency codes with NewCode. Tests that leave rates
 * behind delete them in a finally block, so a failed assertion still cleans up. The tests cover
 * adding and updating, paging a filtered search, deleting twice, a request with no id and a
 * duplicate currency code.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.ExchangeRatesMessages;
using Framework.Definitions;
using SOLRANEX.ExchangeRateManagement;
using Xunit;
using SearchExchangeRateOperation = SOLRANEX.ExchangeRateManagement.SearchExchangeRate;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The exchange-rate operations as the Cube runs them, through the SQL Server stand-in to PostgreSQL
    /// (start both with start.sh). Each test uses currency codes of its own.
    /// </summary>
    public class ExchangeRateTests
    {
        private static readonly UserProfile Admin = new UserProfile { UserId = 1, UserName = "admin" };

        /// <summary>
        /// The code is "T" plus six upper-case hex digits, seven characters in all.
        /// </summary>
        private static string NewCode() => "T" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();

        private static long Save(ExchangeRate rate)
        {
            var response = new SaveExchangeRate { CurrentUserProfile = Admin }.ExecuteOperation(new SaveExchangeRateReq { ExRate = rate });
            // The error list is joined into the failure message, and ?? covers a null list.
            Assert.True(response.Success == SuccessEnum.Success, string.Join("; ", response.Errors ?? new System.Collections.Generic.List<string>()));
            return response.ExRateId;
        }

        private static FetchExchangeRateRes Fetch(FetchExchangeRateReq request) =>
            new FetchExchangeRate { CurrentUserProfile = Admin }.ExecuteOperation(request);

        private static DeleteExchangeRateRes Delete(long id) =>
            new DeleteExchangeRate { CurrentUserProfile = Admin }.ExecuteOperation(new DeleteExchangeRateReq { ExRate = new ExchangeRate { Id = id } });

        [Fact]
        public void SaveExchangeRate_adds_then_updates_a_rate_that_FetchExchangeRate_reads_by_id_and_by_code()
        {
            var code = NewCode();
            var id = Save(new ExchangeRate { CurrencyName = "Test dollar", CurrencyCode = code, Buy = 3.75m, Sell = 3.8125m });
            // The finally block deletes the rate even when an assertion fails.
            try
            {
                Assert.True(id > 0);
                var byCode = Fetch(new FetchExchangeRateReq { CurrencyCode = code });
                Assert.Equal(SuccessEnum.Success, byCode.Success);
                Assert.Equal(id, byCode.ExRate.Id);
                Assert.Equal(3.8125m, byCode.ExRate.Sell);

                // Saving with an existing Id updates that row and returns the same id rather than
                // adding a new one.
                Assert.Equal(id, Save(new ExchangeRate { Id = id, CurrencyName = "Test dollar", CurrencyCode = code, Buy = 3.5m, Sell = 3.9m }));

                var byId = Fetch(new FetchExchangeRateReq { Id = id }).ExRate;
                // The four fields are compared as one array, so a failure shows all of them
                // together.
                Assert.Equal(new object[] { "Test dollar", code, 3.5m, 3.9m }, new object[] { byId.CurrencyName, byId.CurrencyCode, byId.Buy, byId.Sell });
            }
            finally
            {
                Delete(id);
            }
        }

        [Fact]
        public void SearchExchangeRate_pages_the_filtered_rates_and_gives_their_total()
        {
            var prefix = NewCode();
            // This makes codes prefix+"1", prefix+"2" and prefix+"3". Searching by the prefix is
            // expected to match all three, so the search matches on part of the code.
            var ids = new[] { "1", "2", "3" }.Select(n => Save(new ExchangeRate { CurrencyName = "Paging " + n, CurrencyCode = prefix + n, Buy = 1, Sell = 2 })).ToList();
            try
            {
                // Sorting by code in descending order with a page size of 2 gives 3 and 2 on the
                // first page; DisplayStart 2 then gives the remaining 1.
                var request = new SearchExchangeRateReq { CurrencyCode = prefix, DisplayStart = 0, DisplayLength = 2, SortCol = "CurrencyCode", SortDir = "desc" };
                var first = new SearchExchangeRateOperation { CurrentUserProfile = Admin }.ExecuteOperation(request);
                // The same request object is reused with only the start changed.
                request.DisplayStart = 2;
                var second = new SearchExchangeRateOperation { CurrentUserProfile = Admin }.ExecuteOperation(request);

                Assert.Equal(SuccessEnum.Success, first.Success);
                Assert.Equal(new[] { prefix + "3", prefix + "2" }, first.ExchangeRates.Select(r => r.CurrencyCode));
                Assert.Equal(new[] { prefix + "1" }, second.ExchangeRates.Select(r => r.CurrencyCode));
                // TotalCount is the number of all filtered rows, 3 on both pages, not the size of
                // the page.
                Assert.Equal(3, first.TotalCount);
                Assert.Equal(3, second.TotalCount);
            }
            finally
            {
                ids.ForEach(id => Delete(id));
            }
        }

        [Fact]
        public void DeleteExchangeRate_removes_the_rate_and_answers_an_error_for_a_rate_that_is_not_there()
        {
            var id = Save(new ExchangeRate { CurrencyName = "Test dinar", CurrencyCode = NewCode(), Buy = 1, Sell = 1 });

            var deleted = Delete(id);
            Assert.True(deleted.Success == SuccessEnum.Success, string.Join("; ", deleted.Errors ?? new System.Collections.Generic.List<string>()));
            // After the delete, a fetch by id finds no rate and answers a null ExRate.
            Assert.Null(Fetch(new FetchExchangeRateReq { Id = id }).ExRate);

            // Deleting the same id a second time fails with DeleteObjectError.
            var again = Delete(id);
            Assert.Equal(SuccessEnum.Failure, again.Success);
            Assert.Equal(new[] { BusinessExceptionConstants.DeleteObjectError }, again.Errors);
        }

        [Fact]
        public void DeleteExchangeRate_refuses_a_request_without_the_rate_id()
        {
            // Id is left at its default, which the operation treats as missing.
            var response = new DeleteExchangeRate { CurrentUserProfile = Admin }.ExecuteOperation(new DeleteExchangeRateReq { ExRate = new ExchangeRate() });

            Assert.Equal(SuccessEnum.Failure, response.Success);
            Assert.Equal(new[] { BusinessExceptionConstants.InvalidRequest }, response.Errors);
        }

        [Fact]
        public void SaveExchangeRate_answers_an_error_for_a_second_rate_of_the_same_currency_and_keeps_the_first()
        {
            var code = NewCode();
            var id = Save(new ExchangeRate { CurrencyName = "First", CurrencyCode = code, Buy = 1, Sell = 1 });
            try
            {
                var duplicate = new SaveExchangeRate { CurrentUserProfile = Admin }.ExecuteOperation(new SaveExchangeRateReq
                {
                    ExRate = new ExchangeRate { CurrencyName = "Second", CurrencyCode = code, Buy = 2, Sell = 2 }
                });

                Assert.Equal(SuccessEnum.Failure, duplicate.Success);
                // A second rate with the same currency code gets the generic UnexpectedError, and
                // the next assertion shows that the first rate is unchanged.
                Assert.Equal(new[] { BusinessExceptionConstants.UnexpectedError }, duplicate.Errors);
                Assert.Equal("First", Fetch(new FetchExchangeRateReq { CurrencyCode = code }).ExRate.CurrencyName);
            }
            finally
            {
                Delete(id);
            }
        }
    }
}
