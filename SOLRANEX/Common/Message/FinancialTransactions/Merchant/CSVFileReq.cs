/*
 * Merchant-side filter for a CSV export of order transactions. It filters by order id, type,
 * platform, status and a date range.
 */
using Common.Constants;
using Common.Message.CubeMessages.PayLink;
using System.Runtime.Serialization;

namespace Common.Message.FinancialTransactions.Merchant
{
    public class CSVFileReq : PayLinkRequestBase
    {
        [DataMember]
        public string OrderId { get; set; }
        [DataMember]
        public string TransactionType { get; set; }
        [DataMember]
        public string Platform { get; set; }
        [DataMember]
        public string TransactionStatus { get; set; }
        /// <summary>
        /// The dates stay strings here, so their format is set by the code that reads them.
        /// </summary>
        [DataMember]
        public string DateFrom { get; set; }
        [DataMember]
        public string DateTo { get; set; }
    }

}
