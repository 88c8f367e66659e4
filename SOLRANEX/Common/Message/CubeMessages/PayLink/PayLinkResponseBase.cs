using Framework.Definitions;
using Newtonsoft.Json;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// Base of the PayLink responses: whether it succeeded and the message to show.
    /// </summary>
    public class PayLinkResponseBase : ResponseBase
    {
        /// <summary>
        /// JsonProperty keeps these fields in the JSON of derived responses marked DataContract.
        /// </summary>
        [JsonProperty]
        public bool Success { get; set; }

        [JsonProperty]
        public string Message { get; set; }
    }
}
