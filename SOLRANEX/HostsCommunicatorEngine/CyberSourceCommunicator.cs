/*
 * Sends one CyberSource request per call. It picks the resource path from the message type, hashes
 * the body, signs a fixed list of header values with the merchant's secret key, then posts the
 * body with those headers. The merchant's account and the transaction reference come only through
 * CybersourceConfigurations, so the overloads without it throw. Network, key and URI errors are
 * logged and returned as Failure, but a missing configuration is thrown to the caller.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CyberSource;
using Newtonsoft.Json;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// CyberSource REST API: posts a CyberSource request to its resource (payments, captures, refunds, voids, payer
    /// authentication, decisions, searches) at the host's address, signed with the merchant's shared secret key (HTTP
    /// signature, HmacSHA256), and answers a CyberSourceRes with the HTTP status and body.
    /// </summary>
    public class CyberSourceCommunicator : HostsCommunicatorWithVariables
    {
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
            throw new NotSupportedException("A CyberSource call needs the merchant's CyberSource configuration");
        }

        public override ExternalCYDARELResponseBase SendMessage(ExternalCYDARELRequestBase Message)
        {
            throw new NotSupportedException("CYDAREL requests go through the CYDAREL host");
        }

        /// <summary>
        /// Delegates to the overload without configuration, so it throws NotSupportedException as
        /// well.
        /// </summary>
        public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message)
        {
            return SendMessage(Message);
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            var config = additionalConfigurations as CybersourceConfigurations;
            // This check sits before the try block, so the exception reaches the caller instead of
            // becoming a Failure result.
            if (config == null)
                throw new ArgumentException("CyberSource configuration is missing", "additionalConfigurations");

            // The id is escaped because it becomes a path segment. A null reference gives an empty
            // segment, e.g. "/pts/v2/payments//captures".
            string id = Uri.EscapeDataString(config.TranactionNo ?? string.Empty);
            string path = GetPath(Message, config.TxnTypeId, id);
            // A null message posts {}. Otherwise the body is the message's ToString text, and the
            // digest and the posted content use the same UTF-8 bytes.
            string body = Message == null ? "{}" : Message.ToString();
            var result = new CyberSourceRes { CyberSourceTxnTypeId = config.TxnTypeId };
            try
            {
                var uri = new Uri(BaseUrl + path);
                // The RFC 1123 time in UTC, culture-invariant. The same string goes into the
                // signing string and the Date header, so the two can't differ.
                string date = DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture);
                string digest;
                using (var sha = SHA256.Create())
                {
                    digest = "SHA-256=" + Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(body)));
                }
                // Matches the Host header HttpClient sends, which carries the port only when it
                // isn't the scheme's default. On https with port 443 this gives h; with port 8443
                // it gives h:8443.
                string host = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
                // The signing string's lines must keep the names and order given in the headers
                // field of the Signature header, which tells the receiver what the signature
                // covers.
                string signingString = "host: " + host + "\n" + "date: " + date + "\n" + "(request-target): post " + uri.PathAndQuery + "\n"
                    + "digest: " + digest + "\n" + "v-c-merchant-id: " + config.CyberMerchantId;
                string signature;
                // The secret is stored as Base64 and decoded into the HMAC key. A value that isn't
                // valid Base64 throws FormatException inside the try and ends as Failure.
                using (var hmac = new HMACSHA256(Convert.FromBase64String(config.CyberSourceSecretKey ?? string.Empty)))
                {
                    signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signingString)));
                }

                using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(ReadTimeout) })
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, uri)
                    {
                        Content = new StringContent(body, Encoding.UTF8, "application/json")
                    };
                    request.Headers.TryAddWithoutValidation("v-c-merchant-id", config.CyberMerchantId);
                    request.Headers.TryAddWithoutValidation("Date", date);
                    request.Headers.TryAddWithoutValidation("Digest", digest);
                    request.Headers.TryAddWithoutValidation("Signature", string.Format(
                        "keyid=\"{0}\", algorithm=\"HmacSHA256\", headers=\"host date (request-target) digest v-c-merchant-id\", signature=\"{1}\"",
                        config.CyberSourceKeyId, signature));

                    HttpResponseMessage response = client.SendAsync(request).Result;
                    result.ResponseCode = response.StatusCode;
                    result.Response = response.Content == null ? null : response.Content.ReadAsStringAsync().Result;
                    // Set for any HTTP status. A 4xx or 5xx answer reaches the caller through
                    // ResponseCode and Response.
                    result.RoutingResult = RoutingResult.Success;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                result.RoutingResult = RoutingResult.Failure;
            }
            return result;
        }

        /// <summary>The resource a request is posted to; id is the CyberSource id of the transaction it follows up.</summary>
        private static string GetPath(ExternalRequestBase message, CyberSourceConstants.TrasnactionType txnType, string id)
        {
            if (message is SetupPayerAuthReq) return "/risk/v1/authentication-setups";
            if (message is CheckEnrollmentReq) return "/risk/v1/authentications";
            if (message is ValidateAuthenticationReq) return "/risk/v1/authentication-results";
            if (message is DMReq) return "/risk/v1/decisions";
            if (message is TransactionSearchReq) return "/tss/v2/searches";
            if (message is TimeOutVoidReq) return "/pts/v2/voids";
            if (message is TimeOutReversalReq) return "/pts/v2/reversals";
            if (message is ProcessAuthorizationReversalReq) return "/pts/v2/payments/" + id + "/reversals";
            if (message is CapturePaymentReq) return "/pts/v2/payments/" + id + "/captures";
            if (message is ProcessCreditReq) return "/pts/v2/credits";
            if (message is RefundCaptureReq)
                return txnType == CyberSourceConstants.TrasnactionType.OCT ? "/pts/v2/captures/" + id + "/refunds" : "/pts/v2/payments/" + id + "/refunds";
            if (message is VoidPaymentReq) return "/pts/v2/payments/" + id + "/voids";
            if (message is VoidCaptureReq) return "/pts/v2/captures/" + id + "/voids";
            if (message is VoidRefundReq) return "/pts/v2/refunds/" + id + "/voids";
            if (message is VoidCreditReq) return "/pts/v2/credits/" + id + "/voids";
            // Any other message type, and a null message, is posted as a new payment.
            return "/pts/v2/payments";
        }
    }
}
