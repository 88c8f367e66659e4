namespace Common.DbPropertyLayer
{
    /// <summary>
    /// The Meeza Digital (Tahweel) scheme of a bank, registered with the PWMS.
    /// </summary>
    public class TahweelScheme
    {
        public virtual long Id { get; set; }

        /// <summary>
        /// There are two bank ids: CubeBankId is numeric and TahweelBankId is text. Don't compare
        /// one with the other.
        /// </summary>
        public virtual long CubeBankId { get; set; }

        public virtual string SchemeClientId { get; set; }

        public virtual string TahweelBankId { get; set; }

        public virtual string TahweelSchemeId { get; set; }

        public virtual string TahweelSchemeName { get; set; }

        public virtual string ZMKKey { get; set; }
    }
}
