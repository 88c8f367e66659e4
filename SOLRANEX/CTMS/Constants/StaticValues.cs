/*
 * Defines names and values for other code to compare against: a Services enum of service areas,
 * actions enums listing operations for those areas, claim-type strings for the signed-in user's
 * data, and email template kinds. Nothing here holds state or calls other code. Enum members
 * without explicit values are numbered from zero in declaration order, so their numbers depend on
 * the order shown. Adding a member anywhere but at the end renumbers every member after it. Any
 * place that keeps the number rather than the name would then read a different member.
 */
using System.Linq;

namespace CTMS.Constants
{
	/// <summary>
	/// Numbered in order from zero, so Fetch is 0 and Search is 4.
	/// </summary>
	public enum AppVersionServiceActions
	{
		Fetch,
		FetchAll,
		Save,
		AssignAppVersionToTerminals,
		Search
	}
	public enum ApprovalPipelineServiceActions
	{
		/// <summary>
		/// Two members on one line are still numbered in order, so Fetch is 0 and Save is 1.
		/// </summary>
		Fetch, Save,
		Search,
		SearchBulkApprovalMaster,
		SearchBulkApprovalDetails,
		SearchBulkBatchDetails,
		SaveBulkApproval,
		StopSaveBulkApproval,
		FetchBulkApprovalDetails,
		SaveBulkApprovalMasterDetails,
		SearchApprovalBatch,
		SearchApprovalBatchDetail,
		SearchBulkApprovalStatus
	}

	public enum BalanceManagementServiceActions
	{
		SearchBalanceManagement
	}

	public enum BankServiceActions
	{
		/// <summary>
		/// Here Search is 0, while in AppVersionServiceActions Fetch is 0. Members with the same
		/// name in different enums do not share a number, so a value cannot be read as another
		/// enum's member of the same name.
		/// </summary>
		Search, Fetch, FetchAll, Save,
		FetchTransactionRoute,
		FetchAllTransactionRoute,
		SearchTransactionRoute,
		DeleteTransactionRoute,
		SaveTransactionRoute,
		FetchInstallmentBin,
		SearchInstallmentBin,
		DeleteInstallmentBin,
		SaveInstallmentBin,
		SaveBankMDRExceptional,
		FetchBankMDRExceptional,
		SaveBankMDRTemplate,
		FetchBankMDRTemplate,
		SearchBankMDRTemplate,
		FetchBankMDRExpSetting,
		FetchEmailTemplate,
		FetchBankGroups,
		SaveBankGroup,
		FetchGroupCodes,
		SaveGroupCodes,
		SaveGroupAccounts,
		FetchGroupAccounts,
		FetchGroupData
	}

	public enum BillingReport
	{
		/// <summary>
		/// The trailing comma after the only member is allowed and adds no member.
		/// </summary>
		FetchBillingReport,
	}

	/// <summary>
	/// Const strings are copied into calling code when it is compiled, so a changed value reaches
	/// callers only after they are rebuilt. Some entries are full claim-type URIs in the identity
	/// schema form, and others are short key names. Code that looks a claim up must use the same
	/// string that was used when the claim was added.
	/// </summary>
	public static class CTMSCliamTypes
	{
		public const string UserMenu = "http://schemas.microsoft.com/ws/2008/06/identity/claims/usermenu";
		public const string MerchantRefID = "http://schemas.microsoft.com/ws/2008/06/identity/claims/merchantrefid";
		public const string MerchantName = "http://schemas.microsoft.com/ws/2008/06/identity/claims/merchantname";
		public const string Profile = "http://schemas.microsoft.com/ws/2008/06/identity/claims/profile";
		public const string Logo = "http://schemas.microsoft.com/ws/2008/06/identity/claims/logo";
		public const string IdentityProvider = "http://schemas.microsoft.com/accesscontrolservice/2010/07/claims/identityprovider";
		public const string ASPNETIdentity = "ASP.NET Identity";
		public const string ASPNETIdentityValue = "http://www.w3.org/2001/XMLSchema#string";
		public const string ASPNET_SessionId = "ASP.NET_SessionId";
		public const string SessionId = "SessionId";
		public const string AuditId = "AuditId";
		public const string LoginDateTime = "LoginDateTime";
		public const string UserId = "UserId";
		public const string IsBulkR2P = "IsBulkR2P";
		public const string IsAggregator = "IsAggregator";
		public const string IsParent = "IsParent";
		public const string MaxNumberOfExportRecords = "MaxNumberOfExportRecords";
		public const string CurrencyList = "CurrencyList";
		public const string BankCurrency = "BankCurrency";

	}
	public enum ConfParamaterServiceActions
	{
		Save,
		Fetch,
		FetchAll,
		Search,
		Delete
	}

	public enum CountServiceActions
	{
		Fetch
	}
	public enum DashboardServiceActions
	{
		Fetch,
		FetchInactiveTerminals,
		FetchActiveTerminals,
		FetchMerchantDashboard,
		FetchAccountSummary
	}
	/// <summary>
	/// Explicit values start at 1, so this enum's default value, 0, matches no named member. A
	/// field of this type that is left unset holds 0, not UserCreation.
	/// </summary>
	public enum EmailTermplateType
	{
		UserCreation = 1,
		UserResetPassword = 2,
		SendOTP = 3,
		OrderRequest = 4,
		OrderPayment = 5
	}
	public enum ExchangeRateServiceActions
	{
		Fetch,
		FetchAll,
		Save,
		Delete,
		Search
	}
	public enum HostServiceActions
	{
		Fetch,
		FetchAll,
		Save,
		Search,
		GetAvailableHostId,
		ValidateHostWithMerchant
	}
	public enum LogActions
	{
		SearchSystemAudit,
		FetchAuditActions,
		LogAudit,
		/// <summary>
		/// Many members share one line, but their values still follow declaration order:
		/// SearchCommunicationLog is 3 and LogBenefitError, the last, is 14.
		/// </summary>
		SearchCommunicationLog, SearchExceptionLog, SearchExceptionLogPWMS, FetchExceptionLog, FetchAllExceptionLog, LogException, SearchSmsLog, SearchSystemEventLog, SearchAuditDetailsLog,
		CommunicationLogSearchPWMS, SearchExportedFilesDownloads, LogBenefitError
	}

	public enum LookupServiceActions
	{
		Fetch,
		FetchWithSearch
	}
	public enum MerchantServiceActions
	{
		/// <summary>
		/// The five members on this line take 0 to 4, so FetchChildMerchant on the next line is 5.
		/// </summary>
		FetchAll, FetchAllCustom, Search, SearchGrid, Fetch,
		FetchChildMerchant,
		ValidateMerchantId,
		Save,
		FetchTerminals, FetchAssignedTerminals,
		SearchMerchantBranch,
		SearchMerchantBatch,
		FetchMerchantBranch,
		FetchMerchantBatch,
		FetchAllMerchantBranch,
		SaveMerchantBranch,
		SaveMerchantBatch,
		SavePayLinkOrder,
		SearchPayLinkOrder,
		OrderPaymentTransaction,
		GetBraroNiaCode,
		GetAllBraroNiaCode,
		GetNewMerchantId,
		CheckWalletNumber,
		MVisaBinMerchant,
		UnRegisterMobile, ForceAdvice,
		Deposit,
		mVisaAccount,
		GetParentChildWallet,
		GetMerchantMDRExceptionalAvailableFromBank,
		FetchMerchantMDRTemplate,
		GetOrderDetails,
		FetchMerchantDocument,
		SavePayLinkOrderDocument,
		ValidateBulkMerchant,
		SearchBulkMerchantMaster,
		SearchBulkMerchantDetails,
		SaveBulkMerchant,
		GetMerchantMDRAndExceptional,
		GetMerchantExceptional,
		GetMerchantMDRData,
		ValidateBulkR2P,
		SearchBulkR2PMaster,
		SearchBulkR2PDetails,
		SaveBulkR2P,
		SendR2P,
		StopSaveBulkMerchant,
		StopSaveBulkR2P,
		SaveBulkOrderUploadFile,
		SearchBulkOrderUploadFile,
		FetchBulkOrderUploadFile,
		FetchAllMerchantByAggregatorId,
		GetNotificationData,
		ResendOrderNotification,
		ValidateBulkRefund,
		SearchBulkRefundMaster,
		SearchBulkRefundDetails,
		SaveBulkRefund,
		StopSaveBulkRefund,
		SearchMerchantBalance,
		SearchMerchantNegativeBalance
	}

	public enum NPSActions
	{
		GetNPSLoggedinStatus,
		NPSLogin
	}

	public enum PayLinkServiceActions
	{
		DorreNoCard
	}
	/// <summary>
	/// Service areas in declaration order, from User at 0 to Survey, the last, at 21. A new area
	/// added at the end takes 22 and leaves the existing numbers unchanged.
	/// </summary>
	public enum Services
	{
		User,
		Bank,
		Host,
		ConfParamater,
		AppVersion,
		Terminal,
		ExchangeRate,
		Lookup,
		Merchant,
		Audits,
		Log,
		Count,
		Transaction,
		SupportTicket,
		Dashboard,
		SysPrefrence,
		WebTerminal,
		ApprovalPipeline,
		BankMDRExceptionalSetting,
		BalanceManagement,
        NPS,
        Survey

	}

	public enum SupportTicketServiceActions
	{
		Fetch, FetchAll, Save,SaveTicketMessage,
		Search
	}


	public enum SurveyActions
	{
		Save,
		Fetch,
		Search,
		SearchQuestionsForSurvey,
		FetchQuestionsForSurvey,
		FetchAllQuestionsForSurvey,
		SaveQuestionsForSurvey,
		FetchAllSurveyQuestions,
		SaveSurveyQuestions
	}


	public enum SysPrefrenceServiceActions
	{
		Save,
		Fetch,
		GetSystemMode,
		UpdateSystemMode
	}
	public enum TerminalServiceActions
	{
		/// <summary>
		/// Fetch is 0, FetchAll 1 and SaveTerminal 2. The members on the following lines continue
		/// from 3.
		/// </summary>
		Fetch, FetchAll, SaveTerminal,
		FetchInventoryTerminal,
		FetchAllInventoryTerminal,
		SearchInventoryTerminal,
		SaveInventoryTerminal,
		SearchInventoryTerminalHistory,
		SaveBulkInventoryTerminal,
		SearchTerminal,
		DeployTerminal,
		FetchInventorySimCard,
		FetchAllInventorySimCard,
		SaveInventorySimCard,
		SearchInventorySimCard,
		BuildConfigurationProfile,
		SaveConfigurationProfile,
		SaveTerminalFile,
		FetchInventoryPaperRoll,
		FetchAllInventoryPaperRoll,
		SaveInventoryPaperRoll,
		SearchInventoryPaperRoll,
		SearchInventoryPaperRollHistory,
		FetchTerminalFile,
		SearchConfigHistory,
		SearchTerminalTemplate,
		FetchTerminalTemplate,
		SaveTerminalTemplate,
		AssignTerminalsToTemplate,
		SearchUpdateTerminalState,
		FetchTerminalType, FetchAllTerminalType,
		NewTerminalIdInventoryItemsInventoryTerminal,
		ValidateAcquirerTerminalId,
		FetchWebTerminalByQRNode,
		SearchBulkTerminalMaster,
		SearchBulkTerminalDetails,
		ValidateBulkTerminal,
		SaveBulkTerminal,
		StopSaveBulkTerminal
	}

	public enum TransactionServiceActions
	{
		/// <summary>
		/// Numbering runs across all lines in order, so GetTopMerchant, the first member on the
		/// next line, is 9.
		/// </summary>
		Fetch, FetchAll, GeoSearch, Search, SearchGrid, FetchReceipt, SearchSettlement, FetchCustomerReceipt, FetchWalletSettlement,
		GetTopMerchant, SearchTerminalsLastTransaction, RefundTransaction, CaptureTransaction, VoidAuthTransaction, FetchMerchantSettlement, FetchMerchantSettlementLibya,
		ManualSettlement, SaveApprovalBatch, FetchFees, UpdateFees, FetchBillingReport, MerchantSVAWithdrawal, FetchMerchantBalance, AMSTransactionSearch, SearchTransferAfterDeliveryTransaction,
		WithdrawalHistorySearch, WithdrawalHistoryDetailsSearch, FetchMerchantAvailableWithdrawalBalance, BulkMerchantSVAWithdrawal,
		AggAMSTransactionSearch, AggMerchantWithdrawal,
		DebitCreditTransaction, LogSendEmail, FetchLogSendEmail, SendTransactionReceipt,
		ValidateBulkDispute,
		SearchBulkDisputeMaster,
		SearchBulkDisputeDetails,
		SaveBulkDispute,
		FetchMomoPayRefundTransactionsDetails
	}

	public enum UserServiceActions
	{
		/// <summary>
		/// Runs from UserLogin at 0 to SessionKeepAlive at 15.
		/// </summary>
		UserLogin,
		ValidateOtp,
		Search,
		Fetch,
		Activate,
		ResetPassword,
		Save,
		Register,
		Update,
		GenerateUserId,
		SignOut,
		SendEmail,
		UpdatePassword,
		ForgotPasswordTrialsService,
		CheckForgotPasswordOtpService,
		SessionKeepAlive

	}

	public enum WebTerminalServiceActions
	{
		/// <summary>
		/// Search is 0, Fetch 1 and Save 2.
		/// </summary>
		Search, Fetch, Save
	}
}
