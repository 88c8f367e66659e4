/*
 * Response returning a single configuration parameter in ConfParam, null when the server sets
 * none.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.ConfParamaterMessages
{
    [DataContract]
    public class FetchConfParamRes : TransformResponseBase
    {
        [DataMember]
        public ConfParameter ConfParam { get; set; }
    }
}
