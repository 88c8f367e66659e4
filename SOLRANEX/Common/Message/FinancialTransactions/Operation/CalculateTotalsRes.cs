/*
 * Operations totals as decimals, including merchant settlements and returns after settlement. It
 * also holds one page of order transactions built from the operations row type.
 */
using Common.Constants;
using Common.Message.CubeMessages.PayLink;
using System.Runtime.Serialization;

namespace Common.Message.FinancialTransactions.Operation
{
    [DataContract]
    public class CalculateTotalsRes:PayLinkResponseBase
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
        /// <summary>
        /// This name resolves to Operation.OrderTransactionsDTO through the namespace, so each row
        /// carries the merchant name and scheduled time.
        /// </summary>
        [DataMember]
        public PaginatedResult<OrderTransactionsDTO> OrderTransactions { get; set; }
    }
   
}
