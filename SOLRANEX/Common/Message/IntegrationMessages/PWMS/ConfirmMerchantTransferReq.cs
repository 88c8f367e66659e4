namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Confirmation of a started transfer with the OTP (VerificationCode) the wallet holder got.
    /// </summary>
    public class ConfirmMerchantTransferReq : PWMSIntegrationRequestBase
    {
        public string From { get; set; }

        public string MID { get; set; }

        /// <summary>
        /// TID is a decimal here but a string in StartMerchantTransferReq, so it has to be
        /// converted between the two.
        /// </summary>
        public decimal TID { get; set; }

        public string OrderId { get; set; }

        public decimal Amount { get; set; }

        public bool IsQR { get; set; }

        /// <summary>
        /// The TxnId that StartMerchantTransferRes returned for the transfer being confirmed.
        /// </summary>
        public long TxnId { get; set; }

        public string VerificationCode { get; set; }

        public decimal ConvertedAmount { get; set; }

        public decimal ExchangeFeesAmount { get; set; }

        public decimal FeesAmount { get; set; }
    }
}
