/*
 * Holds what a merchant form edits or shows: the Merchant entity, feature flags, per-channel
 * account objects, MDR settings per card family and terminal type, exceptional MDR templates,
 * documents, limits and settlement data. It also holds the dropdown and combo-box sources those
 * fields bind to. Several free-text name fields carry character whitelists that MVC checks during
 * model validation.
 */
using Portal.Areas.ViewModels;
using Portal.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using DataAnnotationsExtensions;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;

namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class MerchantViewModel
    {
        /// <summary>
        /// The entity itself; the flat properties below sit beside it rather than inside it, so
        /// binding fills both separately.
        /// </summary>
        public Merchant Merchant { get; set; }

        // Wallets Merchant Properties

        public bool SuspendmVisa { get; set; }
        public bool SuspendTahweel { get; set; }
        public bool IsWallet { get; set; }
        public bool IsmVisa { get; set; }
        //master
        public bool IsMasterPass { get; set; }
        //aggregator
        public bool IsAggregator { get; set; }
        public bool IsVPOSEnabled { get; set; }
        /// <summary>
        /// Nullable, so an empty selection binds to null instead of 0.
        /// </summary>
        public Nullable<int> AggregatorMerchantId { get; set; }
        public bool canRegisterWallet { get; set; }
        public bool IsCloudNotification { get; set; }
        public string QRLinkURL { get; set; }
        public bool IsSetmVisaBinRange { get; set; }
        /// <summary>
        /// Uses the same whitelist as the user name: letters, digits, space and . &amp; : ' - @ \
        /// _. Null or empty values skip the check.
        /// </summary>
        [RegularExpression(@"^([a-zA-Z0-9 .&:'\-@\\_\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string TahweelSchemeName { get; set; }
        /// <summary>
        /// Narrower than the other whitelists because it excludes backslash and underscore. For
        /// example, 'ID_Card' fails.
        /// </summary>
        [RegularExpression(@"^([a-zA-Z0-9 .&:'\-@]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string IdentificationTypeName { get; set; }
        public string GovernorateName { get; set; }
        public string IssuancePlaceOfficeName { get; set; }

        /// <summary>
        /// A SelectList, unlike the List&lt;SelectListItem&gt; sources, can carry its own selected
        /// value.
        /// </summary>
        public SelectList BankList { get; set; }
        public SelectList BankMDRTemplateList { get; set; }
        public List<SelectListItem> Currencies { get; set; }
        public List<SelectListItem> IdentificationTypeList { get; set; }
        public List<SelectListItem> MerchantUserNameType { get; set; }
        public string MerchantUserNameSelectedType { get; set; }
        public ComboBoxModel ParentMerchants { get; set; }
        public ComboBoxModel AggregatorMerchants { get; set; }
        public SelectList TahweelSchemeList { get; set; }

        public ComboBoxModel CodeCategoryList { get; set; }
        public ComboBoxModel CountryList { get; set; }
        public ComboBoxModel CityList { get; set; }
        public ComboBoxModel GovernorateList { get; set; }
        public ComboBoxModel IssuancePlaceOfficeList { get; set; }
        public List<SelectListItem> AggregatorTypes { get; set; }
        public ComboBoxModel SettCountryList { get; set; }
        public List<SelectListItem> SettlementDurations { get; set; }

        /// <summary>
        /// Extends the shared whitelist with the Arabic-block letters U+0621 to U+064A and the
        /// Arabic-Indic digits U+0660 to U+0669. A name in Arabic script therefore passes, while
        /// '#' still fails.
        /// </summary>
        [RegularExpression(@"^([a-zA-Z0-9 .&:'\-@\\_\\\u0621-\u064A\u0660-\u0669]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string MerchantFullName { get; set; }

        [RegularExpression(@"^([a-zA-Z0-9 .&:'\-@\\_\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string MerchantUserName { get; set; }

        [RegularExpression(@"^([a-zA-Z0-9_.\-@]+)$", ErrorMessage = "Special characters are not allowed.")]
        [Email]
        public string MerchantUserEmail { get; set; }
        public int? NotificationId { get; set; }
        public List<SelectListItem> NotificationMethod { get; set; }

        public long? PipelineParentId { get; set; }
        public bool MerChantUserCanRefund { get; set; }

        public bool IsBankYallaPay { get; set; }

        /// <summary>
        /// Nullable bool, so it has three states: true, false or not set.
        /// </summary>
        public bool? IsBankMDRExp { get; set; }
        public bool IsBankDomesticRoute { get; set; }
        public List<MerchantMDRExpTemplate> MerchantMDRExpTemplateGrid { get; set; }
        public List<MerchantMDRExpTemplate> MerchantMDRExpTemplate { get; set; }
        public List<MerchantMDRExceptionalVM> MerchantMDRExceptional { get; set; }
        public List<MerchantMDRExceptionalVM> MerchantMDRExceptionalGrid { get; set; }
        public decimal? MaxBalanceLimit { get; set; }

        /// <summary>
        /// Plain int, so it is 0 until a value chosen from TerminalTypeListMDRExp is bound.
        /// </summary>
        public int TerminalTypeIdMDRExp { get; set; }
        public List<SelectListItem> TerminalTypeListMDRExp { get; set; }

        public int TerminalTypeIdMDR { get; set; }
        public List<SelectListItem> TerminalTypeListMDR { get; set; }

        public List<MerchantDocuments> MerchantDocuments { get; set; }
        /// <summary>
        /// Unlike the typed MerchantDocuments list, this is a single string, so whatever it holds
        /// posts back as one form value.
        /// </summary>
        public string OldMerchantDocuments { get; set; }
        public List<SelectListItem> MerchantSettlementAccountTypes { get; set; }
        public List<SelectListItem> MerchantGroups { get; set; }
        /// <summary>
        /// Plain strings, so model binding passes their contents through unparsed.
        /// </summary>
        public string MDRExpDetailsData { get; set; }
        public string MDRExpMasterData { get; set; }
        /// <summary>
        /// An array, so model binding collects several posted values under the same field name,
        /// such as a multi-select.
        /// </summary>
        public string[] SubMerchantIds { get; set; }

        public TransactionLimit MerchantLimits { get; set; }

        public WalletAccount WalletAccount { get; set; }

        /// <summary>
        /// These are lists, unlike the single account objects that follow, so one form post can
        /// carry several MiGS, MPGS or CyberSource accounts.
        /// </summary>
        public List<MiGSAccountVM> MiGSAccount { get; set; }
        public List<MPGSAccountVM> MPGSAccount { get; set; }
        public List<CyberSourceAccountVM> CyberSourceAccount { get; set; }
        public TouchPointAccount TouchPointAccount { get; set; }
        public EPGAccount EPGAccount { get; set; }
        public mVisaAccount mVisaAccount { get; set; }
        public MasterVisaAccount MasterPassAccount { get; set; }
        public AggregatorAccount AggregatorAccount { get; set; }
        public MerchantSettlement MerchantSettlementAccount { get; set; }



        /// <summary>
        /// Holds one MDRData per card family and terminal type. Web terminal, POS, MPOS and QR each
        /// cover four families, while the VPOS card-present and card-not-present groups cover only
        /// Visa/MasterCard and domestic card.
        /// </summary>
        public MDRData _MDRVisa_MasterCardWebTerminal { get; set; }
        public MDRData _MDRDomesticCardWebTerminal { get; set; }
        public MDRData _MDRWallet_TahweelWebTerminal { get; set; }
        public MDRData _MDRmVisaWebTerminal { get; set; }

        public MDRData _MDRVisa_MasterCardPOS { get; set; }
        public MDRData _MDRDomesticCardPOS { get; set; }
        public MDRData _MDRWallet_TahweelPOS { get; set; }
        public MDRData _MDRmVisaPOS { get; set; }

        public MDRData _MDRVisa_MasterCardMPOS { get; set; }
        public MDRData _MDRDomesticCardMPOS { get; set; }
        public MDRData _MDRWallet_TahweelMPOS { get; set; }
        public MDRData _MDRmVisaMPOS { get; set; }

        public MDRData _MDRVisa_MasterCardQR { get; set; }
        public MDRData _MDRDomesticCardQR { get; set; }
        public MDRData _MDRWallet_TahweelQR { get; set; }
        public MDRData _MDRmVisaQR { get; set; }

        public MDRData _MDRVisa_MasterCardVPOSCardPresent { get; set; }
        public MDRData _MDRDomesticCardVPOSCardPresent { get; set; }

        public MDRData _MDRVisa_MasterCardVPOSCardNotPresent { get; set; }
        public MDRData _MDRDomesticCardVPOSCardNotPresent { get; set; }

        /// <summary>
        /// Each further channel is a single object that stays null when nothing for it is bound.
        /// </summary>
        public CYDARELAccountData CYDARELAccountData { get; set; }
        public ApplePayAccount ApplePayAccount { get; set; }
        public BenefitAccount BenefitAccount { get; set; }
        public MomoPayAccount MomoPayAccount { get; set; }
        public TokenizationAccount TokenizationAccount { get; set; }

        /// <summary>
        /// Items for a tokenization type dropdown.
        /// </summary>
        public List<SelectListItem> TokenizationTypeList { get; set; }

    }

}
