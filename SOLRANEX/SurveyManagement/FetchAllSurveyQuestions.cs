/*
 * Returns the question links of one survey, chosen by SurveyId, from SurveyQuestionsDBHelper.
 * Unlike FetchSurvey, it does not check that the survey exists. An unknown SurveyId is therefore
 * not reported as an error by this class.
 */
using Common.Message.SurveyMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SurveyManagement
{
    /// <summary>A survey's questions in their order (Survey/FetchAllSurveyQuestions).</summary>
    public class FetchAllSurveyQuestions : FetchAllSurveyQuestions<FetchAllSurveyQuestionsReq, FetchAllSurveyQuestionsRes>
    {
    }

    public class FetchAllSurveyQuestions<T, R> : TransformOperationBase<T, R>
        where T : FetchAllSurveyQuestionsReq, new()
        where R : FetchAllSurveyQuestionsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.SurveyQuestions = SurveyQuestionsDBHelper.GetAllSurveyQuestions(requestParameter.SurveyId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
