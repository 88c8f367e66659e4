/*
 * Answer to ReloadCachinRequest; it adds no members to TransformResponseBase.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.CubeMessages
{
    [DataContract]
    public class ReloadCachinResponse : TransformResponseBase
    {
    }
}
