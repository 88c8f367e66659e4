namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Unregisters a merchant's mobile number (its Meeza Digital account) from a bank's Tahweel scheme at the PWMS service.
    /// </summary>
    public class UnregisterMerchantMobileReq : PWMSIntegrationRequestBase
    {
        public long CubeBankId { get; set; }

        public string TahweelSchemeId { get; set; }

        public string MobileNumber { get; set; }
    }
}
