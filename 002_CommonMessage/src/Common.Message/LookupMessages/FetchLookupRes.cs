using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.LookupMessages
{
    [DataContract]
    public class FetchLookupRes : TransformResponseBase
    {
        [DataMember]
        public string Lookup { get; set; }
    }
}
