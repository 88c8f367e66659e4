/*
 * Receipt response: the TransactionReceipt record, a message format string, the transaction type
 * name, a DecimalFraction, a RefundButton integer and an optional remaining refund amount.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchTransactionReceiptRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        /// <summary>
        /// A string here, whereas FetchTransactionRes carries its message format as a
        /// MessageFormat-typed member.
        /// </summary>
        [DataMember]
        public string MessageFormat { get; set; }

        [DataMember]
        public TransactionReceipt Receipt { get; set; }

        [DataMember]
        public int RefundButton { get; set; }

        [DataMember]
        public decimal? RemainingRefundAmount { get; set; }

        [DataMember]
        public string TransactionTypeName { get; set; }
    }
}
