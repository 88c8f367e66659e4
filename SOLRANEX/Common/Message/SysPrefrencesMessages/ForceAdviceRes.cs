/*
 * Response to a force-advice request with no fields of its own.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SysPrefrencesMessages
{
    [DataContract]
    public class ForceAdviceRes : TransformResponseBase
    {
    }
}
