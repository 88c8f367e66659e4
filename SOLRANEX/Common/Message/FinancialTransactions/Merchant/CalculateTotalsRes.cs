/*
 * Merchant totals as decimal fields, plus one page of matching order transactions wrapped in
 * PaginatedResult.
 */
using System.Runtime.Serialization;
using Common.Constants;
using Common.Message.CubeMessages.PayLink;

namespace Common.Message.FinancialTransactions.Merchant
{
    [DataContract]
    public class CalculateTotalsRes : PayLinkResponseBase
    {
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
        /// <summary>
        /// Holds the page chosen by PageSize and PageNumber in CalculateTotalsReq, apart from the
        /// decimal totals above.
        /// </summary>
        [DataMember]
        public PaginatedResult<OrderTransactionsDTO> OrderTransactions { get; set; }
    }

}
