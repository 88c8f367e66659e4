/*
 * Wraps a single ReceiptModel for an Apple Pay transaction.
 */
namespace PayInterface.Models
{
    public class ApplePayTxnResponse
    {
        public ReceiptModel receiptModel { get; set; }
    }
}
