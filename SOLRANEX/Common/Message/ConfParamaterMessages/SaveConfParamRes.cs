/*
 * Response returning the Id of the saved configuration parameter, which reads 0 when unset.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.ConfParamaterMessages
{
    [DataContract]
    public class SaveConfParamRes : TransformResponseBase
    {
        [DataMember]
        public long Id { get; set; }
    }
}
