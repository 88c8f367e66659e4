/*
 * Registers the CodeTagManagement MVC area with one default route,
 * CodeTagManagement/{controller}/{action}/{id}, where the action falls back to Index and the id
 * may be left out.
 */
using System.Web.Mvc;

namespace Portal.Areas.CodeTagManagement
{
    public class CodeTagAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "CodeTagManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "CodeTagManagement_default",
                "CodeTagManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
