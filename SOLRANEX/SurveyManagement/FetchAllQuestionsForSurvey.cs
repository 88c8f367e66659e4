/*
 * Returns the whole question bank from QuestionsForSurveyDBHelper, with no filter or paging. No
 * request field is read, so every call gets the same list.
 */
using Common.Message.SurveyMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SurveyManagement
{
    /// <summary>All the questions a survey may hold (Survey/FetchAllQuestionsForSurvey).</summary>
    public class FetchAllQuestionsForSurvey : FetchAllQuestionsForSurvey<FetchAllQuestionsForSurveyReq, FetchAllQuestionsForSurveyRes>
    {
    }

    public class FetchAllQuestionsForSurvey<T, R> : TransformOperationBase<T, R>
        where T : FetchAllQuestionsForSurveyReq, new()
        where R : FetchAllQuestionsForSurveyRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.QuestionForSurvey = QuestionsForSurveyDBHelper.GetAllQuestionsForSurvey();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
