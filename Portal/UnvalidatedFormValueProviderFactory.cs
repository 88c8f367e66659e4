using System.Collections.Specialized;
using System.Globalization;
using System.Web.Mvc;

namespace Portal
{
    /// <summary>
    /// The posted form for MVC's model binding. On Mono, Microsoft.Web.Infrastructure replaces the request's form by one
    /// that validates each value read, and Request.Unvalidated.Form then answers that same form: [AllowHtml] properties
    /// and [ValidateInput(false)] actions could not take markup. The form as it came is kept by that library under
    /// __MWI_UNVALIDATED_DATA_KEY; this factory hands it to MVC as the unvalidated collection (other values are read,
    /// and validated, as before).
    /// </summary>
    public class UnvalidatedFormValueProviderFactory : ValueProviderFactory
    {
        public override IValueProvider GetValueProvider(ControllerContext controllerContext)
        {
            var request = controllerContext.HttpContext.Request;
            var kept = controllerContext.HttpContext.Items["__MWI_UNVALIDATED_DATA_KEY"] as object[];
            var unvalidated = kept != null && kept.Length > 0 ? kept[0] as NameValueCollection : null;
            return new NameValueCollectionValueProvider(request.Form, unvalidated ?? request.Unvalidated.Form, CultureInfo.CurrentCulture);
        }
    }
}
