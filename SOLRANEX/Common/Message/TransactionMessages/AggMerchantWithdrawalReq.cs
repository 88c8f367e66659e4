/*
 * Withdrawal request for aggregator merchants: a list of AggAMSTransactionSearch balance rows, an
 * optional aggregator id and one decimal withdrawal amount.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class AggMerchantWithdrawalReq : TransformRequestBase
    {
        [DataMember]
        public List<AggAMSTransactionSearch> AggAMSMerchantBalance { get; set; }

        [DataMember]
        public long? AggregatorId { get; set; }

        [DataMember]
        public decimal WithdrawalAmount { get; set; }
    }
}
