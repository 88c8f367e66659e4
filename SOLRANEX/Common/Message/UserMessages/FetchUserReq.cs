/*
 * Asks for one user by UserId, an int that is 0 when unset.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class FetchUserReq : TransformRequestBase
    {
        [DataMember]
        public int UserId { get; set; }
    }
}
