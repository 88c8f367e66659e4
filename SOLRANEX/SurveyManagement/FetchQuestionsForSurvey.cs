/*
 * Loads one question by Id together with its answers. The answers are returned as a JSON string
 * made by Newtonsoft.Json rather than as objects.
 */
using Common.Exceptions;
using Common.Message.SurveyMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SurveyManagement
{
    /// <summary>A question with its answers, these as the JSON of their list (Survey/FetchQuestionsForSurvey).</summary>
    public class FetchQuestionsForSurvey : FetchQuestionsForSurvey<FetchQuestionsForSurveyReq, FetchQuestionsForSurveyRes>
    {
    }

    public class FetchQuestionsForSurvey<T, R> : TransformOperationBase<T, R>
        where T : FetchQuestionsForSurveyReq, new()
        where R : FetchQuestionsForSurveyRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.QuestionForSurvey = QuestionsForSurveyDBHelper.GetQuestionsForSurvey(requestParameter.Id);
            // A missing question ends the call with DataNotFoundException before the answers are
            // read.
            if (responseParameter.QuestionForSurvey == null)
            {
                throw new DataNotFoundException("Question not found");
            }
            // The answers are looked up by the same request Id, which is the question's id. They
            // are serialized in the order the helper returns them.
            responseParameter.QuestionsAnswerForSurvey = JsonConvert.SerializeObject(
                QuestionsAnswerForSurveyDBHelper.GetQuestionsAnswerForSurveyByQuestionsForSurveyId(requestParameter.Id));
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
