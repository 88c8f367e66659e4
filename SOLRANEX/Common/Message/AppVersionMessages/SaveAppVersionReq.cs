/*
 * Request carrying a whole application version entity to be saved through the transform service.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AppVersionMessages
{
    [DataContract]
    public class SaveAppVersionReq : TransformRequestBase
    {
        [DataMember]
        public ApplicationVersion AppVersion { get; set; }
    }
}
