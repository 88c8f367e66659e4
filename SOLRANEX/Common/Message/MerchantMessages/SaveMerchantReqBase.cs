/*
 * Holds the merchant save payload shared by the new and old request shapes: the Merchant entity,
 * one entity per channel account kind, limits, settlement, MDR lists, user fields and documents.
 * Being abstract, it only travels inside a derived request, and both derived requests shown add
 * the gateway accounts themselves. Under the data contract only DataMember members are serialized,
 * so a new member needs that attribute to reach the service.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    /// <summary>
    /// The members SaveMerchantReq shares with SaveMerchantOldReq (a merchant with its accounts, settlement, limits and MDR).
    /// </summary>
    [DataContract]
    public abstract class SaveMerchantReqBase : TransformRequestBase
    {
        [DataMember]
        public Merchant Merchant { get; set; }

        [DataMember]
        public string LogoPath { get; set; }

        [DataMember]
        public WalletAccount MerchantWalletAccount { get; set; }

        [DataMember]
        public mVisaAccount MerchantmVisaAccount { get; set; }

        [DataMember]
        public MasterVisaAccount MerchantMasterPassAccount { get; set; }

        [DataMember]
        public TransactionLimit MerchantTransactionLimit { get; set; }

        [DataMember]
        public MerchantSettlement MerchantSettlementData { get; set; }

        [DataMember]
        public AggregatorAccount MerchantAggregatorAccount { get; set; }

        /// <summary>
        /// A list that the caller leaves unset arrives as null, not as an empty list.
        /// </summary>
        [DataMember]
        public List<MerchantMDR> MerchantMDRListData { get; set; }

        [DataMember]
        public string MerchantUserFullName { get; set; }

        [DataMember]
        public string MerchantUserName { get; set; }

        [DataMember]
        public string MerchantUserEmail { get; set; }

        [DataMember]
        public int? MerchantNotificationMethod { get; set; }

        [DataMember]
        public List<MerchantMDRExpTemplate> MerchantMDRExpTemplate { get; set; }

        /// <summary>
        /// MerchantMDRExceptionalVM adds nothing to BankMDRExceptionalVM, so these entries carry
        /// exactly the bank rule fields.
        /// </summary>
        [DataMember]
        public List<MerchantMDRExceptionalVM> MerchantMDRExceptional { get; set; }

        /// <summary>
        /// Nullable, so 0 and no value stay distinct.
        /// </summary>
        [DataMember]
        public decimal? MaxBalanceLimit { get; set; }

        [DataMember]
        public List<MerchantDocuments> MerchantDocuments { get; set; }

        [DataMember]
        public long? BulkMerchantMasterId { get; set; }

        [DataMember]
        public TouchPointAccount TouchPointAccount { get; set; }

        [DataMember]
        public CYDARELAccountData CYDARELAccountData { get; set; }

        [DataMember]
        public EPGAccount EPGAccount { get; set; }

        /// <summary>
        /// Both audit fields are nullable and stay null when the caller omits them.
        /// </summary>
        [DataMember]
        public int? CreatedUserID { get; set; }

        [DataMember]
        public DateTime? MakerDate { get; set; }
    }
}
