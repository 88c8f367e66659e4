/*
 * Registers the UserManagement MVC area and its default route, so URLs starting with that prefix
 * reach the area's controllers.
 */
using System.Web.Mvc;

namespace Portal.Areas.UserManagement
{
    /// <summary>
    /// Area registration
    /// </summary>
    /// <seealso cref="System.Web.Mvc.AreaRegistration" />
    public class UserManagementAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                // The area name matches the URL prefix in the route below.
                return "UserManagement";
            }
        }

        /// <summary>
        /// Registers the area.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Controller has no default, so a bare "UserManagement/" does not match;
            // "UserManagement/Users" goes to Users.Index with no id.
            context.MapRoute(
                "UserManagement_default",
                "UserManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
