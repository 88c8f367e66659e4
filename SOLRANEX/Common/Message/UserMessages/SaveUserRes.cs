/*
 * Returns the int UserId of the saved user, beside what the response base carries.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class SaveUserRes : TransformResponseBase
    {
        [DataMember]
        public int UserId { get; set; }
    }
}
