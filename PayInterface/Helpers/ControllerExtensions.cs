using System.Collections.Generic;
using System.Web.Mvc;

namespace PayInterface.Helpers
{
    public static class ControllerExtensions
    {
        /// <summary>Sends the browser on to the URL by POST with the values (see RedirectAndPostActionResult).</summary>
        public static ActionResult RedirectAndPost(this Controller controller, string url, IDictionary<string, object> postData)
        {
            return new RedirectAndPostActionResult(url, postData);
        }
    }
}
