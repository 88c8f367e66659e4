/*
 * Carries the result of fetching all hosts: a list of every host and a second host list,
 * HostsMigsMpgs, both serialized as data members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class FetchAllHostRes : TransformResponseBase
    {
        [DataMember]
        public List<Host> Hosts { get; set; }

        [DataMember]
        public List<Host> HostsMigsMpgs { get; set; }
    }
}
