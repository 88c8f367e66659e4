/*
 * Response whose single flag, IsLoggedIn, reports the login state and defaults to false.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SysPrefrencesMessages
{
    [DataContract]
    public class GetNPSLoggedinStatusRes : TransformResponseBase
    {
        [DataMember]
        public bool IsLoggedIn { get; set; }
    }
}
