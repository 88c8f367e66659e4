using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.UserMessages
{
    /// <summary>
    /// Saves a user profile as given (used to delete a user).
    /// </summary>
    [DataContract]
    public class SaveUserReq : TransformRequestBase
    {
        /// <summary>
        /// The whole profile is serialized, so members left unset go out as their defaults.
        /// </summary>
        [DataMember]
        public UserProfile User { get; set; }
    }
}
