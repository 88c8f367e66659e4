/*
 * Entity linking a group, through GroupId, to optional account ids, per-group feature flags, a
 * settlement currency code and a notify URL.
 */
namespace SOLRANEX.EntityDBHelper
{
    public class GroupCategoryCodeAccount
    {
        public long Id { get; set; }
        public long GroupId { get; set; }
        /// <summary>
        /// Each account id is nullable and set independently, so a row can reference none, one or
        /// several of the three account kinds.
        /// </summary>
        public long? CyberSourceAccountId { get; set; }
        public long? MIGSAccountId { get; set; }
        public long? MPGSAccountId { get; set; }
        public bool PayLinkEnabled { get; set; }
        public bool EnForce3DS { get; set; }
        /// <summary>
        /// TokenizationType is optional, while IsTokenized is a separate required flag.
        /// </summary>
        public int? TokenizationType { get; set; }
        public bool IsTokenized { get; set; }
        public bool InvoiceCloudEnable { get; set; }
        public int SettlementCurrency { get; set; }
        public bool MomopayEnable { get; set; }
        public string NotifyURL { get; set; }

        public virtual CyberSourceAccount CyberSourceAccount { get; set; }
        public virtual GroupCategoryCode GroupCategoryCode { get; set; }
        public virtual MiGSAccount MiGSAccount { get; set; }
        public virtual MPGSAccount MPGSAccount { get; set; }
    }
}
