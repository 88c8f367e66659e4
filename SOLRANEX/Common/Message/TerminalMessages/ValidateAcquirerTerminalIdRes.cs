/*
 * Declares no members, so the response is only what TransformResponseBase carries.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class ValidateAcquirerTerminalIdRes : TransformResponseBase
    {
    }
}
