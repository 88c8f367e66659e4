/*
 * Registers the AppVersionManagement MVC area and maps one default route that sends area URLs to
 * controllers within it.
 */
using System.Web.Mvc;

namespace Portal.Areas.AppVersionManagement
{
    public class AppVersionManagementAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "AppVersionManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The action defaults to Index and id may be left out, so a URL naming just a
            // controller still resolves.
            context.MapRoute(
                "AppVersionManagement_default",
                "AppVersionManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
