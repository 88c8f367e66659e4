/*
 * Stores a question, then makes its stored answers match the request's list. ValidateRequest
 * requires a non-blank QuestionTitle. Execute saves the question first because the answers need
 * its id. It then deletes any stored answers the request no longer names and saves the rest.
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
    /// Adds or edits a question (Survey/SaveQuestionsForSurvey) with its answers: the answers listed are added or
    /// updated, the question's other answers deleted. The question's title is required.
    /// </summary>
    public class SaveQuestionsForSurvey : SaveQuestionsForSurvey<SaveQuestionsForSurveyReq, SaveQuestionsForSurveyRes>
    {
    }

    public class SaveQuestionsForSurvey<T, R> : TransformOperationBase<T, R>
        where T : SaveQuestionsForSurveyReq, new()
        where R : SaveQuestionsForSurveyRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.QuestionForSurvey == null || string.IsNullOrWhiteSpace(requestParameter.QuestionForSurvey.QuestionTitle))
            {
                throw new SOLRANEXBusinessException("The question is required");
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var question = requestParameter.QuestionForSurvey;
            long questionId = QuestionsForSurveyDBHelper.SaveQuestionsForSurvey(question);
            if (questionId <= 0)
            {
                throw new DataNotFoundException("Question not found");
            }

            // Null entries and answers with blank text are dropped before anything else. As a
            // result, a blank answer that has an Id is deleted below rather than saved.
            var answers = (requestParameter.QuestionsAnswerForSurvey ?? new List<QuestionsAnswerForSurvey>())
                .Where(a => a != null && !string.IsNullOrWhiteSpace(a.QuestionAnswer)).ToList();
            var kept = answers.Where(a => a.Id > 0).Select(a => a.Id).ToList();
            // Deleting comes before saving. Answers with Id 0 are inserted afterwards; if they
            // were saved first, their new ids would be missing from kept and they would be removed
            // at once. Example: stored answers 4, 5 and 6; the request sends 4 and a new answer.
            // Answers 5 and 6 are deleted, 4 is updated and the new one is added.
            foreach (var old in QuestionsAnswerForSurveyDBHelper.GetQuestionsAnswerForSurveyByQuestionsForSurveyId(questionId).Where(a => !kept.Contains(a.Id)))
            {
                QuestionsAnswerForSurveyDBHelper.DeleteQuestionsAnswerForSurvey(old.Id);
            }
            foreach (var answer in answers)
            {
                answer.QuestionsForSurveyId = questionId;
                QuestionsAnswerForSurveyDBHelper.SaveQuestionsAnswerForSurvey(answer);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
