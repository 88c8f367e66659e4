/*
 * Registers the ConfParamManagement MVC area so URLs shaped
 * ConfParamManagement/{controller}/{action}/{id} reach its controllers, with Index as the default
 * action and the id optional.
 */
using System.Web.Mvc;

namespace Portal.Areas.ConfParamManagement
{
    public class ConfParamManagementAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ConfParamManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "ConfParamManagement_default",
                "ConfParamManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
