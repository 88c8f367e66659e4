namespace PayInterface.Models
{
    /// <summary>The receipt of a payment, shown to the payer and sent back to the merchant's call-back URL with SecureHash.</summary>
    public class ReceiptModel
    {
        public bool IsCard { get; set; }
        public bool IsMVisaPaid { get; set; }
        public bool IsTahweelPaid { get; set; }
        public bool IsMoMoPayPaid { get; set; }
        public string ReferenceNumber { get; set; }
        public string ExternalTxnId { get; set; }
        public string SystemReference { get; set; }
        public string NetworkReference { get; set; }
        public string MerchantReference { get; set; }
        public string TxnDate { get; set; }
        /// <summary>The amount in the currency's minor unit.</summary>
        public string Amount { get; set; }
        public string Currency { get; set; }
        public string FormattedAmountWithCurrency { get; set; }
        public string PaidThrough { get; set; }
        public string PayerAccount { get; set; }
        public string PayerName { get; set; }
        public string ProviderSchemeName { get; set; }
        /// <summary>The Cube's display data of the payment (base64 JSON).</summary>
        public string DisplayDataStr { get; set; }
        public string TokenCustomerId { get; set; }
        public string TokenCard { get; set; }
        public string CallBackURL { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string SecureHash { get; set; }
    }
}
