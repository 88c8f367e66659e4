namespace CTMS.Constants
{
	/// <summary>
	/// Constants of the admin portal's screens: page size of the grids, TempData keys, defaults of the merchant and bank
	/// forms, messages of the file uploads and the names compared with the signed-in user's role.
	/// </summary>
	public class PortalConstants
	{
		/// <summary>
		/// Rows per grid page. For example, page 3 starts at row 21, after skipping 2 × 10 rows.
		/// </summary>
		public const int GridDisplayLength = 10;

		/// <summary>TempData key of a model sent back from the approval pipeline for editing.</summary>
		public const string RequestFromPipeline = "RequestFromPipeline";
		/// <summary>TempData key of the last search criteria of a screen.</summary>
		public const string SearchValues = "SearchValues";
		public const string LockForPipelineApprovalMessage = "This record is locked: a change of it is waiting for approval.";

		/// <summary>
		/// Each country pairs with its settlement currency: Egypt with EGP, Libya with LYD.
		/// Changing one side of a pair leaves the other unchanged.
		/// </summary>
		public const string DefaultCountry = "Egypt";
		public const string LibyaDefaultCountry = "Libya";
		public const string DefaultSettlementCurrency = "EGP";
		public const string LibyaDefaultSettlementCurrency = "LYD";

		/// <summary>Property names of Lookup, as a SelectList's value and text fields.</summary>
		public const string Value = "Value";
		public const string DisplayName = "DisplayName";

		/// <summary>
		/// Role names include spaces and must match the signed-in user's role text.
		/// </summary>
		public const string AccountingAdministrator = "Accounting Administrator";
		public const string SystemAdministrator = "System Administrator";

		public const string FileUpoadFileNotCsv = "Please upload a CSV file.";
		public const string ErrorInBulkUpload = "An error occurred while uploading the file, please check the file and try again.";
		public const string ErrorInBankSelect = "Please select a bank.";
		public const string MustChooseBank = "You must choose a bank.";
		public const string HexFileError = "The file is not a valid HEX file.";

		/// <summary>Application-relative folder of the terminals' generated configuration files (XML and its GZip).</summary>
		public const string TerminalConfigurationPath = "~/TerminalConfigurations/";
		public const string Text = "Text";
		public const string HEX = "HEX";
		/// <summary>
		/// These prefixes end in a space, so an appended value reads e.g. "Terminal No. 12345678".
		/// </summary>
		public const string TerminalNo = "Terminal No. ";
		public const string TerminalTemplate = "Terminal Template: ";

		/// <summary>Names of controllers the portal redirects to.</summary>
		public class ListOfControllerNames
		{
			/// <summary>Resource key (and fallback text) of the not-authorized message.</summary>
			public const string NOT_AUTORIZED_EXCEPTION_CONTROLLER_NAME = "NotAuthorized";
		}
	}
}
