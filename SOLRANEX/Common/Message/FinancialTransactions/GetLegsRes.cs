/*
 * Response holding five long amounts for one transaction. They are merchant settlement, logistic
 * partner settlement, marketplace commission, logistic fees and a total. All are set by whoever
 * fills the response, and nothing here derives Total from the others.
 */
using Common.DbPropertyLayer.FinancialTransactions.Operation;
using System.Runtime.Serialization;
using Common.Message.CubeMessages.PayLink;

namespace Common.Message.FinancialTransactions
{
    [DataContract]
    public class GetLegsRes : PayLinkResponseBase
    {
        [DataMember]
        public long MerchantSettlement { get; set; }
        [DataMember]
        public long LogisticPartnerSettlement { get; set; }
        [DataMember]
        public long MarketplaceCommission { get; set; }
        [DataMember]
        public long LogisticFees { get; set; }
        [DataMember]
        public long Total { get; set; }
    }

   
}
