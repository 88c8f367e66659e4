/*
 * Holds the external transaction ID, the captured amount as text and the original amount.
 */
using System.Web;

namespace Portal.ViewModels
{
    public class SuccessTransactionCaptureModel
    {
        public string ExternalTxnId { get; set; }
        public string CaptureAmount { get; set; }
        public decimal OriginalTransactionAmount { get; set; }
    }
}
