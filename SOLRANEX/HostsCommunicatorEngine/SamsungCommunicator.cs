using System;
using System.Net.Http;
using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.Samsung;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Samsung Pay's web checkout server (the host's address): creates a transaction for the merchant's service (the
    /// answer, its id, payment sheet and encryption key, in a SharedRes), and gives the payment credential of a paid one;
    /// its SDK script is at SdkUrl.
    /// </summary>
    public class SamsungCommunicator : HttpHostsCommunicator
    {
        public string SdkUrl
        {
            // Built from BaseUrl on every read.
            get { return BaseUrl + "/sdk.js"; }
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message)
        {
            HttpHostResponse answer = Post(Message, BaseUrl + "/transactions");
            // Every answer is tagged Purchase and routed as Success; a missing status becomes 0.
            return new SharedRes
            {
                SamsungTransactionType = SamsungConstants.TrasnactionType.Purchase,
                ResponseCode = answer.ResponseCode.GetValueOrDefault(),
                ResponseStr = answer.ResponseStr,
                RoutingResult = RoutingResult.Success
            };
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            return SendMessage(Message);
        }

        /// <summary>The payment credential of the transaction the payer paid (ref_id) for the merchant's service.</summary>
        public string PaymentCredential(string referenceId, string serviceId)
        {
            // ReadTimeout, in milliseconds, bounds the whole call; a timeout or non-success status
            // throws, wrapped in AggregateException by Result.
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(ReadTimeout) })
            {
                // Both ids are escaped so they can't alter the path or query; a null referenceId
                // throws ArgumentNullException, while a null serviceId is sent empty.
                return client.GetStringAsync(BaseUrl + "/transactions/paymentCredential/" + Uri.EscapeDataString(referenceId)
                    + "?serviceId=" + Uri.EscapeDataString(serviceId ?? string.Empty)).Result;
            }
        }
    }
}
