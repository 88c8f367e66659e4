/*
 * Registers the BankManagement MVC area and its one route, so URLs under BankManagement/ map to a
 * controller and action, with the action defaulting to Index.
 */
using System.Web.Mvc;

namespace Portal.Areas.BankManagement
{
    public class BankAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "BankManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The controller segment has no default, so a bare BankManagement/ URL does not match
            // this route, while id may be left off.
            context.MapRoute(
                "BankManagement_default",
                "BankManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
