/*
 * Search model for the survey question list; Surveys holds the rows one grid page returns.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web;

namespace Portal.Areas.SurveyManagement.ViewModels
{
    public class QuestionsForSurveySearchModel : SearchViewModelBase
    {
        public List<SearchQuestionsForSurvey> Surveys { get; set; }

    }
}
