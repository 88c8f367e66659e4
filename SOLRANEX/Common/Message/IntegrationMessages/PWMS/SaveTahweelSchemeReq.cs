namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Registers (or updates) a bank's Meeza Digital (Tahweel) scheme with the PWMS service.
    /// </summary>
    public class SaveTahweelSchemeReq : PWMSIntegrationRequestBase
    {
        /// <summary>
        /// The Cube's numeric bank id; the Tahweel ids below are strings on the scheme's side and
        /// are kept separately.
        /// </summary>
        public long CubeBankId { get; set; }

        public string SchemeClientId { get; set; }

        public string TahweelBankId { get; set; }

        public string TahweelSchemeId { get; set; }

        public string TahweelSchemeName { get; set; }

        public string ZMKKey { get; set; }
    }
}
