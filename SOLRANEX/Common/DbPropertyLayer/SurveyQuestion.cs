/*
 * Links one question to one survey, with the question's position in it.
 */
namespace Common.DbPropertyLayer
{
    public class SurveyQuestion
    {
        public virtual long Id { get; set; }
        public virtual int SurveyId { get; set; }
        public virtual long QuestionId { get; set; }
        /// <summary>
        /// Nothing here keeps QuestionOrder unique or gap-free within a survey.
        /// </summary>
        public virtual int QuestionOrder { get; set; }
    }
}
