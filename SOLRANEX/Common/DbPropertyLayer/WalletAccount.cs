namespace Common.DbPropertyLayer
{
    /// <summary>
    /// The wallet account of a merchant, with the owner's identification.
    /// </summary>
    public class WalletAccount
    {
        public virtual long Id { get; set; }

        public virtual long MerchantRefId { get; set; }

        /// <summary>
        /// The identification fields are nullable, so a wallet account can be saved without them.
        /// </summary>
        public virtual int? IdentificationType { get; set; }

        public virtual int? GovernorateId { get; set; }

        public virtual int? IssuancePlaceOfficeId { get; set; }
    }
}
