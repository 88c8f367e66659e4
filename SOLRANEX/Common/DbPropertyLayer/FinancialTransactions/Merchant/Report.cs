/*
 * Pairs a merchant export filter with the row it produces. The filter matches the paged totals
 * query without page size and number, and each row describes one transaction.
 */
using System;
using System.Runtime.Serialization;

namespace Common.DbPropertyLayer.FinancialTransactions.Merchant
{
    public class ExportToCSV_Model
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
        /// A long here, while the settlement and terminal-merchant entities hold the merchant
        /// reference as an int.
        /// </summary>
        [DataMember]
        public long MerchantRefId { get; set; }

        [DataMember]
        public string DateFrom { get; set; }

        [DataMember]
        public string DateTo { get; set; }
    }

    public class OrderTransactions
    {
        [DataMember]
        public String OrderID { get; set; }
        /// <summary>
        /// The date is carried as text, so sorting rows by it compares strings, not dates.
        /// </summary>
        [DataMember]
        public String TransactionDate { get; set; }
        [DataMember]
        public String TransactionStatus { get; set; }
        [DataMember]
        public string TransactionNumber { get; set; }
        [DataMember]
        public String TransactionCurrency { get; set; }
        [DataMember]
        public String PaymentMethod { get; set; }
        [DataMember]
        public String ConsumerMobileNumber { get; set; }
        [DataMember]
        public String TransactionType { get; set; }
        /// <summary>
        /// The only numeric field in the row; every other value is a string.
        /// </summary>
        [DataMember]
        public decimal TransactionAmount { get; set; }
    }
}
