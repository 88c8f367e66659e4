/*
 * Requests one host by HostId and HostRefId, both sent as serialized data members.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class FetchHostReq : TransformRequestBase
    {
        [DataMember]
        public int HostId { get; set; }

        [DataMember]
        public int HostRefId { get; set; }
    }
}
