using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages.Invoice;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.Security;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Posts the Cube's requests as JSON to the invoice host (INVCHost) at the URL of the InvoiceCloudURL configuration
    /// parameter, signed the way the host checks them: hmac = secure hash over TxnDateTime and ClientId with the shared
    /// secret key (InvoiceCloudSecretKey); the language goes in the Accept-Language header.
    /// </summary>
    public class InvoiceCloudCommunicator
    {
        public const string TxnDateTimeKey = "TxnDateTime";
        public const string ClientIdKey = "ClientId";
        public const string OrderIdKey = "OrderId";
        public const string TerminalIdKey = "TerminalId";
        public const string MerchantIdKey = "MerchantId";
        public const string TxnDateTimeFormat = "yyMMddHHmmss";
        private const string AcceptLanguageHeader = "Accept-Language";
        private const string JsonContentType = "application/json";

        /// <summary>
        /// Lazy builds the single instance on first use, thread-safely by default.
        /// </summary>
        private static readonly Lazy<InvoiceCloudCommunicator> instance = new Lazy<InvoiceCloudCommunicator>(() => new InvoiceCloudCommunicator());

        private InvoiceCloudCommunicator()
        {
        }

        public static InvoiceCloudCommunicator Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Sends the request to the host's service and reads its answer. With signRequest the request is stamped with
        /// the time and client id and signed; without it a hmac the caller set (over the service's own fields) is kept,
        /// and the request is signed only when it carries none.
        /// </summary>
        public R SendRequest<R>(InvoiceCloudRequestBase request, InvoiceCloudCommunicatorServices service, CUBELang language, bool signRequest = true)
            where R : InvoiceCloudResponseBase
        {
            // The request is changed in place: the ClientId, TxnDateTime and hmac written here
            // stay on the caller's object.
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // ClientId is part of the hash, so it has to be filled before signing.
            if (string.IsNullOrWhiteSpace(request.ClientId))
            {
                request.ClientId = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.InvoiceCloudClientId);
            }

            if (signRequest || string.IsNullOrWhiteSpace(request.hmac))
            {
                // A time the caller already set is kept, so the hmac matches the stamp the request
                // carries. Otherwise it is local time in twelve digits: two each for year, month,
                // day, hour, minute and second.
                if (string.IsNullOrWhiteSpace(request.TxnDateTime))
                {
                    request.TxnDateTime = DateTime.Now.ToString(TxnDateTimeFormat);
                }

                request.hmac = GenerateHmac(new Dictionary<string, string>
                {
                    { TxnDateTimeKey, request.TxnDateTime },
                    { ClientIdKey, request.ClientId }
                });
            }

            string responseText = Post(GetServiceUrl(service), JsonConvert.SerializeObject(request), language);
            // A successful call with an empty body returns null, which callers must expect. A body
            // that is not valid JSON for R throws.
            if (string.IsNullOrWhiteSpace(responseText))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<R>(responseText);
        }

        /// <summary>
        /// The hmac the host's order status service checks: over TxnDateTime and OrderId.
        /// </summary>
        public string GetOrderStatusHmac(OrderStatusInqExReq request)
        {
            return GenerateHmac(new Dictionary<string, string>
            {
                { TxnDateTimeKey, request.TxnDateTime },
                { OrderIdKey, request.OrderId.ToString() }
            });
        }

        /// <summary>
        /// The hmac the host's order service checks: over TxnDateTime, TerminalId and MerchantId.
        /// </summary>
        public string GetInitiateOrderHmac(InitiateOrderExReq request)
        {
            return GenerateHmac(new Dictionary<string, string>
            {
                { TxnDateTimeKey, request.TxnDateTime },
                { TerminalIdKey, request.TerminalId.ToString() },
                { MerchantIdKey, request.MerchantId.ToString("0") }
            });
        }

        private string GenerateHmac(Dictionary<string, string> hashData)
        {
            // The key is read on every call, so a changed configuration value applies to the next
            // request.
            string secretKey = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.InvoiceCloudSecretKey);
            return SecureHash.GenerateSecureHash(hashData.ComposeData(), secretKey);
        }

        private string GetServiceUrl(InvoiceCloudCommunicatorServices service)
        {
            string baseUrl = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.InvoiceCloudURL);
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                throw new SOLRANEXSystemException(InvoiceCloudCommunicatorErrorsConstants.InvoiceCloudUrlNotConfigured);
            }

            // Several members share a path (both invoice fetches use FetchInvoice), and a member
            // without a description is called by its own name. Example: a base ending in "/api/"
            // with FetchBiller gives ".../api/FetchBiller".
            string servicePath = service.ToString();
            FieldInfo field = typeof(InvoiceCloudCommunicatorServices).GetField(servicePath);
            DescriptionAttribute description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            if (description != null && !string.IsNullOrWhiteSpace(description.Description))
            {
                servicePath = description.Description;
            }

            return baseUrl.Trim().TrimEnd('/') + "/" + servicePath;
        }

        private static string Post(string url, string json, CUBELang language)
        {
            // No timeout is set, so HttpClient's default of 100 seconds applies.
            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(json, Encoding.UTF8, JsonContentType)
                };
                // The host gets the words "Arabic" or "English", not a language tag, added without
                // header validation.
                httpRequest.Headers.TryAddWithoutValidation(AcceptLanguageHeader, language == CUBELang.AR ? "Arabic" : "English");

                HttpResponseMessage httpResponse;
                try
                {
                    httpResponse = client.SendAsync(httpRequest).Result;
                }
                catch (Exception ex)
                {
                    throw new SOLRANEXSystemException(InvoiceCloudCommunicatorErrorsConstants.InvoiceCloudNoResponse, ex);
                }

                string body = httpResponse.Content == null ? null : httpResponse.Content.ReadAsStringAsync().Result;
                // On an error status the body is dropped, and the message carries the status code
                // and URL instead.
                if (!httpResponse.IsSuccessStatusCode)
                {
                    throw new SOLRANEXSystemException(string.Format("{0} ({1} {2})", InvoiceCloudCommunicatorErrorsConstants.InvoiceCloudNoResponse, (int)httpResponse.StatusCode, url));
                }

                return body;
            }
        }
    }
}
