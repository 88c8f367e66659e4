/*
 * Holds refund input: password, reason, amount text, original amount, transaction ID and channel,
 * card number, expiry and CVV2 as strings, void and token flags, and an optional remaining
 * refundable amount.
 */
using System.ComponentModel.DataAnnotations;

namespace Portal.ViewModels
{
    public class TransactionRefundModel
    {
        public string UserPassword { get; set; }
        public string RefundReason { get; set; }
        public string Amount { get; set; }
        public decimal OriginalTransactionAmount { get; set; }
        public int TxnId { get; set; }
        public int TransactionChannel { get; set; }
        public string PAN { get; set; }
        public string ExpiryDate { get; set; }
        public string CVV2 { get; set; }
        public bool UserCanVoid { get; set; }
        public bool HasToken { get; set; }
        public decimal? RemainingRefundAmount { get; set; }
    }
}
