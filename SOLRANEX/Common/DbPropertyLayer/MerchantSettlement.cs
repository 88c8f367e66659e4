namespace Common.DbPropertyLayer
{
    /// <summary>
    /// The settlement data of a merchant.
    /// </summary>
    public class MerchantSettlement
    {
        public virtual long Id { get; set; }

        /// <summary>
        /// Nullable, unlike the long Id.
        /// </summary>
        public virtual long? MerchantRefId { get; set; }

        /// <summary>
        /// The currency and country are kept as text.
        /// </summary>
        public virtual string SettCurrency { get; set; }

        public virtual string SettCountry { get; set; }

        /// <summary>The settlement account number, stored encrypted (RC4DataEncryption).</summary>
        public virtual string SettBankAccNumber { get; set; }

        /// <summary>Days between two settlements.</summary>
        public virtual int? SettDuration { get; set; }
    }
}
