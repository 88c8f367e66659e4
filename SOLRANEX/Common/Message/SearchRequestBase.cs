using Framework.Definitions.Transform;
using Newtonsoft.Json;

namespace Common.Message
{
    /// <summary>
    /// Base of the grid search requests: paging and sorting passed to the search procedures. JsonProperty (as in its bases)
    /// keeps them in the JSON of the search messages that are data contracts, which leave out members not marked so.
    /// </summary>
    public class SearchRequestBase : TransformRequestBase
    {
        /// <summary>
        /// These are ints, so a request that omits paging sends 0 for DisplayStart, DisplayLength
        /// and CurrentPage.
        /// </summary>
        [JsonProperty]
        public int DisplayStart { get; set; }

        [JsonProperty]
        public int DisplayLength { get; set; }

        /// <summary>
        /// SortCol and SortDir are passed on as given and are null when not sent.
        /// </summary>
        [JsonProperty]
        public string SortCol { get; set; }

        [JsonProperty]
        public string SortDir { get; set; }

        [JsonProperty]
        public int CurrentPage { get; set; }
    }
}
