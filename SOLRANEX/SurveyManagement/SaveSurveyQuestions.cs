/*
 * Replaces a survey's question list with the ids in OrderQuestions, numbering them from 1 in the
 * order given. Every id is checked before the old links are deleted, so a bad list leaves the
 * survey unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.SurveyMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SurveyManagement
{
    /// <summary>
    /// Sets a survey's questions and their order (Survey/SaveSurveyQuestions): OrderQuestions names the questions'
    /// ids in order, separated by commas; an empty list leaves the survey without questions.
    /// </summary>
    public class SaveSurveyQuestions : SaveSurveyQuestions<SaveSurveyQuestionsReq, SaveSurveyQuestionsRes>
    {
    }

    public class SaveSurveyQuestions<T, R> : TransformOperationBase<T, R>
        where T : SaveSurveyQuestionsReq, new()
        where R : SaveSurveyQuestionsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var survey = SurveyDBHelper.GetSurvey(requestParameter.SurveyId);
            if (survey == null)
            {
                throw new DataNotFoundException("Survey not found");
            }
            var questionIds = new List<long>();
            // Blank items are skipped, and a repeated id keeps its first place: "7, 3,,7" gives
            // [7, 3]. A non-number, or an id with no matching question, throws with the item's
            // text.
            foreach (var item in (requestParameter.OrderQuestions ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                long id;
                if (!long.TryParse(item, out id) || QuestionsForSurveyDBHelper.GetQuestionsForSurvey(id) == null)
                {
                    throw new SOLRANEXBusinessException("Unknown question: " + item);
                }
                if (!questionIds.Contains(id))
                {
                    questionIds.Add(id);
                }
            }

            // All existing links are deleted first and then written again, which changes both the
            // set and the order. An empty list ends with no links.
            SurveyQuestionsDBHelper.DeleteSurveyQuestionsBySurveyId(survey.Id);
            for (int i = 0; i < questionIds.Count; i++)
            {
                SurveyQuestionsDBHelper.SaveSurveyQuestions(new SurveyQuestion { SurveyId = survey.Id, QuestionId = questionIds[i], QuestionOrder = i + 1 });
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
