/*
 * Holds the external transaction ID and the original amount of a void.
 */
using System.Web;

namespace Portal.ViewModels
{
    public class SuccessTransactionVoidModel
    {
        public string ExternalTxnId { get; set; }
        public decimal OriginalTransactionAmount { get; set; }
    }
}
