/*
 * Holds two unrelated carriers: the split of an order into settlement, commission and fee legs as
 * whole-number longs, and a callback's status with its raw request and response text.
 */
using System.Runtime.Serialization;
namespace Common.DbPropertyLayer.FinancialTransactions.Operation
{
    public class Legs
	{
        [DataMember]
        public long MerchantSettlement { get; set; }
        [DataMember]
        public long LogisticPartnerSettlement { get; set; }
        [DataMember]
        public long MarketplaceCommission { get; set; }
        [DataMember]
        public long LogisticFees { get; set; }
        /// <summary>
        /// Set on its own; nothing here checks that it equals the sum of the four legs.
        /// </summary>
        [DataMember]
        public long Total { get; set; }
    }

    public class RequestAndResponce
    {
        [DataMember]
        public int CallBackStatus { get; set; }
        [DataMember]
        public string ResponseStr { get; set; }
        [DataMember]
        public string RequestStr { get; set; }
    }
}
