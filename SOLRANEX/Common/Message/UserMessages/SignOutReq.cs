using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    /// <summary>Ends the session of the signed-in user (CurrentUserId and SessionId of the request).</summary>
    [DataContract]
    public class SignOutReq : TransformRequestBase
    {
    }
}
