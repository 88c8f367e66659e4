// The Cube's Survey operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Survey service (POST {CubeServerUrl}/Survey/{Action}).</summary>
    public partial class SurveyManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Single shared instance, created at type initialisation; the static readonly field keeps
        /// it from being replaced.
        /// </summary>
        private static readonly SurveyManagementHelper instance = new SurveyManagementHelper();

        public static SurveyManagementHelper Instance => instance;

        /// <summary>
        /// Three question reads differ only in action and message types:
        /// FetchAllQuestionsForSurvey, FetchAllSurveyQuestions and FetchQuestionsForSurvey each
        /// pass their own action constant, so names that look alike still route differently.
        /// </summary>
        public Common.Message.SurveyMessages.FetchAllQuestionsForSurveyRes FetchAllQuestionsForSurvey(Common.Message.SurveyMessages.FetchAllQuestionsForSurveyReq request)
        {
            return Post<Common.Message.SurveyMessages.FetchAllQuestionsForSurveyRes>(Services.Survey, SurveyActions.FetchAllQuestionsForSurvey, request);
        }

        /// <summary>
        /// The word order is swapped against FetchAllQuestionsForSurvey, and so are the action
        /// constant and the message types; the two methods are not aliases.
        /// </summary>
        public Common.Message.SurveyMessages.FetchAllSurveyQuestionsRes FetchAllSurveyQuestions(Common.Message.SurveyMessages.FetchAllSurveyQuestionsReq request)
        {
            return Post<Common.Message.SurveyMessages.FetchAllSurveyQuestionsRes>(Services.Survey, SurveyActions.FetchAllSurveyQuestions, request);
        }

        public Common.Message.SurveyMessages.FetchQuestionsForSurveyRes FetchQuestionsForSurvey(Common.Message.SurveyMessages.FetchQuestionsForSurveyReq request)
        {
            return Post<Common.Message.SurveyMessages.FetchQuestionsForSurveyRes>(Services.Survey, SurveyActions.FetchQuestionsForSurvey, request);
        }

        /// <summary>
        /// Reads one survey under the generic Fetch action; SaveSurvey and SearchSurvey use Save
        /// and Search in the same way.
        /// </summary>
        public Common.Message.SurveyMessages.FetchSurveyRes FetchSurvey(Common.Message.SurveyMessages.FetchSurveyReq request)
        {
            return Post<Common.Message.SurveyMessages.FetchSurveyRes>(Services.Survey, SurveyActions.Fetch, request);
        }

        /// <summary>
        /// SaveQuestionsForSurvey and SaveSurveyQuestions are distinct methods, each posting its
        /// own action with its own message types.
        /// </summary>
        public Common.Message.SurveyMessages.SaveQuestionsForSurveyRes SaveQuestionsForSurvey(Common.Message.SurveyMessages.SaveQuestionsForSurveyReq request)
        {
            return Post<Common.Message.SurveyMessages.SaveQuestionsForSurveyRes>(Services.Survey, SurveyActions.SaveQuestionsForSurvey, request);
        }

        /// <summary>
        /// Saves the survey itself; the question saves are the separate SaveQuestionsForSurvey and
        /// SaveSurveyQuestions posts, which this call does not make.
        /// </summary>
        public Common.Message.SurveyMessages.SaveSurveyRes SaveSurvey(Common.Message.SurveyMessages.SaveSurveyReq request)
        {
            return Post<Common.Message.SurveyMessages.SaveSurveyRes>(Services.Survey, SurveyActions.Save, request);
        }

        public Common.Message.SurveyMessages.SaveSurveyQuestionsRes SaveSurveyQuestions(Common.Message.SurveyMessages.SaveSurveyQuestionsReq request)
        {
            return Post<Common.Message.SurveyMessages.SaveSurveyQuestionsRes>(Services.Survey, SurveyActions.SaveSurveyQuestions, request);
        }

        /// <summary>
        /// Question search for a survey, separate from SearchSurvey, which posts the Search action.
        /// </summary>
        public Common.Message.SurveyMessages.SearchQuestionsForSurveyRes SearchQuestionsForSurvey(Common.Message.SurveyMessages.SearchQuestionsForSurveyReq request)
        {
            return Post<Common.Message.SurveyMessages.SearchQuestionsForSurveyRes>(Services.Survey, SurveyActions.SearchQuestionsForSurvey, request);
        }

        public Common.Message.SurveyMessages.SearchSurveyRes SearchSurvey(Common.Message.SurveyMessages.SearchSurveyReq request)
        {
            return Post<Common.Message.SurveyMessages.SearchSurveyRes>(Services.Survey, SurveyActions.Search, request);
        }
    }
}
