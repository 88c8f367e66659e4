/*
 * Answer to a lookup fetch: the list of Lookup rows, serialized as a data contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.LookupMessages
{
    [DataContract]
    public class FetchLookupRes : TransformResponseBase
    {
        [DataMember]
        public List<Lookup> Lookup { get; set; }
    }
}
