/*
 * Extends QuestionForSurvey with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchQuestionsForSurvey : QuestionForSurvey
    {
        public virtual int TotalCount { get; set; }
    }
}
