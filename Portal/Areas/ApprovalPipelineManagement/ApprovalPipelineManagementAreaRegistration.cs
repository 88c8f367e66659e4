/*
 * Registers the ApprovalPipelineManagement MVC area and its one default route, so URLs of the form
 * area/controller/action/id reach the area's controllers, with the action defaulting to Index and
 * the id optional.
 */
using System.Web.Mvc;

namespace Portal.Areas.ApprovalPipelineManagement
{
    public class ApprovalPipelineManagementAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ApprovalPipelineManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "ApprovalPipelineManagement_default",
                "ApprovalPipelineManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
