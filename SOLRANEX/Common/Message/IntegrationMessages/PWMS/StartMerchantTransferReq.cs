namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Start of a transfer from a wallet (From) to a merchant; the PWMS sends the wallet holder an OTP.
    /// </summary>
    public class StartMerchantTransferReq : PWMSIntegrationRequestBase
    {
        public string OrderId { get; set; }

        /// <summary>
        /// TID is a string here but a decimal in ConfirmMerchantTransferReq and TerminalFeesInqReq.
        /// </summary>
        public string TID { get; set; }

        public string MID { get; set; }

        public string From { get; set; }

        public string PIN { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// These amounts match the fields of the same names in TerminalFeesInqRes and
        /// ConfirmMerchantTransferReq.
        /// </summary>
        public decimal ConvertedAmount { get; set; }

        public decimal ExchangeFeesAmount { get; set; }

        public decimal FeesAmount { get; set; }

        public bool IsPos { get; set; }

        public bool IsQR { get; set; }

        public string ConsumerMobileNumber { get; set; }

        public string StoreLabel { get; set; }

        public string LoyaltyNumber { get; set; }

        public string CustomerLabel { get; set; }

        public string PurposeOfTransaction { get; set; }
    }
}
