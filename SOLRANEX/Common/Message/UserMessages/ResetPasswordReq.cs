/*
 * Carries a new password and its confirmation for one user. Both strings are sent as given, and
 * nothing here compares them.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class ResetPasswordReq : TransformRequestBase
    {
        [DataMember]
        public string ConfirmPassword { get; set; }

        [DataMember]
        public string NewPassword { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
