/*
 * Declares no members, so the result is only what the response base carries.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class ResetPasswordRes : TransformResponseBase
    {
    }
}
