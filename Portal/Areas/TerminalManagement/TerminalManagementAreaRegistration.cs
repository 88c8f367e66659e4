/*
 * Registers the TerminalManagement MVC area and its one default route, so every controller in the
 * area is reached under that URL prefix.
 */
using System.Web.Mvc;

namespace Portal.Areas.TerminalManagement
{
    public class TerminalManagementAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "TerminalManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // A URL that names only the controller runs Index with no id.
            context.MapRoute(
                "TerminalManagement_default",
                "TerminalManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
