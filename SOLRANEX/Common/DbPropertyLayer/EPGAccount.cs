namespace Common.DbPropertyLayer
{
    /// <summary>
    /// The EPG gateway account of a merchant.
    /// </summary>
    public class EPGAccount
    {
        public virtual long Id { get; set; }

        /// <summary>
        /// MerchantRefId is a non-nullable long, so every account names a merchant. An unset value
        /// is 0.
        /// </summary>
        public virtual long MerchantRefId { get; set; }

        public virtual string UserName { get; set; }

        public virtual string Password { get; set; }

        public virtual string Customer { get; set; }

        public virtual string SSLCertPassword { get; set; }
    }
}
