using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.TransactionMessages
{
    /// <summary>The refund (or void) transaction the host approved, and its amount in minor units.</summary>
    [DataContract]
    public class RefundTransactionRes : TransformResponseBase
    {
        [DataMember]
        public long TransactionId { get; set; }

        /// <summary>
        /// Declared decimal though it holds minor units; read it together with DecimalFraction.
        /// </summary>
        [DataMember]
        public decimal RefundedAmount { get; set; }

        [DataMember]
        public int DecimalFraction { get; set; }
    }
}
