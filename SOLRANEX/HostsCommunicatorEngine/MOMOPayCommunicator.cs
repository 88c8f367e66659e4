/*
 * Maps each MoMo transaction type to a product, an HTTP method and a path, makes the call with a
 * bearer token, and returns a MOMOPayExternalRes with the status and body. The token is cached in
 * MoMoPayVersionTwoToken, keyed by product and API user. On a 401 answer the call is repeated once
 * with a freshly requested token. Connect and Disconnect only answer true, and every send goes
 * through the configuration overload. A plain SendMessage is sent as a Sale under a new GUID
 * reference.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Framework.Manager;
using Newtonsoft.Json;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Calls the MTN MoMo API of the host (collection and disbursement products): takes a bearer token
    /// with the API user and key, then makes the call chosen by MOMOPayConfigurations.TransactionType
    /// under its reference id, and answers the HTTP status and body.
    /// </summary>
    public class MOMOPayCommunicator : HostsCommunicatorWithVariables
    {
        /// <summary>
        /// Product segment of both the call URL and its token URL.
        /// </summary>
        private const string Collection = "collection";
        private const string Disbursement = "disbursement";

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
            // Each plain send carries a new GUID as its reference, so two plain sends never share
            // an X-Reference-Id.
            return SendMessage(Message, new MOMOPayConfigurations { TransactionType = MOMOPayConstants.MOMOPayTransactionType.Sale, RequestReferenceId = Guid.NewGuid().ToString() });
        }

        public override ExternalCYDARELResponseBase SendMessage(ExternalCYDARELRequestBase Message)
        {
            throw new NotSupportedException("A MoMo host does not take CYDAREL requests");
        }

        public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message)
        {
            return SendMessage(Message);
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            var config = additionalConfigurations as MOMOPayConfigurations;
            if (config == null)
                throw new SOLRANEXSystemException("A MoMo call needs its MOMOPayConfigurations");
            // On a POST the reference goes in X-Reference-Id, and on a status GET it is the last
            // path segment, so a status check must pass the id of the request it checks. A blank
            // id gets a new GUID.
            string reference = string.IsNullOrWhiteSpace(config.RequestReferenceId) ? Guid.NewGuid().ToString() : config.RequestReferenceId;

            string product;
            string path;
            HttpMethod method;
            // For example, Refund posts to disbursement /v2_0/refund, while CheckRefund with
            // reference "abc" gets disbursement /v2_0/refund/abc.
            switch (config.TransactionType)
            {
                case MOMOPayConstants.MOMOPayTransactionType.Sale:
                case MOMOPayConstants.MOMOPayTransactionType.WalletPay:
                    product = Collection; method = HttpMethod.Post; path = "/v1_0/requesttopay";
                    break;
                case MOMOPayConstants.MOMOPayTransactionType.PullPayment: // the result of a request to pay (MOMOPayMessagesAdapter)
                case MOMOPayConstants.MOMOPayTransactionType.GetR2PStatus:
                case MOMOPayConstants.MOMOPayTransactionType.RetrieveR2pTransactionInfo:
                    product = Collection; method = HttpMethod.Get; path = "/v1_0/requesttopay/" + reference;
                    break;
                case MOMOPayConstants.MOMOPayTransactionType.Refund:
                    product = Disbursement; method = HttpMethod.Post; path = "/v2_0/refund";
                    break;
                case MOMOPayConstants.MOMOPayTransactionType.CheckRefund:
                    product = Disbursement; method = HttpMethod.Get; path = "/v2_0/refund/" + reference;
                    break;
                case MOMOPayConstants.MOMOPayTransactionType.Transfer:
                case MOMOPayConstants.MOMOPayTransactionType.TransferDelivery:
                case MOMOPayConstants.MOMOPayTransactionType.TransferToConsumer:
                case MOMOPayConstants.MOMOPayTransactionType.Logistics:
                case MOMOPayConstants.MOMOPayTransactionType.RefundFromOVAToMerchant: // a TransferReq (MomoPayTransferFromOVAToMerchant)
                    product = Disbursement; method = HttpMethod.Post; path = "/v1_0/transfer";
                    break;
                case MOMOPayConstants.MOMOPayTransactionType.GetTransferStatus:
                case MOMOPayConstants.MOMOPayTransactionType.CheckTransferStatus:
                    product = Disbursement; method = HttpMethod.Get; path = "/v1_0/transfer/" + reference;
                    break;
                default:
                    // Unknown types fail before any token or HTTP call is made.
                    throw new NotSupportedException("MoMo call " + config.TransactionType + " is not known");
            }

            // Credentials in the configuration override the host's API user and password, each
            // field on its own.
            string apiUser = string.IsNullOrWhiteSpace(config.MomoPayApiUser) ? APIUserId : config.MomoPayApiUser;
            string apiKey = string.IsNullOrWhiteSpace(config.MomoPayApiPassword) ? APIUserPassword : config.MomoPayApiPassword;
            // config.BaseURL is not part of this address; it is passed on as the callback URL.
            string url = BaseUrl + "/" + product + path;

            HttpResponseMessage response = Call(product, method, url, reference, Message, apiUser, apiKey, config.BaseURL, false);
            // Only a 401 starts the retry, with renewToken true, and a second 401 is returned as
            // it is. A network failure gives a null response and no retry.
            if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                response = Call(product, method, url, reference, Message, apiUser, apiKey, config.BaseURL, true);

            var result = new MOMOPayExternalRes { MoMoPayTxnTypeId = config.TransactionType, URL = url };
            // With a null response the result holds only the type and the URL, and ResponseCode
            // stays unset.
            if (response != null)
            {
                result.ResponseCode = response.StatusCode;
                result.ResponseStr = response.Content == null ? null : response.Content.ReadAsStringAsync().Result;
            }
            LogManager.LogMessage(string.Format("MoMo {0} {1} -> {2}", method, url, result.ResponseCode), SeverityLevel.Info, LogCategory.HostCommunication);
            return result;
        }

        private HttpResponseMessage Call(string product, HttpMethod method, string url, string reference, ExternalRequestBase message,
                                         string apiUser, string apiKey, string callbackUrl, bool renewToken)
        {
            // Token can throw, so a failed token request reaches the caller as an exception rather
            // than as a null response.
            string token = Token(product, apiUser, apiKey, renewToken);
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(ReadTimeout) })
            {
                var request = new HttpRequestMessage(method, url);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // Optional headers are sent only when they are set on the host.
                if (!string.IsNullOrWhiteSpace(MoMoPayTargetEnvironment)) request.Headers.Add("X-Target-Environment", MoMoPayTargetEnvironment);
                if (!string.IsNullOrWhiteSpace(SubscriptionKey)) request.Headers.Add("Ocp-Apim-Subscription-Key", SubscriptionKey);
                // Only POSTs carry the reference header, the callback URL and the JSON body; GETs
                // name the reference in the path.
                if (method == HttpMethod.Post)
                {
                    request.Headers.Add("X-Reference-Id", reference);
                    if (!string.IsNullOrWhiteSpace(callbackUrl)) request.Headers.Add("X-Callback-Url", callbackUrl);
                    request.Content = new StringContent(message == null ? "{}" : JsonConvert.SerializeObject(message), Encoding.UTF8, "application/json");
                }
                try
                {
                    return client.SendAsync(request).Result;
                }
                catch (Exception ex)
                {
                    // Transport errors are logged and turned into null, so callers get a result
                    // with no status.
                    LogException(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Serializes token reads and refreshes, so concurrent calls share one cached token and its
        /// key.
        /// </summary>
        private readonly object tokenLock = new object();
        /// <summary>
        /// Key of the cached token, made of the product name joined to the API user, such as
        /// "collectionuser1"; a different product or user forces a new token.
        /// </summary>
        private string tokenProduct;

        /// <summary>
        /// Bearer token of the product, asked for with basic authentication of the API user and key.
        /// </summary>
        private string Token(string product, string apiUser, string apiKey, bool renew)
        {
            lock (tokenLock)
            {
                if (!renew && !string.IsNullOrWhiteSpace(MoMoPayVersionTwoToken) && tokenProduct == product + apiUser)
                    return MoMoPayVersionTwoToken;

                using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(ReadTimeout) })
                {
                    // The token is asked for at BaseUrl/product/token/ with an empty body.
                    var request = new HttpRequestMessage(HttpMethod.Post, BaseUrl + "/" + product + "/token/");
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes((apiUser ?? string.Empty) + ":" + (apiKey ?? string.Empty))));
                    if (!string.IsNullOrWhiteSpace(SubscriptionKey)) request.Headers.Add("Ocp-Apim-Subscription-Key", SubscriptionKey);
                    request.Content = new StringContent(string.Empty);
                    HttpResponseMessage response = client.SendAsync(request).Result;
                    string body = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                        throw new SOLRANEXSystemException(MwServerConstants.AuthorizationError);
                    var token = JsonConvert.DeserializeObject<GenerateTokenRes>(body);
                    // An answer without a token stores null while the key is still updated;
                    // because the cached value is then blank, the next call asks for a token
                    // again.
                    MoMoPayVersionTwoToken = token == null ? null : token.access_token;
                    tokenProduct = product + apiUser;
                    return MoMoPayVersionTwoToken;
                }
            }
        }
    }
}
