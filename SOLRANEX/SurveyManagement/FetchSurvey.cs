/*
 * Loads one survey by Id through SurveyDBHelper and puts it on the response. An unknown id raises
 * DataNotFoundException instead of returning an empty response, so Success is set only when a
 * survey was found.
 */
using Common.Exceptions;
using Common.Message.SurveyMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SurveyManagement
{
    /// <summary>A survey by its number (Survey/Fetch).</summary>
    public class FetchSurvey : FetchSurvey<FetchSurveyReq, FetchSurveyRes>
    {
    }

    public class FetchSurvey<T, R> : TransformOperationBase<T, R>
        where T : FetchSurveyReq, new()
        where R : FetchSurveyRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Survey = SurveyDBHelper.GetSurvey(requestParameter.Id);
            if (responseParameter.Survey == null)
            {
                throw new DataNotFoundException("Survey not found");
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
