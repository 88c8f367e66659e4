namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// The transfer started, waiting for its OTP.
    /// </summary>
    public class StartMerchantTransferRes : PWMSIntegrationResponseBase
    {
        /// <summary>
        /// Keep this TxnId, because ConfirmMerchantTransferReq sends it back with the OTP.
        /// </summary>
        public long TxnId { get; set; }
    }
}
