using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class FetchHostRes : TransformResponseBase
    {
        [DataMember]
        public Host Host { get; set; }

        [DataMember]
        public string HostBINsList { get; set; }
    }
}
