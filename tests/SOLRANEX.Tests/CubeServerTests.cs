/*
 * Sends JSON over HTTP to a running CubeServer and checks its answers. Post serialises any object
 * with JObject.FromObject, posts it to the server address plus the path, blocks on the response
 * and parses the body. AdminUserId logs in first and returns the user id that later calls send as
 * CurrentUserId. One test saves, searches for and deletes an exchange rate; the other checks the
 * error for an empty Fetch and for an unknown action.
 */
using System;
using System.Net.Http;
using System.Text;
using Framework.Definitions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The started CubeServer (start.sh: fastcgi-mono-server4 behind nginx, port CUBE_PORT of settings.env) answering the
    /// portal's requests from the database through its POST /{Service}/{Action} dispatcher.
    /// </summary>
    public class CubeServerTests
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// The port comes from CUBE_PORT, with 8081 used when the variable is unset.
        /// </summary>
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");

        internal static JObject Post(string path, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            // .Result blocks until the answer arrives. The HTTP status is not checked, so a body
            // that is not JSON fails at the parse.
            var response = Client.PostAsync(CubeServer + path, body).Result;
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        internal static int AdminUserId()
        {
            // Logs in through the server itself, so the test exercises the same login path as the
            // portal.
            var login = Post("/User/UserLogin", new { UserName = "admin", Password = "Solranex#Admin2024" });
            Assert.Equal((int)SuccessEnum.Success, (int)login["Success"]);
            // The login is asserted as successful before UserId is read.
            return (int)login["UserId"];
        }

        [Fact]
        public void ExchangeRate_saved_through_the_CubeServer_is_found_by_its_search()
        {
            var userId = AdminUserId();
            // The code is "C" plus five upper-case hex digits, six characters in all, and differs
            // on each run.
            var code = "C" + Guid.NewGuid().ToString("N").Substring(0, 5).ToUpperInvariant();

            var saved = Post("/ExchangeRate/Save", new { CurrentUserId = userId, ExRate = new { CurrencyName = "Cube " + code, CurrencyCode = code, Buy = 2.5m, Sell = 2.75m } });
            Assert.Equal((int)SuccessEnum.Success, (int)saved["Success"]);

            var found = Post("/ExchangeRate/Search", new { CurrentUserId = userId, CurrencyCode = code, DisplayLength = 10 });
            // The search filters on the unique code, so exactly one match is expected.
            Assert.Equal(1, (int)found["TotalCount"]);
            Assert.Equal(2.75m, (decimal)found["ExchangeRates"][0]["Sell"]);
            Assert.Equal((long)saved["ExRateId"], (long)found["ExchangeRates"][0]["Id"]);

            // Removes the rate again; the result of the delete is not checked.
            Post("/ExchangeRate/Delete", new { CurrentUserId = userId, ExRate = new { Id = (long)saved["ExRateId"] } });
        }

        [Fact]
        public void ConfParamater_Fetch_with_neither_id_nor_key_answers_its_error_and_an_unknown_action_is_named()
        {
            var fetched = Post("/ConfParamater/Fetch", new { CurrentUserId = AdminUserId() });
            Assert.NotEqual((int)SuccessEnum.Success, (int)fetched["Success"]);
            Assert.Equal("Invalid Request", (string)fetched["Errors"][0]);

            // The request has an empty body, and the error is expected to name the service and
            // action path that was asked for.
            var unknown = Post("/ConfParamater/Rename", new { });
            Assert.Contains("ConfParamater/Rename", (string)unknown["Errors"][0]);
        }
    }
}
