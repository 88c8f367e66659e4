/*
 * Sets a user's status by UserId. Status is nullable, so a request may carry no status at all.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class ActivateUserReq : TransformRequestBase
    {
        [DataMember]
        public int? Status { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
