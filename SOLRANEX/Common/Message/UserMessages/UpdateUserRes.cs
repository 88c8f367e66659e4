/*
 * Returns the int id of the updated user beside what the response base carries.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class UpdateUserRes : TransformResponseBase
    {
        [DataMember]
        public int UserId { get; set; }
    }
}
