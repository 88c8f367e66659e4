/*
 * Returns the host search result as one string in Hosts, not as a typed list.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class SearchHostRes : TransformResponseBase
    {
        [DataMember]
        public string Hosts { get; set; }
    }
}
