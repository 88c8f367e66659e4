/*
 * Searches surveys through SurveyDBHelper and returns the page with its total count. When
 * IsForExport is set, it builds CSV text with one row per survey.
 */
using System.Linq;
using System.Text;
using Common.Message.SurveyMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SurveyManagement
{
    /// <summary>The surveys made between two dates, or the one of a number (Survey/Search), with their export.</summary>
    public class SearchSurvey : SearchSurvey<SearchSurveyReq, SearchSurveyRes>
    {
    }

    public class SearchSurvey<T, R> : TransformOperationBase<T, R>
        where T : SearchSurveyReq, new()
        where R : SearchSurveyRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Surveys = SurveyDBHelper.SearchSurvey(requestParameter);
            // The total is the first row's TotalCount, or 0 for an empty page.
            responseParameter.TotalCount = responseParameter.Surveys.Count > 0 ? responseParameter.Surveys.First().TotalCount : 0;
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("Number,Title,Create date");
            foreach (var survey in responseParameter.Surveys)
            {
                // The title is wrapped in quotes with its inner quotes doubled, as Quote does in
                // SearchQuestionsForSurvey. CreateDate is written through its ToString, so its
                // format follows the current culture.
                file.AppendLine(string.Join(",", survey.Id, "\"" + (survey.Title ?? "").Replace("\"", "\"\"") + "\"", survey.CreateDate));
            }
            return file;
        }
    }
}
