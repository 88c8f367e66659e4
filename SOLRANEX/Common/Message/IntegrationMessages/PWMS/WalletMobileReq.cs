namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// A wallet mobile number sent to the PWMS service: whether it holds a wallet (CheckWalletNumber), or to unregister it
    /// from a bank's scheme (UnRegisterMobile).
    /// </summary>
    public class WalletMobileReq : PWMSIntegrationRequestBase
    {
        public string MobileNumber { get; set; }

        /// <summary>
        /// These are nullable because a wallet check names no bank scheme; set both for
        /// UnRegisterMobile.
        /// </summary>
        public long? CubeBankId { get; set; }

        public string TahweelSchemeId { get; set; }
    }
}
