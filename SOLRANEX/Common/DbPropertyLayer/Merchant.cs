/*
 * Carries the settings of one merchant as virtual properties: identity and bank, aggregator and
 * parent links, contact and address, settlement and MDR template ids, secure and notify keys, and
 * a long run of on/off flags for payment hosts and features, many paired with a nullable id of the
 * account that host uses. Nothing here checks that a flag and its account id agree, so callers
 * must set each on its own. Terminals holds the merchant's terminals only when a caller fills it.
 */
using System;
using System.Collections.Generic;

namespace Common.DbPropertyLayer
{
    public class Merchant
    {
        /// <summary>
        /// MerchantRefId is an int here, while most other classes in this namespace keep it as a
        /// long, so moving a value from them into this class needs a narrowing cast.
        /// </summary>
        public virtual int MerchantRefId { get; set; }

        /// <summary>
        /// MerchantId is a decimal, not a string as in MerchantBalance and MerchantFraudReport, so
        /// comparing them needs a conversion.
        /// </summary>
        public virtual decimal MerchantId { get; set; }

        public virtual string MerchantName { get; set; }

        public virtual string MerchantNameAr { get; set; }

        public virtual long? BankId { get; set; }

        public virtual string BankName { get; set; }

        public virtual int? AggregatorId { get; set; }

        public virtual long? AggregatorAccountId { get; set; }

        public virtual int? MerchantParentId { get; set; }

        public virtual bool IsAggregator { get; set; }

        public virtual bool IsSettledByAggregator { get; set; }

        public virtual int? SubMerchnatSettledTypeId { get; set; }

        public virtual string AcquirerId { get; set; }

        public virtual int? CategoryCodeId { get; set; }

        public virtual string CategoryCodeName { get; set; }

        public virtual string CommercialRegNo { get; set; }

        public virtual string ContractRefNo { get; set; }

        public virtual string ContactPersonName { get; set; }

        public virtual string ContactPersonNationalId { get; set; }

        public virtual string ContactPersonPhone { get; set; }

        public virtual string Address1 { get; set; }

        public virtual string Address2 { get; set; }

        public virtual long? CountryId { get; set; }

        public virtual long? StateId { get; set; }

        public virtual double? Lat { get; set; }

        public virtual string Lang { get; set; }

        /// <summary>
        /// Logo holds raw bytes and is null until set.
        /// </summary>
        public virtual byte[] Logo { get; set; }

        public virtual int? SettlementId { get; set; }

        /// <summary>
        /// A nullable long, the same type as MDRTemplate.BankMDRTemplateId.
        /// </summary>
        public virtual long? BankMDRTemplateId { get; set; }

        public virtual bool IsMDRExp { get; set; }

        public virtual long? TransactionLimitId { get; set; }

        public virtual long? BulkMerchantMasterId { get; set; }

        /// <summary>
        /// CanRefund has three states: null when not set, true or false.
        /// </summary>
        public virtual bool? CanRefund { get; set; }

        public virtual bool IsDeleted { get; set; }

        /// <summary>
        /// CreationDate is not nullable, so an object built without setting it holds
        /// DateTime.MinValue (0001-01-01) rather than null.
        /// </summary>
        public virtual DateTime CreationDate { get; set; }

        /// <summary>
        /// LastUpdateDate stays null while no update date is set.
        /// </summary>
        public virtual DateTime? LastUpdateDate { get; set; }

        public virtual string MerchantSecureKey { get; set; }

        public virtual string NotifyURL { get; set; }

        public virtual string NotifySecretKey { get; set; }

        public virtual string MerchantPayLinkUrl { get; set; }

        public virtual string TermsAndConditions { get; set; }

        public virtual bool TermsAndConditionsEnabled { get; set; }

        public virtual bool Enforce3DSecure { get; set; }

        /// <summary>
        /// A nullable decimal beside the Enforce3DSecure flag; null means no amount is set.
        /// </summary>
        public virtual decimal? AmountEnforce3DS { get; set; }

        public virtual bool IsDeclineNot3DS { get; set; }

        public virtual bool IsAuthCapture { get; set; }

        public virtual bool IsAuthCaptureCyberSource { get; set; }

        public virtual bool IsAuthCaptureEPG { get; set; }

        public virtual bool IsAuthCaptureMPGS { get; set; }

        public virtual bool IsAuthCaptureOneShotMPGS { get; set; }

        public virtual bool IsCyberSource { get; set; }

        public virtual bool IsEPG { get; set; }

        /// <summary>
        /// EPGAccountId and the other nullable account ids below each sit next to the flag of the
        /// same host; null means no account is linked.
        /// </summary>
        public virtual long? EPGAccountId { get; set; }

        public virtual bool IsMIGS { get; set; }

        public virtual bool IsMPGS { get; set; }

        public virtual bool IsMeeza { get; set; }

        public virtual bool IsMeezaPreAuth { get; set; }

        public virtual bool IsSingleMessageForMeeza { get; set; }

        public virtual bool IsDRAVOLIN { get; set; }

        public virtual bool IsTouchPoint { get; set; }

        public virtual long? TouchPointAccountId { get; set; }

        public virtual long? TokenizationAccountId { get; set; }

        public virtual long? ApplePayAccountId { get; set; }

        public virtual bool IsCYDAREL { get; set; }

        public virtual long? CYDARELAccountId { get; set; }

        public virtual bool IsmVisa { get; set; }

        public virtual long? mVisaAccountId { get; set; }

        public virtual bool IsSetmVisaBinRange { get; set; }

        public virtual long? MasterPathAccountId { get; set; }

        public virtual bool IsTahweel { get; set; }

        public virtual long? WalletAccountId { get; set; }

        public virtual bool IsMoMoPay { get; set; }

        /// <summary>Same flag as IsMoMoPay (other spelling used by callers).</summary>
        public virtual bool IsMomoPay { get => IsMoMoPay; set => IsMoMoPay = value; }

        public virtual long? MomoPayAccountId { get; set; }

        public virtual bool IsInvoiceCloud { get; set; }

        public virtual bool IsPayLink { get; set; }

        public virtual bool IsPayMobEnabled { get; set; }

        public virtual bool IsPresentment { get; set; }

        public virtual bool IsMerchantApp { get; set; }

        public virtual bool IsMobileSDK { get; set; }

        public virtual bool IsR2PBulk { get; set; }

        public virtual bool VPOSEnabled { get; set; }

        public virtual bool YallaPay { get; set; }

        public virtual bool IsSVAAccount { get; set; }

        public virtual bool IsManualSettlement { get; set; }

        public virtual string CreditorAccountNumber { get; set; }

        public virtual string CreditorBank { get; set; }

        public virtual bool AllowCashIn { get; set; }

        public virtual bool AllowCashOut { get; set; }

        public virtual bool AllowM2M { get; set; }

        public virtual bool IsDocumentsReceived { get; set; }

        public virtual bool IsDomesticRoute { get; set; }

        public virtual bool IsLBAnonymousSecureHash { get; set; }

        public virtual bool IsLBAnonymousSecureHashVersionTwo { get; set; }

        public virtual bool IsTerminalsActive { get; set; }

        public virtual bool QRLink { get; set; }

        /// <summary>
        /// Terminals has no initializer, so it is null until a caller assigns a list; check for
        /// null before enumerating it.
        /// </summary>
        public virtual List<Terminal> Terminals { get; set; }
    }
}
