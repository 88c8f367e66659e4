using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;

namespace Portal
{
    /// <summary>
    /// Starts the portal: its areas, the default route, the error filter, the form binding that takes markup where
    /// a view model allows it (UnvalidatedFormValueProviderFactory); on each request rebuilds the
    /// signed-in user (the claims of CTMSCliamTypes kept in the forms cookie) so that controllers' User carries them.
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            AreaRegistration.RegisterAllAreas();
            GlobalFilters.Filters.Add(new HandleErrorAttribute());
            RegisterRoutes(RouteTable.Routes);
            // Replaces the stock form factory in the same slot, so the providers keep their order.
            // First() throws if no FormValueProviderFactory is registered.
            var form = ValueProviderFactories.Factories.IndexOf(ValueProviderFactories.Factories.OfType<FormValueProviderFactory>().First());
            ValueProviderFactories.Factories[form] = new UnvalidatedFormValueProviderFactory();
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            // Keeps .axd handler requests out of MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // The namespace limits this route to Portal.Controllers, so same-named controllers
            // elsewhere do not clash.
            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                new[] { "Portal.Controllers" });
        }

        protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
        {
            // With no cookie identity, User stays as set earlier. Only the first Role claim is
            // passed as a role; with none, the array holds one null.
            var identity = SignInCookie.Read(Context);
            if (identity != null)
                Context.User = new GenericPrincipal(identity, new[] { identity.FindFirst(ClaimTypes.Role)?.Value });
        }
    }
}
