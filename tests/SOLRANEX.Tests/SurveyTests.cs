/*
 * Holds the Portal and Cube helpers shared by other tests, plus one survey test. SignIn posts the
 * login form from a client made by PortalTests.NewBrowser and returns that same client for later
 * requests. Post loads a page to scrape its anti-forgery token before sending the form, and Cube
 * posts JSON straight to CubeServer. NewUser combines these: the admin registers the user on the
 * Users page, then the Cube sets its password. The survey test creates three questions and a
 * survey, saves two question orders, and checks that the second order is the one kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// The started Portal's surveys (SurveyManagement/Survey and QuestionsForSurvey), and the sign-in, form and Cube
    /// helpers of the code tag, support ticket and Tahweel tests.
    /// </summary>
    public class SurveyTests
    {
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");
        /// <summary>
        /// One generator shared by the support ticket and survey tests to make name suffixes.
        /// </summary>
        internal static readonly Random Random = new Random();

        internal static HttpClient SignIn(string userName, string password)
        {
            var browser = PortalTests.NewBrowser();
            Post(browser, "/Account/Login", new Dictionary<string, string> { ["UserName"] = userName, ["Password"] = password });
            return browser;
        }

        /// <summary>Posts a form with the anti-forgery token of its page (by script when ajax); answers the page shown after.</summary>
        internal static string Post(HttpClient browser, string path, Dictionary<string, string> form, string pagePath = null, bool ajax = false)
        {
            // pagePath lets the token come from a page other than the post target, such as
            // Create?editID=-1 for Create; by default the target path itself is loaded.
            var page = browser.GetStringAsync(PortalTests.Portal + (pagePath ?? path)).Result;
            // Writes into the caller's dictionary, so a reused form gets a fresh token on every
            // call; if no token is found, an empty value is sent.
            form["__RequestVerificationToken"] = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var request = new HttpRequestMessage(HttpMethod.Post, PortalTests.Portal + path) { Content = new FormUrlEncodedContent(form) };
            // This header marks the post as a script request, matching the ajax replies the survey
            // test checks.
            if (ajax)
                request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            return browser.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        internal static JObject Cube(string path, object request)
        {
            // A new client is created per call and disposed afterwards, separate from any
            // signed-in browser.
            using (var client = new HttpClient())
            {
                var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
                return JObject.Parse(client.PostAsync(CubeServer + path, body).Result.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>A user of the bank registered by the administrator on the Users page, with a known password.</summary>
        internal static string NewUser(string role, long bankId)
        {
            // Needs a role of at least four characters; MerchantAdministrator, for example, gives
            // "merc" plus six digits, e.g. merc123456.
            var userName = role.Substring(0, 4).ToLowerInvariant() + Random.Next(100000, 999999);
            Post(SignIn("admin", "Solranex#Admin2024"), "/UserManagement/User/Register", new Dictionary<string, string>
            {
                ["UserRole"] = role, ["UserName"] = userName, ["FullName"] = role + " user", ["BankId"] = bankId.ToString(), ["NotificationId"] = "0"
            });
            // The new user's id is read from the database by user name, and the Cube password
            // reset then runs as user 1.
            var userId = SOLRANEX.DBHelper.UserProfileDBHelper.GetUserProfileByUserName(userName).UserId;
            Cube("/User/ResetPassword", new { CurrentUserId = 1, UserId = userId, NewPassword = "Test#Pass1", ConfirmPassword = "Test#Pass1" });
            return userName;
        }

        [Fact]
        public void A_survey_with_three_questions_is_made_its_questions_reordered_and_found()
        {
            var suffix = Random.Next(100000, 999999).ToString();
            var admin = SignIn("admin", "Solranex#Admin2024");
            var questions = new List<string>();
            foreach (var title in new[] { "Speed ", "Ease ", "Support " })
            {
                var saved = Post(admin, "/SurveyManagement/QuestionsForSurvey/Create", new Dictionary<string, string>
                {
                    ["QuestionForSurvey.Id"] = "-1", ["QuestionForSurvey.QuestionTitle"] = title + suffix, ["QuestionForSurvey.QuestionType"] = "1",
                    ["AnswersListData"] = "[{\"Id\":0,\"QuestionAnswer\":\"Good\"},{\"Id\":0,\"QuestionAnswer\":\"Bad\"}]"
                }, "/SurveyManagement/QuestionsForSurvey/Create?editID=-1", true);
                // A successful ajax save replies with script that reloads the page.
                Assert.Contains("window.location.reload", saved);
                var list = admin.GetStringAsync(PortalTests.Portal + "/SurveyManagement/QuestionsForSurvey").Result;
                // The question's id is read from the list row whose next cell is its title, e.g.
                // "Speed 123456".
                questions.Add(Regex.Match(list, @"<td>(\d+)</td>\s*<td>" + title + suffix + "</td>").Groups[1].Value);
            }

            // A whitespace-only title must be refused; the apostrophe in the message appears
            // HTML-encoded in the reply.
            Assert.Contains("The survey&#39;s title is required", Post(admin, "/SurveyManagement/Survey/Create",
                new Dictionary<string, string> { ["Survey.Id"] = "0", ["Survey.Title"] = " " }, "/SurveyManagement/Survey/Create?editID=-1", true));
            Post(admin, "/SurveyManagement/Survey/Create", new Dictionary<string, string> { ["Survey.Id"] = "0", ["Survey.Title"] = "Survey " + suffix },
                "/SurveyManagement/Survey/Create?editID=-1", true);
            var surveys = admin.GetStringAsync(PortalTests.Portal + "/SurveyManagement/Survey").Result;
            var surveyId = Regex.Match(surveys, @"<td>(\d+)</td>\s*<td>Survey " + suffix + "</td>").Groups[1].Value;

            var orderPage = "/SurveyManagement/Survey/QuestionsOrder?editID=" + surveyId;
            // Saves the original order first and then the third, first and second questions, so
            // the check below shows that the later save replaced the earlier one.
            foreach (var order in new[] { questions, new List<string> { questions[2], questions[0], questions[1] } })
            {
                Post(admin, "/SurveyManagement/Survey/SaveQuestionOrder", new Dictionary<string, string>
                {
                    ["Id"] = surveyId, ["OrderQuestions"] = string.Join(",", order), ["searchValues"] = "{}"
                }, orderPage);
            }
            // The order page's field value must list the ids in the last saved order, separated by
            // commas.
            Assert.Contains("value=\"" + string.Join(",", questions[2], questions[0], questions[1]) + "\"", admin.GetStringAsync(PortalTests.Portal + orderPage).Result);
            Assert.Contains("Survey " + suffix, admin.GetStringAsync(PortalTests.Portal + "/SurveyManagement/Survey?TicketNo=" + surveyId).Result);
        }
    }
}
