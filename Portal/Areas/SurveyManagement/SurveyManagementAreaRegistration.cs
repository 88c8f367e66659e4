/*
 * Registers the SurveyManagement MVC area with a default route of controller, action and optional
 * id, where the action falls back to Index.
 */
using System.Web.Mvc;

namespace Portal.Areas.SurveyManagement
{
    public class SurveyManagementAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "SurveyManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {

            context.MapRoute(
                "SurveyManagement_default",
                "SurveyManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
            
        }
    }
}
