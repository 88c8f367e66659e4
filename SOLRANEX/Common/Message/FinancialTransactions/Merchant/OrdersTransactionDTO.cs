/*
 * One order transaction row as shown to a merchant. Every field except the amount is a string, so
 * dates and statuses arrive already formatted.
 */
using System.Runtime.Serialization;

namespace Common.Message.FinancialTransactions.Merchant
{
    public class OrderTransactionsDTO
    { 
        [DataMember]
        public string OrderID { get; set; }
        [DataMember]
        public string TransactionDate { get; set; }
        [DataMember]
        public string TransactionStatus { get; set; }
        [DataMember]
        public string TransactionNumber { get; set; }
        [DataMember]
        public string TransactionCurrency { get; set; }
        [DataMember]
        public string PaymentMethod { get; set; }
        [DataMember]
        public string ConsumerMobileNumber { get; set; }
        [DataMember]
        public string TransactionType { get; set; }
        /// <summary>
        /// Decimal, so fractional amounts stay exact; the currency is carried separately in
        /// TransactionCurrency.
        /// </summary>
        [DataMember]
        public decimal TransactionAmount { get; set; }
    }
}
