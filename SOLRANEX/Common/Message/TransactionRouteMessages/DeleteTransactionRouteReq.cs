/*
 * Names the transaction route to delete by its long id and carries nothing else.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionRouteMessages
{
    [DataContract]
    public class DeleteTransactionRouteReq : TransformRequestBase
    {
        [DataMember]
        public long Id { get; set; }
    }
}
