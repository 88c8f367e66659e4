using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    /// <summary>The portal's sign-in: the user name and password typed on Account/Login (RequestIp is the browser's).</summary>
    [DataContract]
    public class UserLoginReq : TransformRequestBase
    {
        /// <summary>
        /// Only these two members and the base request's members are serialized; nothing here trims
        /// or checks them.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}
