using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    /// <summary>The verification code the user received after UserLogin answered IsOtpRequired.</summary>
    [DataContract]
    public class ValidateOtpReq : TransformRequestBase
    {
        /// <summary>
        /// The UserId from the UserLoginRes that answered IsOtpRequired.
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string VerificationCode { get; set; }
    }
}
