/*
 * Returns one group's account settings: three account objects plus flags, tokenization type,
 * settlement currency and notify URL, largely the same fields SaveGroupAccountsReq sends.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.GroupCategoryCodeMessages
{
    public class FetchGroupAccountsRes : TransformResponseBase
    {
        public CyberSourceAccount CyberSourceAccount { get; set; }
        public MiGSAccount MiGSAccount { get; set; }
        public MPGSAccount MPGSAccount { get; set; }
        public long Id { get; set; }

      
        public bool PayLinkEnabled { get; set; }
        public bool EnForce3DS { get; set; }

        public bool IsTokenized { get; set; }

        /// <summary>
        /// Nullable, so having no tokenization type stays distinct from type zero.
        /// </summary>
        public int? TokenizationType { get; set; }

        public bool InvoiceCloudEnable { get; set; }
        public int SettlementCurrency { get; set; }
        public bool MomopayEnable { get; set; }
        /// <summary>
        /// Only in the fetch response; SaveGroupAccountsReq carries no such field.
        /// </summary>
        public bool Is3ds2 { get; set; }
        public string NotifyURL { get; set; }
       
    }
}
