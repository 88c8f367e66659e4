/*
 * Response carrying one SystemPrefrence entity, the requested bank's settings, in the member named
 * Prefrence.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SysPrefrencesMessages
{
    [DataContract]
    public class FetchSysPrefrenceRes : TransformResponseBase
    {
        [DataMember]
        public SystemPrefrence Prefrence { get; set; }
    }
}
