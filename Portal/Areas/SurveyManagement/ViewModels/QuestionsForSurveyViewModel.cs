/*
 * Form model for one survey question, carrying its answers as a JSON array string.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Web;

namespace Portal.Areas.SurveyManagement.ViewModels
{
    public class QuestionsForSurveyViewModel
    {
        public QuestionForSurvey QuestionForSurvey { get; set; }

        public string AnswersListData { get; set; }
    }
}
