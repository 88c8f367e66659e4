/*
 * Bulk withdrawal request for a bank: the MerchantAMSBalance rows involved and one decimal
 * withdrawal amount, a single value for the whole list rather than one per row.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class BulkMerchantWithdrawalAMSReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public List<MerchantAMSBalance> MerchantAMSBalance { get; set; }

        [DataMember]
        public decimal WithdrawalAmount { get; set; }
    }
}
