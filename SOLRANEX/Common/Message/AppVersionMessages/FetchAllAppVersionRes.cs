/*
 * Response carrying the application versions found for a FetchAllAppVersionReq, serialized as a
 * data contract list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AppVersionMessages
{
    [DataContract]
    public class FetchAllAppVersionRes : TransformResponseBase
    {
        [DataMember]
        public List<ApplicationVersion> AppVersions { get; set; }
    }
}
