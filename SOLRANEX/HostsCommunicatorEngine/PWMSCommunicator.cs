/*
 * Resolves the endpoint from configuration on every call, so a changed PWMSServiceUrl applies to
 * the next request, and blocks until the answer arrives. Misuse, such as a null request or no URL,
 * throws. Anything that goes wrong once the request is sent comes back as null, so callers must
 * check for it.
 */
using System;
using System.Net.Http;
using System.Text;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages.PWMS;
using Framework.Manager;
using Newtonsoft.Json;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Posts the Cube's requests as JSON to the PWMS (tahweel wallet) service at the address of the PWMSServiceUrl
    /// configuration parameter followed by the action's name; the language goes in the Accept-Language header.
    /// The caller signs the request (ChannelId, SecureHash). Answers null when the PWMS can't be reached or fails.
    /// </summary>
    public class PWMSCommunicator
    {
        private const string AcceptLanguageHeader = "Accept-Language";
        private const string JsonContentType = "application/json";

        /// <summary>
        /// Lazy builds the one shared instance on first use, thread-safely by default.
        /// </summary>
        private static readonly Lazy<PWMSCommunicator> instance = new Lazy<PWMSCommunicator>(() => new PWMSCommunicator());

        private PWMSCommunicator()
        {
        }

        public static PWMSCommunicator Instance
        {
            get { return instance.Value; }
        }

        public R SendRequest<R>(PWMSIntegrationRequestBase request, PWMSCommunicatorActions action, CUBELang language)
            where R : class
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            string baseUrl = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PWMSServiceUrl);
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                throw new SOLRANEXSystemException(PWMSCommunicatorConstants.PWMSUrlNotConfigured);
            }
            string url = baseUrl.Trim().TrimEnd('/') + "/" + action;

            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, JsonContentType)
                };
                // Arabic sends ar; any other language sends en.
                httpRequest.Headers.TryAddWithoutValidation(AcceptLanguageHeader, language == CUBELang.AR ? "ar" : "en");
                try
                {
                    HttpResponseMessage httpResponse = client.SendAsync(httpRequest).Result;
                    // A non-2xx status or no content gives null, with nothing logged.
                    if (!httpResponse.IsSuccessStatusCode || httpResponse.Content == null)
                    {
                        return null;
                    }
                    string body = httpResponse.Content.ReadAsStringAsync().Result;
                    // An empty body also gives null; malformed JSON throws and is caught below.
                    return string.IsNullOrWhiteSpace(body) ? null : JsonConvert.DeserializeObject<R>(body);
                }
                catch (Exception ex)
                {
                    // Timeouts and connection errors surface from .Result as exceptions and are
                    // logged here.
                    LogManager.LogException(ex);
                    return null;
                }
            }
        }
    }
}
