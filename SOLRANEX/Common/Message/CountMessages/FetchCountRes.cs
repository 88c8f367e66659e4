/*
 * Response returning the count as an EntityCount, named through global:: so that the Framework
 * namespace resolves from the root.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.CountMessages
{
    [DataContract]
    public class FetchCountRes : TransformResponseBase
    {
        [DataMember]
        public global::Framework.Definitions.EntityCount EntityCount { get; set; }
    }
}
