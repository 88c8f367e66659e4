/*
 * Per-group payment settings: optional CyberSource, MIGS and MPGS account ids, flags such as pay
 * link, forced 3DS, tokenization and MoMoPay, a settlement currency and a notify URL.
 */
namespace Common.DbPropertyLayer
{
    public class GroupCategoryCodeAccounts
    {
        public virtual long Id { get; set; }

        public virtual long GroupId { get; set; }

        public virtual long? CyberSourceAccountId { get; set; }

        public virtual long? MIGSAccountId { get; set; }

        public virtual long? MPGSAccountId { get; set; }

        public virtual bool PayLinkEnabled { get; set; }

        public virtual bool EnForce3DS { get; set; }

        public virtual bool IsTokenized { get; set; }

        /// <summary>
        /// Nullable even though IsTokenized is a plain bool.
        /// </summary>
        public virtual int? TokenizationType { get; set; }

        public virtual bool InvoiceCloudEnable { get; set; }

        public virtual int SettlementCurrency { get; set; }

        public virtual bool MomopayEnable { get; set; }

        public virtual string NotifyURL { get; set; }
    }
}
