/*
 * Holds the transaction search's filters on top of whatever SearchRequestBase carries. These are
 * ids of bank, merchant, terminal and batch; text fields such as card, order and invoice numbers;
 * amount and date ranges; and flags. Nullable members and strings can be left unset, while the
 * value-type members always carry a value.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchTransactionReq : SearchRequestBase
    {
        [DataMember]
        public int? AggregatorId { get; set; }

        /// <summary>
        /// BankId is a plain long, so a request that names no bank sends 0.
        /// </summary>
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public int? BatchNumber { get; set; }

        [DataMember]
        public string BillNumber { get; set; }

        /// <summary>
        /// BinOnus and BinOffus are two separate flags, so both, either or neither may be set.
        /// </summary>
        [DataMember]
        public bool BinOffus { get; set; }

        [DataMember]
        public bool BinOnus { get; set; }

        [DataMember]
        public long? BulkBatchID { get; set; }

        [DataMember]
        public string CardNumber { get; set; }

        [DataMember]
        public bool HideCapturedAuthorize { get; set; }

        [DataMember]
        public int? HostRefID { get; set; }

        [DataMember]
        public string InvoiceNumber { get; set; }

        [DataMember]
        public string InvoiceReference { get; set; }

        [DataMember]
        public string MerchantAcquirerId { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public int? MerchantRefID { get; set; }

        [DataMember]
        public string Mobile { get; set; }

        [DataMember]
        public string NetworkReferenceNumber { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public int? ParentId { get; set; }

        /// <summary>The response code searched for; negative (the default) for any.</summary>
        [DataMember]
        public int ResponseCode { get; set; } = -1;

        [DataMember]
        public string STAN { get; set; }

        [DataMember]
        public int? SelectedMerchantRefId { get; set; }

        [DataMember]
        public decimal? SettlmentID { get; set; }

        [DataMember]
        public decimal? TerminalID { get; set; }

        [DataMember]
        public int TerminalTypeID { get; set; }

        /// <summary>
        /// TipfeesAdded and TerminalTypeID are plain ints rather than flags or nullable values, so
        /// an unset one arrives as 0.
        /// </summary>
        [DataMember]
        public int TipfeesAdded { get; set; }

        [DataMember]
        public int TotalCountParam { get; set; }

        [DataMember]
        public long TransId { get; set; }

        [DataMember]
        public int TransactionTypeId { get; set; }

        [DataMember]
        public string URN { get; set; }

        [DataMember]
        public int UserIdCanReund { get; set; }

        /// <summary>
        /// endDate is not nullable while startDate is, so the range always has an end value, which
        /// is DateTime.MinValue when left unset.
        /// </summary>
        [DataMember]
        public DateTime endDate { get; set; }

        /// <summary>
        /// maxAmount and minAmount are separate nullable bounds, so the amount range can be open at
        /// either end.
        /// </summary>
        [DataMember]
        public decimal? maxAmount { get; set; }

        [DataMember]
        public decimal? minAmount { get; set; }

        [DataMember]
        public DateTime? startDate { get; set; }
    }
}
