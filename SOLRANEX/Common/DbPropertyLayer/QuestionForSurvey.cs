/*
 * Holds one survey question with titles in QuestionTitle and QuestionTitleAr, and a type number.
 */
namespace Common.DbPropertyLayer
{
    public class QuestionForSurvey
    {
        public virtual long Id { get; set; }
        public virtual string QuestionTitle { get; set; }
        public virtual string QuestionTitleAr { get; set; }
        public virtual int QuestionType { get; set; }
    }
}
