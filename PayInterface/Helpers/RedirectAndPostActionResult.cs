/*
 * Renders a page whose form posts the given values to the URL as soon as the body loads, so the
 * browser moves on by POST instead of by a GET redirect.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace PayInterface.Helpers
{
    /// <summary>
    /// Sends the payer's browser on to a URL by POST (3-D Secure pages): an HTML form of the values that submits itself.
    /// </summary>
    public class RedirectAndPostActionResult : ActionResult
    {
        public RedirectAndPostActionResult(string url, IDictionary<string, object> postData)
        {
            Url = url;
            // A null dictionary becomes empty, so the form posts no fields.
            PostData = postData ?? new Dictionary<string, object>();
        }

        public string Url { get; private set; }

        public IDictionary<string, object> PostData { get; private set; }

        public override void ExecuteResult(ControllerContext context)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"/></head><body onload=\"document.forms[0].submit()\">");
            // The URL, field names and values are attribute-encoded so that quotes or ampersands
            // in them stay inside their attributes.
            html.AppendFormat("<form method=\"post\" action=\"{0}\">", HttpUtility.HtmlAttributeEncode(Url));
            // A null value posts as an empty field, and any other value as its ToString text.
            foreach (var item in PostData)
                html.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>",
                    HttpUtility.HtmlAttributeEncode(item.Key), HttpUtility.HtmlAttributeEncode(item.Value == null ? string.Empty : item.Value.ToString()));
            // Without script, a Continue button lets the payer submit the same form.
            html.Append("<noscript><input type=\"submit\" value=\"Continue\"/></noscript></form></body></html>");

            var response = context.HttpContext.Response;
            response.ContentType = "text/html";
            response.Write(html.ToString());
        }
    }
}
