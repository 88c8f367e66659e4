/*
 * Sends a host to be saved together with its HostBINs list, both as data members of the request.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class SaveHostReq : TransformRequestBase
    {
        [DataMember]
        public Host Host { get; set; }

        [DataMember]
        public List<HostBINs> HostBINs { get; set; }
    }
}
