/*
 * Declares no members, so only the response base's fields are returned.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SaveBulkDisputeRes : TransformResponseBase
    {
    }
}
