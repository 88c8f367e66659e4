/*
 * Maps each MPGS operation to an HTTP verb and REST resource, sends the message with Basic
 * authentication, blocks for the answer and merges its JSON into an MPGSRes. Only the send
 * overload taking MPGSConfigurations does work; the other send overloads throw or delegate to one
 * that throws. An HTTP error status still yields RoutingResult.Success with an error filled in,
 * and only an exception yields Failure.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MPGS;
using Newtonsoft.Json;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Mastercard Payment Gateway Services (REST API version 61): sends an MPGS request for the merchant's MPGS account
    /// (MPGSConfigurations: gateway URL, merchant, API password) to the operation's resource (order / transaction or
    /// 3DSecureId) and answers an MPGSRes with the order and transaction ids it was sent for.
    /// </summary>
    public class MPGSCommunicator : HostsCommunicatorWithVariables
    {
        private const string ApiVersion = "61";

        /// <summary>
        /// Each send opens its own HttpClient, so there is no link to hold; both Connect and
        /// Disconnect report success.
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
            throw new NotSupportedException("An MPGS call needs the merchant's MPGS configuration");
        }

        public override ExternalCYDARELResponseBase SendMessage(ExternalCYDARELRequestBase Message)
        {
            throw new NotSupportedException("CYDAREL requests go through the CYDAREL host");
        }

        /// <summary>
        /// Delegates to the overload without configuration, so it always throws.
        /// </summary>
        public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message)
        {
            return SendMessage(Message);
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            var config = additionalConfigurations as MPGSConfigurations;
            if (config == null)
                throw new ArgumentException("MPGS configuration is missing", "additionalConfigurations");

            string merchant = config.MerchantName;
            // A blank URL falls back to the host's BaseUrl; trailing slashes are cut so that paths
            // join with one slash.
            string gateway = string.IsNullOrWhiteSpace(config.URL) ? BaseUrl : config.URL.Trim().TrimEnd('/');
            string merchantUrl = gateway + "/api/rest/version/" + ApiVersion + "/merchant/" + Uri.EscapeDataString(merchant ?? string.Empty);
            string orderUrl = merchantUrl + "/order/" + Uri.EscapeDataString(config.OrderId ?? string.Empty)
                + "/transaction/" + Uri.EscapeDataString(config.TranactionNo ?? string.Empty);
            // Without a 3DSecureId, the transaction number names the resource.
            string threeDSUrl = merchantUrl + "/3DSecureId/" + Uri.EscapeDataString(config._3DSecureId ?? config.TranactionNo ?? string.Empty);

            HttpMethod method;
            string url;
            // 3DS enrollment PUTs and payer-auth analysis POSTs to the 3DSecureId resource; 3DS2
            // retrieval GETs the order transaction; every other operation PUTs to it.
            switch (config.TrxnType)
            {
                case MPGSConstants.TransactionType.Check3DSEnrollment:
                    method = HttpMethod.Put;
                    url = threeDSUrl;
                    break;
                case MPGSConstants.TransactionType.AnalyzePayerAuthResponse:
                    method = HttpMethod.Post;
                    url = threeDSUrl;
                    break;
                case MPGSConstants.TransactionType.Retrieve3DS2Information:
                    method = HttpMethod.Get;
                    url = orderUrl;
                    break;
                default:
                    method = HttpMethod.Put;
                    url = orderUrl;
                    break;
            }

            // Ids are set first so the caller has them even when sending fails.
            var result = new MPGSRes { OrderId = config.OrderId, TransactionId = config.TranactionNo };
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(ReadTimeout) })
                {
                    var request = new HttpRequestMessage(method, url);
                    // A GET carries no body; null members are left out of the JSON.
                    if (method != HttpMethod.Get && Message != null)
                    {
                        string body = JsonConvert.SerializeObject(Message, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                        request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    }
                    // Without an API user, merchant.<name> is used.
                    string user = string.IsNullOrWhiteSpace(config.MPGSUser) ? "merchant." + merchant : config.MPGSUser;
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + (config.MPGSPass ?? string.Empty))));

                    // Blocks until the answer arrives or ReadTimeout (milliseconds) passes;
                    // timeout and network errors land in the catch.
                    HttpResponseMessage response = client.SendAsync(request).Result;
                    string content = response.Content == null ? null : response.Content.ReadAsStringAsync().Result;
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        // The reply may overwrite the ids, so they are set again below.
                        JsonConvert.PopulateObject(content, result);
                    }
                    result.OrderId = config.OrderId;
                    result.TransactionId = config.TranactionNo;
                    result.RoutingResult = RoutingResult.Success;
                    // Only 200 and 201 count as accepted; another status without an error in the
                    // body gets one built from the status name and the raw body.
                    if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created && result.error == null)
                    {
                        result.error = new MPGSResError { cause = response.StatusCode.ToString(), explanation = content };
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                // Send, timeout and JSON errors all end here.
                result.RoutingResult = RoutingResult.Failure;
            }
            return result;
        }
    }
}
