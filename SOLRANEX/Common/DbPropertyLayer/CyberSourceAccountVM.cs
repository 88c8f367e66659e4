namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A merchant's CyberSource account with the merchant and the bank host it belongs to.
    /// </summary>
    public class CyberSourceAccountVM : CyberSourceAccount
    {
        /// <summary>
        /// Id is inherited from CyberSourceAccount. MerchantRefId is a separate long.
        /// </summary>
        public virtual long MerchantRefId { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual long BankHostId { get; set; }

        public virtual long? BankId { get; set; }

        /// <summary>
        /// HostRefId is long? here but int on Host, so assigning it there needs a cast.
        /// </summary>
        public virtual long? HostRefId { get; set; }

        public virtual string HostName { get; set; }
    }
}
