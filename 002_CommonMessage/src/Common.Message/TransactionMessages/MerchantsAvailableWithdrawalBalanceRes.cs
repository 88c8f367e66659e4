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

        /// <summary>Each merchant's amount that may be withdrawn (the bulk withdrawal page lists them).</summary>
        [DataMember]
        public List<MerchantAMSBalance> Merchant { get; set; }
    }
}
