using PayInterface.Enums;

namespace PayInterface.Models
{
    /// <summary>A light-box payment without a payment order: what the pay page is built from.</summary>
    public class GetOrderDetailsModelWithoutOrderIdReq
    {
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string MerchantName { get; set; }
        public string MerchantReference { get; set; }
        public string TerminalPublicKey { get; set; }
        public decimal Amount { get; set; }
        public int? Currency { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public bool Is3DS { get; set; }
        public bool IsPayOnDelivery { get; set; }
        /// <summary>Minutes the QR code stays valid.</summary>
        public string Validity { get; set; }
    }
}
