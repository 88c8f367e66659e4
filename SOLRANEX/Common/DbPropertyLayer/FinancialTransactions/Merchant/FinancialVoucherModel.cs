/*
 * Describes a paged query over one merchant's transactions: optional text filters, the merchant
 * reference, a date range kept as strings, and a page size and page number.
 */
using System.Runtime.Serialization;

namespace Common.DbPropertyLayer.FinancialTransactions.Merchant
{
    public class CalculateTotals_Model
    {
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string TransactionType { get; set; }

        [DataMember]
        public string Platform { get; set; }

        [DataMember]
        public string TransactionStatus { get; set; }

        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public string DateFrom { get; set; }

        [DataMember]
        public string DateTo { get; set; }

        /// <summary>
        /// No default or bound is set, so zero or negative paging values reach the consumer
        /// unchanged.
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public int PageNumber { get; set; }
    }
}
