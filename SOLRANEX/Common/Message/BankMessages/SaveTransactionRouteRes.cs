/*
 * Response with no members of its own beyond those of TransformResponseBase.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class SaveTransactionRouteRes : TransformResponseBase
    {
    }
}
