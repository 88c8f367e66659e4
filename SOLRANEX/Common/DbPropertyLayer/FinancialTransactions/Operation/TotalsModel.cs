/*
 * Carries operation-wide totals as five independent decimal sums, such as merchant settlement and
 * returns after settlement. Nothing here derives them or checks that they reconcile.
 */
using System.Runtime.Serialization;
namespace Common.DbPropertyLayer.FinancialTransactions.Operation
{
    public class CalculateTotals
	{
        [DataMember]
        public decimal TotalSales { get; set; }
        
        [DataMember]
        public decimal AvailableBalance { get; set; }
        
        [DataMember]
        public decimal TotalMerchantSettlement { get; set; }
        
        [DataMember]
        public decimal TotalCustomerRefund { get; set; }
        
        [DataMember]
        public decimal TotalReturnsAfterSettlement { get; set; }
    }
}
