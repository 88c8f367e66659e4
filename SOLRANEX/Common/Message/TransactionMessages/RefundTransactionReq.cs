using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.TransactionMessages
{
    /// <summary>
    /// A refund (or void) of an approved transaction from the Portal (Transaction/RefundTransaction): the amount in major
    /// units; a void gives back what is not yet refunded.
    /// </summary>
    [DataContract]
    public class RefundTransactionReq : TransformRequestBase
    {
        [DataMember]
        public long TransactionId { get; set; }

        /// <summary>
        /// A decimal in major units, while RefundTransactionRes.RefundedAmount comes back in minor
        /// units, so the two can't be compared directly.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string RefundReason { get; set; }

        [DataMember]
        public bool IsVoid { get; set; }
    }
}
