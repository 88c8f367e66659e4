/*
 * Registers the LogManagement MVC area with a single route for URLs that start with
 * LogManagement/.
 */
using System.Web.Mvc;

namespace Portal.Areas.LogManagement
{
    public class LogManagementAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "LogManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // The route has no default controller, so the URL must name one. The action defaults
            // to Index, and id may be left out.
            context.MapRoute(
                "LogManagement_default",
                "LogManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
