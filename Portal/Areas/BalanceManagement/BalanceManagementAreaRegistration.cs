/*
 * Registers the BalanceManagement MVC area and its one route, so URLs shaped as
 * BalanceManagement/{controller}/{action}/{id} reach that area's controllers.
 */
using System.Web.Mvc;

namespace Portal.Areas.BalanceManagement
{
    public class BalanceManagementAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "BalanceManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // The action defaults to Index and id is optional, so BalanceManagement/X reaches X's
            // Index action.
            context.MapRoute(
                "BalanceManagement_default",
                "BalanceManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
