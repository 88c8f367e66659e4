/*
 * Registers the MomoPayTransactions MVC area with one default route, so the area's controllers are
 * reached under that URL prefix.
 */
using System.Web.Mvc;

namespace Portal.Areas.MomoPayTransactions
{
    public class TransactionsAreaRegisteration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "MomoPayTransactions";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // When the URL names no action, Index runs, and the id may be left out.
            context.MapRoute(
                "MomoPayTransactions_default",
                "MomoPayTransactions/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
