/*
 * Form model wrapping one Survey for creating or editing.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Web;

namespace Portal.Areas.SurveyManagement.ViewModels
{
    public class SurveyViewModel : SearchViewModelBase
    {
        public Survey Survey { get; set; }

    }
}
