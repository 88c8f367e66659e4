/*
 * Carries a merchant's statement totals as five independent decimal sums. Nothing here computes
 * them or checks that they add up to each other.
 */
using System.Runtime.Serialization;
namespace Common.DbPropertyLayer.FinancialTransactions.Merchant
{
    public class CalculateTotals
    {
        /// <summary>
        /// There is no [DataContract] on the class, so DataContractSerializer treats it as a plain
        /// type and serializes its public read-write properties; the [DataMember] marks have no
        /// effect.
        /// </summary>
        [DataMember]
        public decimal AvailableBalance { get; set; }

        [DataMember]
        public decimal TotalSales { get; set; }

        [DataMember]
        public decimal TotalTransfer { get; set; }

        [DataMember]
        public decimal TotalCustomerRefund { get; set; }

        [DataMember]
        public decimal PendingMerchantRefunds { get; set; }

    }
}
