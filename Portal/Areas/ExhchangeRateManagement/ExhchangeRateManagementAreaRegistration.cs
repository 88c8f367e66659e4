/*
 * Registers the ExhchangeRateManagement MVC area so URLs shaped
 * ExhchangeRateManagement/{controller}/{action}/{id} reach its controllers, with Index as the
 * default action and the id optional.
 */
using System.Web.Mvc;

namespace Portal.Areas.ExhchangeRateManagement
{
    public class ExhchangeRateManagementAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ExhchangeRateManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "ExhchangeRateManagement_default",
                "ExhchangeRateManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
