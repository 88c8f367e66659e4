namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Removes a bank's Meeza Digital (Tahweel) scheme from the PWMS service.
    /// </summary>
    public class DeleteTahweelSchemeReq : PWMSIntegrationRequestBase
    {
        /// <summary>
        /// The Cube's own bank id, not the string TahweelBankId used in SaveTahweelSchemeReq.
        /// </summary>
        public long CubeBankId { get; set; }
    }
}
