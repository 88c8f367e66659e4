/*
 * Response returning the id of the saved application version, held in AppVesionId as a long.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.AppVersionMessages
{
    [DataContract]
    public class SaveAppVersionRes : TransformResponseBase
    {
        [DataMember]
        public long AppVesionId { get; set; }
    }
}
