/*
 * Saves a group's account settings for a bank: the three account objects plus flags, tokenization
 * type, settlement currency and notify URL; SaveGroupAccountsRes answers with an Id.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.GroupCategoryCodeMessages
{
    public class SaveGroupAccountsReq : TransformRequestBase
    {
        /// <summary>
        /// Id of the account record; FetchGroupAccountsRes returns a field of the same name.
        /// </summary>
        public long Id { get; set; }
   
        public long BankId { get; set; }
        public long GroupId { get; set; }
        public CyberSourceAccount  CyberSourceAccount { get; set; }
        public MiGSAccount MiGSAccount { get; set; }
        public MPGSAccount MPGSAccount { get; set; }

   
        public bool PayLinkEnabled { get; set; }
        public bool EnForce3DS { get; set; }

        public bool IsTokenized { get; set; }

        public int? TokenizationType { get; set; }

        public bool InvoiceCloudEnable { get; set; }
        public int SettlementCurrency { get; set; }
        public bool MomopayEnable { get; set; }
        public string NotifyURL { get; set; }
    }
}
