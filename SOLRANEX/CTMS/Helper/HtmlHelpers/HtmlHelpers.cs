/*
 * Builds a plain, non-Ajax floating "add" link with a plus icon and a tooltip, pointing at a
 * controller action. The two shorter overloads take the controller name from the current route and
 * pass through to the third. The third resolves the URL with a UrlHelper built from the current
 * request context.
 */
namespace CTMS.Helper.HtmlHelpers
{
    using System.Web;
    using System.Web.Mvc;
    public static class HTMLExtensions
    {
        public static HtmlString ActionLinkFAB(this HtmlHelper htmlHelper, string actionName)
        {
            string controller = htmlHelper.ViewContext.RouteData.GetRequiredString("controller");
            // Resolves to the overload that takes a controller string, with no route values and
            // the "Add" tooltip.
            return ActionLinkFAB(htmlHelper, actionName, controller, null, "Add");
        }

        public static HtmlString ActionLinkFAB(
            this HtmlHelper htmlHelper, string actionName, object routeValues = null, string linkTooltip = "Add")
        {
            string controller = htmlHelper.ViewContext.RouteData.GetRequiredString("controller");
            return ActionLinkFAB(htmlHelper, actionName, controller, routeValues: routeValues, linkTooltip: linkTooltip);
        }

        public static HtmlString ActionLinkFAB(
            this HtmlHelper htmlHelper, string actionName, string controller, object routeValues = null, string linkTooltip = "Add")
        {
            var urlHelper = new UrlHelper(htmlHelper.ViewContext.RequestContext);

            // Route values that do not fill route segments end up in the query string.
            string url = urlHelper.Action(actionName, controller, routeValues);

            return new HtmlString(string.Format(@"
                                    <a class='fab-buttons center-v-h' href='{0}' tooltip='{1}'><span class='fa fa-plus'></span></a>
                                ", url, linkTooltip ));
        }
    }
}
