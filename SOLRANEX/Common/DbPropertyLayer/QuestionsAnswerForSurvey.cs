/*
 * Holds one answer to a survey question, in QuestionAnswer and QuestionAnswerAR, linked by
 * QuestionsForSurveyId.
 */
namespace Common.DbPropertyLayer
{
    public class QuestionsAnswerForSurvey
    {
        public virtual long Id { get; set; }
        public virtual long QuestionsForSurveyId { get; set; }
        public virtual string QuestionAnswer { get; set; }
        public virtual string QuestionAnswerAR { get; set; }
    }
}
