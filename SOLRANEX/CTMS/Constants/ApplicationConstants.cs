using Common.Constants;

namespace CTMS.Constants
{
	/// <summary>
	/// Keys the portal keeps its working data under (TempData between the steps of a form) and the configuration
	/// parameters it reads.
	/// </summary>
	public class ApplicationConstants
	{
		public const string MDRTemplateTmp = "MDRTemplateTmp";
		public const string BankMDRExceptionalTmp = "BankMDRExceptionalTmp";
		public const string BankListTmp = "BankListTmp";

		/// <summary>
		/// Aliases of the configuration parameter names. A const is copied in at compile time, so a
		/// change in ConfParameterConstants reaches here only on rebuild.
		/// </summary>
		public const string DefaultCurrencyCode = ConfParameterConstants.DefaultCurrencyCode;
		public const string DefaultAddedHourToTimezoneUTC = ConfParameterConstants.DefaultAddedHourToTimezoneUTC;
	}
}
