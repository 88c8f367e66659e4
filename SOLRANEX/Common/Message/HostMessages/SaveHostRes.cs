/*
 * Answers a host save and adds no fields to its base response.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class SaveHostRes : TransformResponseBase
    {
    }
}
