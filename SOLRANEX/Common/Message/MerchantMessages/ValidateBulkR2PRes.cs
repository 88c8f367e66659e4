/*
 * Reply message that adds no members to TransformResponseBase.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class ValidateBulkR2PRes : TransformResponseBase
    {
    }
}
