using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    /// <summary>
    /// MPGS's answer to any operation (authorize, pay, capture, refund, void, 3-D Secure), with the order and
    /// transaction ids the host sent it for.
    /// </summary>
    public class MPGSRes : ExternalResponseBase
    {
        public string result { get; set; }
        public string merchant { get; set; }
        public MPGSResResponse response { get; set; }
        public MPGSResAuthorizationResponse authorizationResponse { get; set; }
        public MPGStransaction transaction { get; set; }
        public order order { get; set; }
        public MPGResSourceOfFunds sourceOfFunds { get; set; }
        public MPGSAuthentication authentication { get; set; }

        /// <summary>
        /// JSON key "3DSecure" starts with a digit, which no C# name can, hence the attribute.
        /// </summary>
        [JsonProperty("3DSecure")]
        public _3DSecure _3DSecure { get; set; }

        [JsonProperty("3DSecureId")]
        public string _3DSecureId { get; set; }

        public MPGSResError error { get; set; }

        /// <summary>Order and transaction ids at MPGS (set by the host, not part of the answer).</summary>
        public string OrderId { get; set; }
        public string TransactionId { get; set; }

        /// <summary>
        /// Output includes OrderId and TransactionId too, since neither is excluded from
        /// serialisation.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
