/*
 * Defines the operation-side report contracts: two filters, one for CSV export and one for paged
 * totals that adds page size and number, plus two row shapes for export lines and order
 * transactions. The filters narrow results by order, merchant mobile number or name, type,
 * platform and bank, and keep the date range as strings. Row fields are text, except the order
 * row's decimal amount and the DateTime transfer time in both rows.
 */
using System;
using System.Runtime.Serialization;

namespace Common.DbPropertyLayer.FinancialTransactions.Operation
{
    /// <summary>
    /// Shares its name with the merchant-side export filter in another namespace, so a file that
    /// imports both namespaces must qualify the name.
    /// </summary>
    public class ExportToCSV_Model
    {
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string MerchantMobileNumber { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public string TransactionType { get; set; }

        [DataMember]
        public string Platform { get; set; }

        /// <summary>
        /// BankId is a long in this filter but a string in the export row below, so copying between
        /// them needs a conversion.
        /// </summary>
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string DateFrom { get; set; }

        [DataMember]
        public string DateTo { get; set; }
    }

    /// <summary>
    /// One exported line; unlike the order transaction row, it has no amount field.
    /// </summary>
    public class ExportToCSV
    {
        [DataMember]
        public String OrderID { get; set; }
        [DataMember]
        public String TransactionDate { get; set; }
        [DataMember]
        public string TransactionNumber { get; set; }
        [DataMember]
        public String TransactionCurrency { get; set; }
        [DataMember]
        public String PaymentType { get; set; }
        [DataMember]
        public String TransactionType { get; set; }
        [DataMember]
        public String MerchantMobileNumber { get; set; }
        [DataMember]
        public String BankId { get; set; }
        [DataMember]
        public String MerchantName { get; set; }
        [DataMember]
        public String TransactionStatus { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset row holds DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public DateTime TransferDateTime { get; set; }
    }



    public class CalculateTotals_Model
    {
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string MerchantMobileNumber { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public string TransactionType { get; set; }

        [DataMember]
        public string Platform { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string DateFrom { get; set; }

        [DataMember]
        public string DateTo { get; set; }

        /// <summary>
        /// Both paging fields start at zero, and nothing here bounds them.
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public int PageNumber { get; set; }
    }


    public class OrderTransactions
    {
        [DataMember]
        public String OrderID { get; set; }
        [DataMember]
        public String TransactionDate { get; set; }
        [DataMember]
        public string TransactionNumber { get; set; }
        [DataMember]
        public Decimal TransactionAmount { get; set; }
        [DataMember]
        public String TransactionCurrency { get; set; }
        [DataMember]
        public String PaymentMethod { get; set; }
        [DataMember]
        public String TransactionType { get; set; }
        [DataMember]
        public String ConsumerMobileNumber { get; set; }
        [DataMember]
        public String MerchantMobileNumber { get; set; }
        [DataMember]
        public String MerchantName { get; set; }
        [DataMember]
        public String TransactionStatus { get; set; }
        [DataMember]
        public DateTime TransferDateTime { get; set; }
    }
}
