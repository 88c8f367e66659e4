/*
 * Builds Ajax action links whose visible content may be raw HTML, such as an icon span. The
 * shorter overloads take the controller from the current route and fill in defaults, and every
 * call ends in the seven-argument overload. That overload has the framework build the link around
 * a random GUID as text, then swaps the GUID for the given HTML, because the framework would
 * otherwise encode the link text.
 */
using System;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Mvc.Html;

namespace CTMS.Helper.HtmlHelpers
{

    public static class AjaxExtensions
    {
        public static MvcHtmlString ActionLinkFAB(
            this AjaxHelper ajaxHelper, string actionName, object routeValues)
        {
            string controller = ajaxHelper.ViewContext.RouteData.GetRequiredString("controller");
            const string cool = "<span class='fa fa-plus'></span>";
            // Defaults give a plus icon, replace the contents of the element with id UpdateWindow,
            // and call openUpdateWindow on click.
            return ActionLinkFAB(ajaxHelper, cool, actionName, controller, routeValues, new AjaxOptions { InsertionMode = InsertionMode.Replace, UpdateTargetId = "UpdateWindow" }, new { title = "Add", @class = "fab-buttons center-v-h", onclick = "openUpdateWindow();" });
        }

        public static MvcHtmlString ActionLinkFAB(
            this AjaxHelper ajaxHelper, string linkText, string actionName, object routeValues, AjaxOptions ajaxOptions, object htmlAttributes)
        {
            string controller = ajaxHelper.ViewContext.RouteData.GetRequiredString("controller");
            return ActionLinkFAB(ajaxHelper, linkText, actionName, controller, routeValues, ajaxOptions, htmlAttributes);
        }

        public static MvcHtmlString ActionLinkFAB(
            this AjaxHelper ajaxHelper, string linkText, string actionName, string controllerName, object routeValues, AjaxOptions ajaxOptions, object htmlAttributes)
        {
            // A new GUID is very unlikely to occur in the URL or attributes, so Replace only swaps
            // the link text.
            string placeholder = Guid.NewGuid().ToString();//In case their link text is similar to our placeholder

            return MvcHtmlString.Create(System.Web.Mvc.Ajax.AjaxExtensions.ActionLink(ajaxHelper, placeholder, actionName, controllerName, routeValues, ajaxOptions, htmlAttributes).ToString().Replace(placeholder, linkText));
        }

    }
}
