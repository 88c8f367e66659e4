using Framework.Definitions;
using Newtonsoft.Json;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// Base of the PayLink (e-commerce) requests: the terminal and merchant, the local time and the secure hash over them.
    /// </summary>
    public class PayLinkRequestBase : RequestBase
    {
        /// <summary>
        /// JsonProperty keeps these base fields serialized by Json.NET when a derived request is
        /// marked DataContract, which makes members opt-in.
        /// </summary>
        [JsonProperty]
        public string TerminalId { get; set; }

        [JsonProperty]
        public string MerchantId { get; set; }

        [JsonProperty]
        public string DateTimeLocalTrxn { get; set; }

        /// <summary>
        /// Hash over the fields above, so it must be computed after they are set.
        /// </summary>
        [JsonProperty]
        public string SecureHash { get; set; }
    }
}
