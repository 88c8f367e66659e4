/*
 * Registers the MerchantManagement MVC area with one route, so URLs under that prefix reach the
 * area's controllers.
 */
using System.Web.Mvc;

namespace Portal.Areas.MerchantManagement
{
    public class MerchantManagementAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "MerchantManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Controller has no default and must appear in the URL. For example,
            // /MerchantManagement/Merchant maps to the Merchant controller's Index action with no
            // id.
            context.MapRoute(
                "MerchantManagement_default",
                "MerchantManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
