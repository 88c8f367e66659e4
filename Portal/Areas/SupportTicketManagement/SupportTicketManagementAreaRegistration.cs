/*
 * Registers the SupportTicketManagement MVC area and its default route, so URLs of the form
 * SupportTicketManagement/controller/action/id reach this area's controllers.
 */
using System.Web.Mvc;

namespace Portal.Areas.SupportTicketManagement
{
    public class SupportTicketManagementAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "SupportTicketManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The action falls back to Index and id may be omitted, so a URL with only a
            // controller segment resolves to that controller's Index action.
            context.MapRoute(
                "SupportTicketManagement_default",
                "SupportTicketManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
