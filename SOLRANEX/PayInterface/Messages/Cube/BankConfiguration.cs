namespace PayInterface.Messages.Cube
{
    /// <summary>
    /// The part of a bank's configuration the payment pages use (channels, Apple Pay domains, card encryption and light box colours), as the Cube sends it.
    /// </summary>
    public class BankConfiguration
    {
        public bool IsEcommerce_ICS { get; set; }

        public bool Ecommerce_ICS_IsMiGS { get; set; }

        public bool IsEcommerce_NPS { get; set; }

        public bool IsEcommerce_DRAVOLIN { get; set; }

        public bool IsApplePay { get; set; }

        /// <summary>
        /// Kept as the single string the Cube sends; nothing here splits it into domains.
        /// </summary>
        public string DomainNames { get; set; }

        public string EncryptTo { get; set; }

        public string PartnerMerchantName { get; set; }

        /// <summary>
        /// The colours stay as text; nothing here checks their format.
        /// </summary>
        public string LightBoxTopBarColor { get; set; }

        public string LightBoxButtonPayColor { get; set; }
    }
}
