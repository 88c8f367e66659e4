/*
 * Registers the FeesManagment MVC area and its default route
 * "FeesManagment/{controller}/{action}/{id}". The action falls back to Index and the id may be
 * left out.
 */
using System.Web.Mvc;

namespace Portal.Areas.FeesManagment
{
    public class FeesManagmentAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
		{
            get 
            {
                return "FeesManagment";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "FeesManagment_default",
                "FeesManagment/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
