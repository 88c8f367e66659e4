/*
 * Sends each request as a JSON POST to the host's BaseUrl and wraps the reply in an
 * HttpHostResponse with the URL, status code and body text. No connection is kept between calls,
 * so Connect and Disconnect only answer true. Every send ends in the one Post method, whether it
 * comes with or without extra configuration or through SendMessageOnConnected. CYDAREL requests
 * are refused with NotSupportedException.
 */
using System;
using System.Net.Http;
using System.Text;
using Common.Constants;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using Newtonsoft.Json;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Posts a request as JSON to an HTTP host at its address (ServerIP, ServerPort; https when
    /// IsSSLEnabled), with the host's API user as basic authentication when it has one, and answers
    /// the host's status and body.
    /// </summary>
    public class HttpHostsCommunicator : HostsCommunicatorWithVariables
    {
        /// <summary>
        /// Each Post opens and disposes its own HttpClient, so there is no link to hold here.
        /// </summary>
        public override bool Connect()
        {
            return true;
        }

        public override bool Disconnect()
        {
            return true;
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message)
        {
            return Post(Message, BaseUrl);
        }

        public override ExternalCYDARELResponseBase SendMessage(ExternalCYDARELRequestBase Message)
        {
            throw new NotSupportedException("CYDAREL requests go through the CYDAREL host");
        }

        /// <summary>
        /// The additional configurations are not used; the request goes to the same BaseUrl as the
        /// plain overload.
        /// </summary>
        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            return Post(Message, BaseUrl);
        }

        /// <summary>
        /// Nothing is held open, so a send on the connected link is the same as a plain send.
        /// </summary>
        public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message)
        {
            return SendMessage(Message);
        }

        protected HttpHostResponse Post(ExternalRequestBase message, string url)
        {
            // A null request still posts a body: the empty JSON object.
            string body = message == null ? "{}" : JsonConvert.SerializeObject(message);
            // ReadTimeout is taken as milliseconds and bounds the whole send and read of this one
            // client, which is disposed after the call.
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(ReadTimeout) })
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(body, Encoding.UTF8, "application/json")
                };
                // Basic credentials are added only when an API user id is set, and a null password
                // becomes an empty one, so user "u" with no password sends the Base64 of "u:".
                if (!string.IsNullOrWhiteSpace(APIUserId))
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(APIUserId + ":" + (APIUserPassword ?? string.Empty))));
                try
                {
                    // Blocking on .Result means a timeout or network fault reaches the catch
                    // wrapped in an AggregateException.
                    HttpResponseMessage response = client.SendAsync(request).Result;
                    // Every status, including 4xx and 5xx, comes back as a result rather than an
                    // exception, so callers must check ResponseCode themselves.
                    var result = new HttpHostResponse
                    {
                        URL = url,
                        ResponseCode = response.StatusCode,
                        ResponseStr = response.Content == null ? null : response.Content.ReadAsStringAsync().Result
                    };
                    LogManager.LogMessage(string.Format("POST {0} -> {1}", url, result.ResponseCode), SeverityLevel.Info, LogCategory.HostCommunication);
                    return result;
                }
                catch (Exception ex)
                {
                    // Failures are logged and rethrown with their stack kept; no response object
                    // is built for them.
                    LogException(ex);
                    throw;
                }
            }
        }
    }
}
