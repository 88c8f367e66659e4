/*
 * Receipt request for one transaction id, with a flag asking for the remaining refundable amount.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchTransactionReceiptReq : TransformRequestBase
    {
        [DataMember]
        public bool ShowRemainingRefundAmount { get; set; }

        [DataMember]
        public long TransId { get; set; }
    }
}
