/*
 * Request naming one application version by its integer id for fetching.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.AppVersionMessages
{
    [DataContract]
    public class FetchAppVersionReq : TransformRequestBase
    {
        [DataMember]
        public int AppVersionId { get; set; }
    }
}
