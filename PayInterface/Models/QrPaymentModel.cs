namespace PayInterface.Models
{
    /// <summary>The wallet payment of the pay page: the order's QR code and the request-to-pay number.</summary>
    public class QrPaymentModel
    {
        public string QrData { get; set; }
        /// <summary>The QR code as a PNG data URL.</summary>
        public string QrImage { get; set; }
        public long TxnId { get; set; }
        public string OrderId { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string CallBackUrl { get; set; }
        public string Message { get; set; }
        /// <summary>The payer's mobile number or wallet alias for a request to pay.</summary>
        public string R2PValue { get; set; }
    }
}
