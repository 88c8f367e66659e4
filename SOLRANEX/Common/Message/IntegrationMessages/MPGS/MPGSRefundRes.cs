/*
 * Maps the MPGS refund response. It holds the top-level result, timeOfRecord and version, plus
 * nested order, response-code, authorization and source-of-funds blocks. ToString returns the
 * object as Newtonsoft JSON.
 */
using Newtonsoft.Json;
using System;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSRefundRes : ExternalResponseBase
    {
        public AuthorizationResponse authorizationResponse { get; set; }
        public string gatewayEntryPoint { get; set; }
        public string merchant { get; set; }
        public OrderRefund order { get; set; }
        public ResponseRefund response { get; set; }
        public string result { get; set; }
        public SourceOfFundsRefund sourceOfFunds { get; set; }
        /// <summary>
        /// timeOfRecord is a non-nullable DateTime, so if it is never set, for example because the
        /// reply omits it, it stays DateTime.MinValue.
        /// </summary>
        public DateTime timeOfRecord { get; set; }
        public TransactionRefund transaction { get; set; }        
        public string version { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class ChargebackRefund
    {
        public decimal amount { get; set; }
        public string currency { get; set; }
    }

    /// <summary>
    /// The Refund suffix keeps these types apart from same-shaped types such as ExpiryVoidRes in
    /// this namespace, where a repeated class name would not compile.
    /// </summary>
    public class CardSecurityCodeRefund
    {
        public string acquirerCode { get; set; }
        public string gatewayCode { get; set; }
    }

    public class ResponseRefund
    {
        public string acquirerCode { get; set; }
        /// <summary>
        /// cardSecurityCode nests a second acquirer/gateway code pair below the response's own
        /// pair, so read each pair from the level it belongs to.
        /// </summary>
        public CardSecurityCodeRefund cardSecurityCode { get; set; }
        public string gatewayCode { get; set; }
    }

    public class ExpiryRefund
    {
        public string month { get; set; }
        public string year { get; set; }
    }

    public class ProvidedRefund
    {
        public CardRefund card { get; set; }
    }

    public class SourceOfFundsRefund
    {        
        public Provided provided { get; set; }
        public string type { get; set; }
    }
}
