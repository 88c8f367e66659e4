/*
 * Carries a payment receipt: merchant and payer, several references, message and outcome. Amount
 * and TxnDate are text, already formatted for display.
 */
namespace Portal.ViewModels
{
    public class ReceiptViewModel
    {
        public string Amount { get; set; }
        public string MerchantId { get; set; }
        public string MerchantName { get; set; }
        public string MerchantReference { get; set; }
        public string Message { get; set; }
        public string NetworkReference { get; set; }
        public string PayerAccount { get; set; }
        public string PayerName { get; set; }
        public string ReferenceNumber { get; set; }
        public bool Success { get; set; }
        public string SystemReference { get; set; }
        public string TxnDate { get; set; }
    }
}
