/*
 * Names, as string constants, the keys of the configuration parameters. Each constant's value
 * spells its own identifier exactly, so the text a parameter is found by and the identifier must
 * stay alike. Being const, each value is copied into every assembly that uses it when that
 * assembly is built, so a changed value takes effect only in callers that are rebuilt. The class
 * holds keys only: no parameter value, default or type is kept here, and the position of a key in
 * the class has no effect on lookup.
 */
namespace Common.Constants
{
    /// <summary>
    /// Keys (ParamKey) of the configuration parameters read through SysConfigurationManager, system-wide or per bank.
    /// </summary>
    public static class ConfParameterConstants
    {
        /// <summary>
        /// ActiveSMSApi sits beside the key sets of several SMS senders further down (Ivas,
        /// SmartSMSGateway, Twilio, Vodafone), and each sender's keys share its name as a prefix.
        /// </summary>
        public const string ActiveSMSApi = "ActiveSMSApi";
        public const string BraroNiaRoot = "BraroNiaRoot";
        /// <summary>
        /// The list mostly runs in alphabetical order rather than by pairing, so BulkHourEnd comes
        /// before BulkHourStart, and EndHoursWindowsService and StartHoursWindowsService lie far
        /// apart. Nothing in this class ties such keys together or checks their order.
        /// </summary>
        public const string BulkHourEnd = "BulkHourEnd";
        public const string BulkHourStart = "BulkHourStart";
        public const string ChildMerchantCountLimit = "ChildMerchantCountLimit";
        public const string CodeTagQRHeight = "CodeTagQRHeight";
        public const string CodeTagQRWidth = "CodeTagQRWidth";
        /// <summary>
        /// Each of the three hosts NPS, DRAVOLIN and SYRINEX has a Cutover...EnvVar key here and an
        /// ...IsLogoff key further down, so a new host of the same kind would need both keys.
        /// </summary>
        public const string CutoverNPSEnvVar = "CutoverNPSEnvVar";
        public const string CutoverDRAVOLINEnvVar = "CutoverDRAVOLINEnvVar";
        public const string CutoverSYRINEXEnvVar = "CutoverSYRINEXEnvVar";
        public const string DailyLimitEditMerchant = "DailyLimitEditMerchant";
        public const string DefaultAddedHourToTimezoneUTC = "DefaultAddedHourToTimezoneUTC";
        public const string DefaultCurrencyCode = "DefaultCurrencyCode";
        public const string DRAVOLINIsLogoff = "DRAVOLINIsLogoff";
        public const string DTFSubscriptionGenerationDay = "DTFSubscriptionGenerationDay";
        public const string EnableMomoRefundUsingR2p = "EnableMomoRefundUsingR2p";
        public const string EnableMultiRefundTransactionPerBank = "EnableMultiRefundTransactionPerBank";
        public const string EnableR2PFromOVA2Merchant = "EnableR2PFromOVA2Merchant";
        public const string EndHoursWindowsService = "EndHoursWindowsService";
        /// <summary>
        /// Keys whose values are credentials, such as FirebaseServerKey, InvoiceCloudSecretKey,
        /// SmtpPassword, TwilioAuthToken and VodafoneSecretKey, hold only the parameter's name. The
        /// secret itself is kept with the stored parameter, not in this code.
        /// </summary>
        public const string FirebaseServerKey = "FirebaseServerKey";
        public const string FirebaseURL = "FirebaseURL";
        public const string InvoiceCloudClientId = "InvoiceCloudClientId";
        public const string InvoiceCloudSecretKey = "InvoiceCloudSecretKey";
        public const string InvoiceCloudURL = "InvoiceCloudURL";
        public const string IsMDRExceptional = "IsMDRExceptional";
        public const string IsSettlementMode = "IsSettlementMode";
        /// <summary>The Cube's address that MoMo posts the result of a request to pay to (X-Callback-Url); none: the poller checks it.</summary>
        public const string MomoPayCallBackUrl = "MomoPayCallBackUrl";
        /// <summary>Seconds between the runs of the job that transfers the merchants' MoMo balances from the OVA.</summary>
        public const string MomoPayTransferToMerchantsSeconds = "MomoPayTransferToMerchantsSeconds";
        public const string IvasServiceUrl = "IvasServiceUrl";
        public const string IvasSMSEmail = "IvasSMSEmail";
        public const string IvasSMSpassword = "IvasSMSpassword";
        public const string JavaJDKFolderPath = "JavaJDKFolderPath";
        public const string LightboxURL = "LightboxURL";
        public const string ApplePaySessionURL = "ApplePaySessionURL";
        public const string LinkedAppName = "LinkedAppName";
        public const string M2MDailyMaximumLimit = "M2MDailyMaximumLimit";
        public const string M2MMonthlyMaximumLimit = "M2MMonthlyMaximumLimit";
        /// <summary>
        /// The numbers inside the MadaField and NPSField keys are part of the key text and have to
        /// be kept exactly as written.
        /// </summary>
        public const string MadaField122 = "MadaField122";
        public const string MadaField32 = "MadaField32";
        public const string MadaField60 = "MadaField60";
        public const string MaintenanceMode = "MaintenanceMode";
        public const string MaxNumberOfExportRecords = "MaxNumberOfExportRecords";
        public const string MaxRecordsInCommunicationLogFile = "MaxRecordsInCommunicationLogFile";
        public const string MerchantAppName = "MerchantAppName";
        /// <summary>
        /// MerchantIdsRangeFrom and MerchantIdsRangeTo are two separate keys, and nothing here
        /// checks that From is at most To.
        /// </summary>
        public const string MerchantIdsRangeFrom = "MerchantIdsRangeFrom";
        public const string MerchantIdsRangeTo = "MerchantIdsRangeTo";
        public const string MerchantTerminalGroups = "MerchantTerminalGroups";
        public const string NotAllowedForPts = "NotAllowedForPts";
        public const string NPSField127 = "NPSField127";
        public const string NPSField33 = "NPSField33";
        public const string NPSField48 = "NPSField48";
        public const string NPSField60 = "NPSField60";
        public const string NPSField61 = "NPSField61";
        public const string NPSIsLogoff = "NPSIsLogoff";
        public const string NPSListnerEnabled = "NPSListnerEnabled";
        /// <summary>
        /// The email templates come in subject and body key pairs for order payment, order request,
        /// user creation and user password reset, four pairs in all. TransactionSMSTemplate and
        /// TransactionSMSTemplateVoid match SendSMSWithTransactionSale and
        /// SendSMSWithTransactionVoid by name.
        /// </summary>
        public const string OrderPaymentBodyEmailTemplate = "OrderPaymentBodyEmailTemplate";
        public const string OrderPaymentSubjectEmailTemplate = "OrderPaymentSubjectEmailTemplate";
        public const string OrderRequestBodyEmailTemplate = "OrderRequestBodyEmailTemplate";
        public const string OrderRequestSubjectEmailTemplate = "OrderRequestSubjectEmailTemplate";
        public const string PathToSaveLogs = "PathToSaveLogs";
        public const string PathToSaveManualSettlementReports = "PathToSaveManualSettlementReports";
        /// <summary>
        /// The refund MDR keys follow the channels of Enums.TransactionChannelEnum (mVisa, Tahweel,
        /// VisaOrMasterCard), plus NPS and the general ReturnMDRWithRefund. TakeMDRWithRefund is a
        /// separate key beside them.
        /// </summary>
        public const string ReturnMDRWithmVisaRefund = "ReturnMDRWithmVisaRefund";
        public const string ReturnMDRWithNPSRefund = "ReturnMDRWithNPSRefund";
        public const string ReturnMDRWithRefund = "ReturnMDRWithRefund";
        public const string ReturnMDRWithTahweelRefund = "ReturnMDRWithTahweelRefund";
        public const string ReturnMDRWithVisaOrMasterCardRefund = "ReturnMDRWithVisaOrMasterCardRefund";
        public const string SaveEventInCSVFile = "SaveEventInCSVFile";
        public const string SecureHashEnabled = "SecureHashEnabled";
        public const string SendSMSWithTransactionSale = "SendSMSWithTransactionSale";
        public const string SendSMSWithTransactionVoid = "SendSMSWithTransactionVoid";
        public const string SizeOfFileToSaveLogs = "SizeOfFileToSaveLogs";
        public const string SmartSMSGatewayPassword = "SmartSMSGatewayPassword";
        public const string SmartSMSGatewaySenderId = "SmartSMSGatewaySenderId";
        public const string SmartSMSGatewayServiceUrl = "SmartSMSGatewayServiceUrl";
        public const string SmartSMSGatewayUsername = "SmartSMSGatewayUsername";
        public const string SmtpEnableSsl = "SmtpEnableSsl";
        public const string SmtpHost = "SmtpHost";
        public const string SmtpPassword = "SmtpPassword";
        public const string SmtpPort = "SmtpPort";
        public const string SmtpSenderEmail = "SmtpSenderEmail";
        public const string SmtpUserName = "SmtpUserName";
        public const string StartHoursWindowsService = "StartHoursWindowsService";
        public const string SYRINEXIsLogoff = "SYRINEXIsLogoff";
        public const string TakeMDRWithRefund = "TakeMDRWithRefund";
        public const string TerminalAppFilePort = "TerminalAppFilePort";
        /// <summary>
        /// There are five ThreadCount keys, one for each bulk step: approval save, merchant save,
        /// merchant validation, R2P save and R2P validation.
        /// </summary>
        public const string ThreadCountBulkApprovalSave = "ThreadCountBulkApprovalSave";
        public const string ThreadCountBulkMerchantSave = "ThreadCountBulkMerchantSave";
        public const string ThreadCountBulkMerchantValidation = "ThreadCountBulkMerchantValidation";
        public const string ThreadCountBulkR2PSave = "ThreadCountBulkR2PSave";
        public const string ThreadCountBulkR2PValidation = "ThreadCountBulkR2PValidation";
        public const string TransactionSMSTemplate = "TransactionSMSTemplate";
        public const string TransactionSMSTemplateVoid = "TransactionSMSTemplateVoid";
        public const string TwilioAccountSID = "TwilioAccountSID";
        /// <summary>Address of the Twilio REST API (when set, the SMS go there instead of api.twilio.com).</summary>
        public const string TwilioApiUrl = "TwilioApiUrl";
        public const string TwilioAuthToken = "TwilioAuthToken";
        public const string TwilioFromNumber = "TwilioFromNumber";
        public const string UserCreationBodyEmailTemplate = "UserCreationBodyEmailTemplate";
        public const string UserCreationSubjectEmailTemplate = "UserCreationSubjectEmailTemplate";
        public const string UserResetPasswordBodyEmailTemplate = "UserResetPasswordBodyEmailTemplate";
        public const string UserResetPasswordSubjectEmailTemplate = "UserResetPasswordSubjectEmailTemplate";
        public const string VodafoneSecretKey = "VodafoneSecretKey";
        public const string VodafoneServiceUrl = "VodafoneServiceUrl";
        public const string VodafoneSMSAccountId = "VodafoneSMSAccountId";
        public const string VodafoneSMSPassword = "VodafoneSMSPassword";
        public const string VodafoneSMSSenderName = "VodafoneSMSSenderName";
        /// <summary>
        /// From here on the keys no longer keep even the loose alphabetical order above, and since
        /// order has no effect, a new key can be added anywhere in the class.
        /// </summary>
        public const string PWMSServiceUrl = "PWMSServiceUrl";
        public const string PayMobServiceUrl = "PayMobServiceUrl";
        public const string PayMobApiKey = "PayMobApiKey";
        public const string AutoBatch = "AutoBatch";
        public const string UsersLoginTrialForLastMinutes = "UsersLoginTrialForLastMinutes";
        public const string UsersMaxLoginTrials = "UsersMaxLoginTrials";
        /// <summary>
        /// EnableLoginOtp and LoginOtpExpiryMinutes are independent keys; the unit of the expiry is
        /// carried only in the key's name.
        /// </summary>
        public const string EnableLoginOtp = "EnableLoginOtp";
        public const string LoginOtpExpiryMinutes = "LoginOtpExpiryMinutes";
    }
}
