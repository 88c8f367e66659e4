using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    /// <summary>
    /// The signed-in user and his session, or, when the login asks for a verification code, only his UserId with
    /// IsOtpRequired (the code was sent to him; ValidateOtp completes the sign-in).
    /// </summary>
    [DataContract]
    public class UserLoginRes : TransformResponseBase
    {
        /// <summary>
        /// The only member a client needs when IsOtpRequired is true; it goes back unchanged as
        /// ValidateOtpReq.UserId.
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public bool IsOtpRequired { get; set; }

        [DataMember]
        public UserProfile User { get; set; }

        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public bool ForceChangePassword { get; set; }
    }
}
