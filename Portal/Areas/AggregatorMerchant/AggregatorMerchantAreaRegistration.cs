/*
 * Registers the AggregatorMerchant MVC area, so that URLs beginning with AggregatorMerchant are
 * routed to this area's controllers.
 */
using System.Web.Mvc;

namespace Portal.Areas.AggregatorMerchant
{
    public class AggregatorMerchantAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "AggregatorMerchant";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The action falls back to Index and id may be left out, so AggregatorMerchant/X
            // reaches Index on controller X.
            context.MapRoute(
                "AggregatorMerchant_default",
                "AggregatorMerchant/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
