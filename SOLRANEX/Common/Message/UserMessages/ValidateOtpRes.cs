using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    /// <summary>The signed-in user and his session once the verification code is accepted.</summary>
    [DataContract]
    public class ValidateOtpRes : TransformResponseBase
    {
        /// <summary>
        /// Same meaning as in UserLoginRes for a login that needs no verification code.
        /// </summary>
        [DataMember]
        public UserProfile User { get; set; }

        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public bool ForceChangePassword { get; set; }
    }
}
