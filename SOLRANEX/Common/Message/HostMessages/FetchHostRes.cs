/*
 * Answers a host fetch with the Host itself and its list of HostBINs, both sent as data members.
 */
using System.Collections.Generic;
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
        public List<HostBINs> HostBINsList { get; set; }
    }
}
