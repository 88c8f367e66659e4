using System.Collections.Generic;
using Newtonsoft.Json;

namespace Framework.Definitions
{
    /// <summary>
    /// Base of the responses an operation returns: the errors met and the ticket of the logged exception.
    /// </summary>
    public class ResponseBase
    {
        /// <summary>
        /// This stays null until errors are assigned; no list is created here.
        /// </summary>
        [JsonProperty]
        public List<string> Errors { get; set; }

        /// <summary>
        /// This is 0 when it is not set.
        /// </summary>
        [JsonProperty]
        public long ErrorTicket { get; set; }
    }
}
