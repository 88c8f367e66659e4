using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message
{
    /// <summary>Base of the grid search requests: paging and sorting passed to the search procedures.</summary>
    public class SearchRequestBase : TransformRequestBase
    {
        [DataMember]
        public int DisplayStart { get; set; }

        [DataMember]
        public int DisplayLength { get; set; }

        [DataMember]
        public string SortCol { get; set; }

        [DataMember]
        public string SortDir { get; set; }

        [DataMember]
        public int CurrentPage { get; set; }
    }
}
