/*
 * Search filter for MoMo Pay refund stages by date, master transaction, merchant, terminal and
 * transaction id, all nullable.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchMomoPayRefundTransactionDetailsReq : SearchRequestBase
    {
        [DataMember]
        public DateTime? DateTime { get; set; }

        [DataMember]
        public long? MasterTransactionId { get; set; }

        /// <summary>
        /// MerchantId and TerminalId are long? here, while MomoPayRefundTransactionDetailsViewModel
        /// holds them as decimal?.
        /// </summary>
        [DataMember]
        public long? MerchantId { get; set; }

        [DataMember]
        public long? TerminalId { get; set; }

        [DataMember]
        public long? TransactionId { get; set; }
    }
}
