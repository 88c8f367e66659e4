/*
 * Response listing MerchantAMSBalance rows in a member named Merchant, with a DecimalFraction;
 * BulkMerchantWithdrawalAMSReq takes the same row type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class MerchantsAvailableWithdrawalBalanceRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public List<MerchantAMSBalance> Merchant { get; set; }
    }
}
