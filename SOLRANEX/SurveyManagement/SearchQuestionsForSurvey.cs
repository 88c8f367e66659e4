/*
 * Searches the question bank through QuestionsForSurveyDBHelper and returns a page with the total
 * match count. When IsForExport is set, it also builds CSV text of the page.
 */
using System.Linq;
using System.Text;
using Common.Message.SurveyMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SurveyManagement
{
    /// <summary>The questions surveys may hold, a page at a time (Survey/SearchQuestionsForSurvey), with their export.</summary>
    public class SearchQuestionsForSurvey : SearchQuestionsForSurvey<SearchQuestionsForSurveyReq, SearchQuestionsForSurveyRes>
    {
    }

    public class SearchQuestionsForSurvey<T, R> : TransformOperationBase<T, R>
        where T : SearchQuestionsForSurveyReq, new()
        where R : SearchQuestionsForSurveyRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Surveys = QuestionsForSurveyDBHelper.SearchQuestionsForSurvey(requestParameter);
            // TotalCount comes from the first row. An empty page gives 0.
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
            file.AppendLine("Number,Question,Question (Arabic),Type");
            foreach (var question in responseParameter.Surveys)
            {
                // Both titles go through Quote because they are free text. Id and QuestionType are
                // written bare.
                file.AppendLine(string.Join(",", question.Id, Quote(question.QuestionTitle), Quote(question.QuestionTitleAr), question.QuestionType));
            }
            return file;
        }

        /// <summary>
        /// Wraps text in double quotes and doubles each quote inside, in CSV style. Null becomes an
        /// empty quoted field. Example: He said "hi" becomes "He said ""hi""".
        /// </summary>
        private static string Quote(string text)
        {
            return "\"" + (text ?? "").Replace("\"", "\"\"") + "\"";
        }
    }
}
