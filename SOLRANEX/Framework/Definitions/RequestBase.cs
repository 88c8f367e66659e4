using Newtonsoft.Json;

namespace Framework.Definitions
{
    /// <summary>
    /// Base of the requests an operation executes: the caller's identity, session and language.
    /// </summary>
    public class RequestBase
    {
        /// <summary>
        /// The JsonProperty attributes make Newtonsoft.Json include each member even under opt-in
        /// serialization.
        /// </summary>
        [JsonProperty]
        public int? CurrentUserId { get; set; }

        [JsonProperty]
        public long? CurrentUserBankId { get; set; }

        [JsonProperty]
        public string SessionId { get; set; }

        [JsonProperty]
        public string AuditLogSessionId { get; set; }

        [JsonProperty]
        public string RequestIp { get; set; }

        [JsonProperty]
        public long? PipelineParentId { get; set; }

        [JsonProperty]
        public string RequestLanguage { get; set; }

        [JsonProperty]
        public bool NotAllowLocalization { get; set; }
    }
}
