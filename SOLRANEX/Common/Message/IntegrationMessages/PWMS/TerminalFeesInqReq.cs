namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Fees inquiry of a wallet payment at a terminal.
    /// </summary>
    public class TerminalFeesInqReq : PWMSIntegrationRequestBase
    {
        public decimal Amount { get; set; }

        public string MID { get; set; }

        /// <summary>
        /// TID is a decimal here, as in ConfirmMerchantTransferReq, but a string in
        /// StartMerchantTransferReq.
        /// </summary>
        public decimal TID { get; set; }

        public string MobileNumber { get; set; }

        public string PIN { get; set; }

        public int TxnType { get; set; }
    }
}
