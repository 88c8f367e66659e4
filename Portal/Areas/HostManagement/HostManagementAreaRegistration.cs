/*
 * Registers the HostManagement MVC area under that name with a single route.
 */
using System.Web.Mvc;

namespace Portal.Areas.HostManagement
{
    public class HostManagementAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "HostManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // The route gives no default controller, so a URL must name one; the action falls back
            // to Index and the id may be left out.
            context.MapRoute(
                "HostManagement_default",
                "HostManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
