/*
 * Posts each helper call as UTF-8 JSON to {CubeServerUrl}/{service}/{action} and turns the answer
 * into the caller's response type. Before serializing, it stamps the signed-in user's identity
 * into the request when the request is a RequestBase. A 200 body is deserialized as the result. A
 * failure body is returned only when the response type derives ResponseBase and the body carries
 * errors; otherwise the call throws CubeServerException.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using CTMS.Constants;
using Framework.Definitions;
using Newtonsoft.Json;

namespace CommunicationHelper
{
    /// <summary>
    /// Base of the portal's helpers: posts a request as JSON to the CubeServer dispatcher
    /// (POST {CubeServerUrl}/{Service}/{Action}, CubeServerUrl from appSettings) with the signed-in user's identity
    /// in its RequestBase fields, and reads the JSON answer as the response type.
    /// </summary>
    public abstract class CubeHelperBase
    {
        public static string CubeServerUrl
        {
            get
            {
                var url = ConfigurationManager.AppSettings["CubeServerUrl"];
                if (string.IsNullOrWhiteSpace(url))
                    throw new ConfigurationErrorsException("appSettings CubeServerUrl (the CubeServer's address) is not set");
                // Read and checked on every call. All trailing slashes are trimmed, so a base
                // ending in "/" or "//" still joins with a single slash before the service name.
                return url.TrimEnd('/');
            }
        }

        /// <summary>
        /// The path comes from the enum names: Services.Bank with BankServiceActions.Search posts
        /// to {CubeServerUrl}/Bank/Search.
        /// </summary>
        protected static TRes Post<TRes>(Services service, Enum action, object request)
        {
            return Post<TRes>(service.ToString(), action.ToString(), request);
        }

        protected static TRes Post<TRes>(string service, string action, object request)
        {
            // Stamping comes before serialization so that the identity fields are in the body;
            // requests of any other type go out as given.
            if (request is RequestBase requestBase)
                PortalIdentity.Stamp(requestBase);

            var http = (HttpWebRequest)WebRequest.Create($"{CubeServerUrl}/{service}/{action}");
            http.Method = "POST";
            http.ContentType = "application/json; charset=utf-8";
            http.Accept = "application/json";
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            using (var stream = http.GetRequestStream())
                stream.Write(body, 0, body.Length);

            int status;
            string answer;
            // GetResponse throws WebException for error statuses, and the filter below reads those
            // like a normal answer. Failures with no HTTP response, such as a timeout or a refused
            // connection, propagate to the caller.
            try
            {
                using (var response = (HttpWebResponse)http.GetResponse())
                {
                    status = (int)response.StatusCode;
                    answer = Read(response);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse failed)
            {
                using (failed)
                {
                    status = (int)failed.StatusCode;
                    answer = Read(failed);
                }
            }

            // Only 200 counts as success; any other status, even another 2xx, goes to the failure
            // handling.
            if (status == 200)
                return JsonConvert.DeserializeObject<TRes>(answer);

            // The dispatcher answers its own failures as {"Errors": [...]}: hand them on in the response when it can carry them.
            if (typeof(ResponseBase).IsAssignableFrom(typeof(TRes)))
            {
                // The cast through object is needed because TRes is unconstrained. A body that is
                // not JSON, that deserializes to null or that has no Errors falls through to the
                // exception below.
                try
                {
                    var failedResponse = JsonConvert.DeserializeObject<TRes>(answer);
                    if (failedResponse != null && ((ResponseBase)(object)failedResponse).Errors?.Count > 0)
                        return failedResponse;
                }
                catch (JsonException)
                {
                }
            }
            throw new CubeServerException(service, action, status, answer);
        }

        private static string Read(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
