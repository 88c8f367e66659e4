/*
 * Holds the external ID, reason, refunded amount as text, original amount, a void flag and a
 * decimal-places setting for a refund.
 */
using System.Web;

namespace Portal.ViewModels
{
    public class SuccessTransactionRefundModel
    {
        public string ExternalTxnId { get; set; }
        public string RefundReason { get; set; }
        public string RefunddedAmount { get; set; }
        public decimal OriginalTransactionAmount { get; set; }
        public bool IsVoid { get; set; }
        public int DecimalFraction { get; set; }
    }
}
