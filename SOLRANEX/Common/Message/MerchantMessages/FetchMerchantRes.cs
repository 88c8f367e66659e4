/*
 * Answer to a merchant fetch. It carries the Merchant record and one member per payment account
 * kind the merchant may hold, such as wallet, mVisa, MoMo, Apple Pay, EPG, Benefit, TouchPoint,
 * tokenization and aggregator accounts. With these come its MDR rows, documents, settlement
 * account, transaction limit and bank-level flags. Every member is a data member, so it is
 * serialized whether or not it is set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class FetchMerchantRes : TransformResponseBase
    {
        [DataMember]
        public ApplePayAccount ApplePayAccount { get; set; }

        [DataMember]
        public CYDARELAccountData CYDARELAccountData { get; set; }

        [DataMember]
        public bool IsBankDomesticRoute { get; set; }

        /// <summary>
        /// IsBankMDRExp and MaxBalanceLimit are nullable, so, unlike the plain bool flags, they can
        /// be sent as null.
        /// </summary>
        [DataMember]
        public bool? IsBankMDRExp { get; set; }

        [DataMember]
        public bool IsBankYallaPay { get; set; }

        [DataMember]
        public bool IsLockForPipelineApproval { get; set; }

        [DataMember]
        public decimal? MaxBalanceLimit { get; set; }

        [DataMember]
        public Merchant Merchant { get; set; }

        [DataMember]
        public AggregatorAccount MerchantAggregatorAccount { get; set; }

        [DataMember]
        public BenefitAccount MerchantBenefitAccount { get; set; }

        /// <summary>
        /// The CyberSource, MPGS and MiGS accounts are lists of view models and can hold several
        /// entries, while the other account members hold at most one.
        /// </summary>
        [DataMember]
        public List<CyberSourceAccountVM> MerchantCyberSourceAccount { get; set; }

        [DataMember]
        public List<MerchantDocuments> MerchantDocuments { get; set; }

        [DataMember]
        public EPGAccount MerchantEPGAccount { get; set; }

        [DataMember]
        public List<MerchantMDR> MerchantMDRListData { get; set; }

        [DataMember]
        public List<MPGSAccountVM> MerchantMPGSAccount { get; set; }

        [DataMember]
        public MasterVisaAccount MerchantMasterPathAccount { get; set; }

        [DataMember]
        public List<MiGSAccountVM> MerchantMiGSAccount { get; set; }

        [DataMember]
        public MerchantSettlement MerchantSettlementAccount { get; set; }

        [DataMember]
        public TouchPointAccount MerchantTouchPointAccount { get; set; }

        [DataMember]
        public TransactionLimit MerchantTransactionLimit { get; set; }

        [DataMember]
        public WalletAccount MerchantWalletAccount { get; set; }

        [DataMember]
        public mVisaAccount MerchantmVisaAccount { get; set; }

        [DataMember]
        public MomoPayAccount MomoPayAccount { get; set; }

        [DataMember]
        public string QRLinkURL { get; set; }

        /// <summary>
        /// SubMerchantIds is a single string rather than a list.
        /// </summary>
        [DataMember]
        public string SubMerchantIds { get; set; }

        [DataMember]
        public TokenizationAccount TokenizationAccount { get; set; }
    }
}
