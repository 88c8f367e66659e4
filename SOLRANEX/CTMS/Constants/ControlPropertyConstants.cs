/*
 * Gives the portal's shared controls fixed string keys; each value is a const, so it is compiled
 * into the code that reads it, which must be rebuilt after a change, and a view or script must use
 * exactly the same text, case included.
 */
namespace CTMS.Constants
{
	/// <summary>
	/// Ids, names, labels and place-holders of the portal's shared input controls (combo boxes, look-ups), so that the
	/// controllers that build a control and the views and scripts that read it name it alike.
	/// </summary>
	public class ControlPropertyConstants
	{
		/// <summary>
		/// Several entries come in families around one base name: the plain name, an Id or Name
		/// variant, a Label shown to the user, and a Placehoder text such as 'Select Merchant Id'.
		/// </summary>
		public const string AggregatorMerchant = "AggregatorMerchant";
		public const string AggregatorMerchantId = "AggregatorMerchantId";
		public const string AllowedLangaugeOption = "AllowedLangaugeOption";
		public const string ApplicationVersion = "ApplicationVersion";
		public const string ApplicationVersionId = "ApplicationVersionId";
		public const string ApplicationVersionName = "ApplicationVersionName";
		public const string ApprovalUserId = "ApprovalUserId";
		public const string ApprovalUserName = "ApprovalUserName";
		/// <summary>
		/// The Label entries and the 'Select ...' prompts are display text with spaces; every other
		/// value equals its constant's name.
		/// </summary>
		public const string ApprovalUserNamePlacehoder = "Select Approval User Name";
		public const string AvailableTabsOption = "AvailableTabsOption";
		public const string Branches = "Branches";
		public const string CategoryCode = "CategoryCode";
		public const string CategoryCodeId = "CategoryCodeId";
		public const string CategoryCodeLabel = "Category Code";
		public const string ChildMerchantId = "ChildMerchantId";
		public const string DigQRNodeId = "DigQRNodeId";
		public const string DigQRNodeName = "DigQRNodeName";
		public const string DigQRTerminal = "DigQRTerminal";
		public const string Host = "Host";
		public const string InventoryId = "InventoryId";
		public const string Merchant = "Merchant";
		public const string MerchantBranchCity = "MerchantBranchCity";
		public const string MerchantBranchId = "MerchantBranchId";
		public const string MerchantBranchLabel = "Merchant Branch";
		public const string MerchantCity = "MerchantCity";
		public const string MerchantCityId = "MerchantCityId";
		public const string MerchantCityLabel = "Merchant City";
		public const string MerchantCountry = "MerchantCountry";
		public const string MerchantCountryId = "MerchantCountryId";
		public const string MerchantCountryLabel = "Merchant Country";
		public const string MerchantId = "MerchantId";
		public const string MerchantIdPlacehoder = "Select Merchant Id";
		public const string MerchantNameLabel = "Merchant Name";
		public const string NodeId = "NodeId";
		public const string SettCountry = "SettCountry";
		public const string SettCountryId = "SettCountryId";
		public const string SettCountryLabel = "Settlement Country";
		/// <summary>
		/// TahweelMID has the same name, label and prompt trio as the other selectable fields.
		/// </summary>
		public const string TahweelMID = "TahweelMID";
		public const string TahweelMIDLabel = "Tahweel MID";
		public const string TahweelMIDPlacehoder = "Select Tahweel MID";
		public const string TerminalId = "TerminalId";
		public const string TerminalNodeId = "TerminalNodeId";
		public const string TerminalNodeLabel = "Terminal Node";
		/// <summary>
		/// Holds display text, the prompt shown before a terminal node is chosen.
		/// </summary>
		public const string TerminalNodelacehoder = "Select Terminal Node";
		public const string TerminalSerial = "TerminalSerial";
		public const string TerminalTemplate = "TerminalTemplate";
		public const string TerminalTemplateId = "TerminalTemplateId";
		public const string TerminalTemplateName = "TerminalTemplateName";
		public const string TransactionActionId = "TransactionActionId";
		public const string TransactionActionLabel = "Transaction Action";
		public const string TransactionActionPlacehoder = "Select Transaction Action";
		public const string UserIdCanReund = "UserIdCanReund";
		public const string UserName = "UserName";
		/// <summary>
		/// Paired like ApplicationVersionId and ApplicationVersionName: the same base name with Id
		/// and Name suffixes.
		/// </summary>
		public const string WT_HostRefId = "WT_HostRefId";
		public const string WT_HostRefName = "WT_HostRefName";
		public const string WalletAccountGovernorate = "WalletAccountGovernorate";
		public const string WalletAccountGovernorateId = "WalletAccountGovernorateId";
		public const string WalletAccountGovernorateLabel = "Wallet Account Governorate";
		public const string WalletAccountIssuancePlaceOffice = "WalletAccountIssuancePlaceOffice";
		public const string WalletAccountIssuancePlaceOfficeId = "WalletAccountIssuancePlaceOfficeId";
		public const string WalletAccountIssuancePlaceOfficeLabel = "Wallet Account Issuance Place Office";
		/// <summary>
		/// The only value that begins with a lowercase letter; code matching it must keep that
		/// case.
		/// </summary>
		public const string merchantRefId = "merchantRefId";
	}
}
