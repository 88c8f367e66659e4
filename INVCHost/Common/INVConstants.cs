using System.Configuration;

namespace INVCHost
{
    /// <summary>
    /// Names and fixed values of the invoice host: request fields signed by the hmac, headers and cultures, and the
    /// placeholders ([MN], [PL], ...) that the notification templates of Resources.NotificationMessages carry.
    /// </summary>
    public static class INVConstants
    {
        // Fields of the request hmac (the Cube's InvoiceCloudCommunicator signs the same names).
        public const string TxnDateTime = "TxnDateTime";
        public const string ClientId = "ClientId";
        public const string OrderId = "OrderId";
        public const string MerchantId = "MerchantId";
        public const string TerminalId = "TerminalId";

        // Fields of the hmac sent to a biller's own API.
        public const string PS_TxnDateTime = "PS_TxnDateTime";
        public const string PS_BillerId = "PS_BillerId";
        public const string PS_InvoiceNo = "PS_InvoiceNo";

        public const string AcceptLanguageHeader = "Accept-Language";
        public const string ArCulture = "ar-EG";
        public const string EnCulture = "en-US";
        public const string ContentType = "Content-Type";
        public const string ApplicationXml = "application/xml";
        public const string DefaultCurrency = "EGP";
        public const int DefaultAddedDaysForOrderExpiry = 7;

        // Placeholders of the notification templates.
        public const string MN = "[MN]";
        public const string CN = "[CN]";
        public const string OID = "[OID]";
        public const string POID = "[POID]";
        public const string PL = "[PL]";
        public const string PRN = "[PRN]";
        public const string MR = "[MR]";
        public const string YC = "[YC]";
        public const string OTP = "[OTP]";
        public const string AMNTFRMT = "[AMNTFRMT]";
        public const string WalletService = "[WalletService]";
        public const string PaidDate = "[PaidDate]";
        public const string PaidTime = "[PaidTime]";
        public const string NoOFPayment = "[NoOFPayment]";
        public const string NoOFPaid = "[NoOFPaid]";
        public const string NoOFUnpaid = "[NoOFUnpaid]";

        /// <summary>The secret shared with the Cube (its InvoiceCloudSecretKey), from the INVSecretKey app setting.</summary>
        public static string INVSecretKey
        {
            get { return ConfigurationManager.AppSettings["INVSecretKey"]; }
        }
    }
}
