/*
 * Stores a survey after requiring a non-blank Title. Execute trims the title, dates a new survey
 * and reports a failed save as DataNotFoundException.
 */
using System;
using Common.Exceptions;
using Common.Message.SurveyMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SurveyManagement
{
    /// <summary>Adds a survey (Id 0) or renames one (Survey/Save); its title is required.</summary>
    public class SaveSurvey : SaveSurvey<SaveSurveyReq, SaveSurveyRes>
    {
    }

    public class SaveSurvey<T, R> : TransformOperationBase<T, R>
        where T : SaveSurveyReq, new()
        where R : SaveSurveyRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.Survey == null || string.IsNullOrWhiteSpace(requestParameter.Survey.Title))
            {
                throw new SOLRANEXBusinessException("The survey's title is required");
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var survey = requestParameter.Survey;
            survey.Title = survey.Title.Trim();
            // Only a new survey (Id 0 or less) with no CreateDate gets the server's local time. An
            // edit keeps the date it was sent with.
            if (survey.Id <= 0 && survey.CreateDate == default(DateTime))
            {
                survey.CreateDate = DateTime.Now;
            }
            // A result of 0 or less from SaveSurvey is treated as the survey not being found.
            if (SurveyDBHelper.SaveSurvey(survey) <= 0)
            {
                throw new DataNotFoundException("Survey not found");
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
