/*
 * Renders an MVC partial view with a given model into a string rather than into the response, so
 * callers can get the markup as text.
 */
namespace CTMS.Helper
{
    using System.IO;
    using System.Web.Mvc;

    public static class CommonHelper
    {
        public static string RenderViewToString(ControllerContext context, string viewName, object model)
        {
            // An empty or null view name falls back to the current route's action name, so a
            // partial named after the action is used.
            if (string.IsNullOrEmpty(viewName))
                viewName = context.RouteData.GetRequiredString("action");

                       
            // A null model skips rendering and yields an empty string.
            if (model != null)
            {
                // find and render the view
                var viewData = new ViewDataDictionary(model);
                using (var sw = new StringWriter())
                {
                    var viewEngineResult = ViewEngines.Engines.FindPartialView(context, viewName);
                    // The view context and Render share one StringWriter, so the rendered output
                    // collects in its buffer.
                    var viewContext = new ViewContext(context, viewEngineResult.View, viewData, new TempDataDictionary(), sw);
                    viewEngineResult.View.Render(viewContext, sw);
                    return sw.GetStringBuilder().ToString();
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
