using Newtonsoft.Json;

namespace Framework.Definitions.Transform
{
    /// <summary>
    /// Base of the portal's management requests: whether the result is wanted as an exported file.
    /// </summary>
    public class TransformRequestBase : RequestBase
    {
        /// <summary>
        /// Serialized only through JsonProperty; whether the result is an export file.
        /// </summary>
        [JsonProperty]
        public bool IsForExport { get; set; }

        /// <summary>
        /// Set independently of IsForExport; nothing here makes one flag imply the other.
        /// </summary>
        [JsonProperty]
        public bool IsForPDFExport { get; set; }
    }
}
