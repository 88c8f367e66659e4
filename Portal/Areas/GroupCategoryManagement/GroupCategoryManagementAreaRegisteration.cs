/*
 * Registers the GroupCategoryManagement MVC area with the route
 * "GroupCategoryManagement/{controller}/{action}/{id}". The route has no default controller, so a
 * URL must name one. Action defaults to Index.
 */
using System.Web.Mvc;

namespace Portal.Areas.GroupCategoryManagement
{
    public class GroupCategoryManagementAreaRegisteration : AreaRegistration 
    {
        public override string AreaName 
		{
            get 
            {
                return "GroupCategoryManagement";
            }
        }
        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "GroupCategoryManagement_default",
                "GroupCategoryManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
