/*
 * Holds a password, amount text, original amount and transaction ID for a void request.
 */
using System.ComponentModel.DataAnnotations;

namespace Portal.ViewModels
{
    public class TransactionVoidModel
    {
        public string UserPassword { get; set; }
        public string Amount { get; set; }
        public decimal OriginalTransactionAmount { get; set; }
        public int TxnId { get; set; }
    }
}
