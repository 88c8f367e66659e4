/*
 * Returns the rows of a transfer-after-delivery search, and each TransferAfterDeliveryTransaction
 * also carries the search's total row count.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchTransferAfterDeliveryTransactionRes : TransformResponseBase
    {
        [DataMember]
        public System.Collections.Generic.List<TransferAfterDeliveryTransaction> TransferAfterDeliveryList { get; set; }
    }
}
