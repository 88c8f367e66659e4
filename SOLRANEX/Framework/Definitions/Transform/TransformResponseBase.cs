using Newtonsoft.Json;

namespace Framework.Definitions.Transform
{
    /// <summary>
    /// Base of the portal's management responses: the result, the grid's total row count and the exported file.
    /// </summary>
    public class TransformResponseBase : ResponseBase
    {
        /// <summary>
        /// Starts as SuccessEnum.None, so a response no handler touched carries None.
        /// </summary>
        [JsonProperty]
        public SuccessEnum Success { get; set; } = SuccessEnum.None;

        [JsonProperty]
        public int TotalCount { get; set; }

        [JsonProperty]
        public string ExportFileUrl { get; set; }
    }
}
