namespace Common.Constants
{
    /// <summary>
    /// Constants of the Mastercard Payment Gateway Services (MPGS) REST integration.
    /// </summary>
    public static class MPGSConstants
    {
        /// <summary>The MPGS call a Cube transaction is sent as (the host builds the URL and method from it).</summary>
        public enum TransactionType
        {
            Authorize = 1,
            Capture = 2,
            Pay = 3,
            VoidPay = 4,
            Refund = 5,
            Check3DSEnrollment = 6,
            AnalyzePayerAuthResponse = 7,
            Retrieve3DS2Information = 8
        }

        public const string OperationAUTHORIZE = "AUTHORIZE";
        public const string OperationCAPTURE = "CAPTURE";
        public const string OperationPAY = "PAY";
        public const string OperationRefund = "REFUND";
        public const string OperationVoid = "VOID";

        /// <summary>Currency sent when the transaction's currency is not in the currency list.</summary>
        public const string Currency = "EGP";

        public const string SourceOfFundType = "CARD";
        public const string TransactionSource = "CARD_PRESENT";
        public const string TransactionSourceInternet = "INTERNET";
        public const string TransactionSourceMoto = "MOTO";
        public const string PageGenerationMode = "CUSTOMIZED";

        public const string PanEnteryKEYED = "KEYED";
        public const string PanEnterySWIPE = "SWIPE";
        public const string PanEnteryCHIP = "CHIP";
        public const string PanEnteryCHIPFALLBACK = "CHIP_FALLBACK";
        public const string PanEnteryCONTACTLESS = "CONTACTLESS";

        public const string posTerminalLocationON = "MERCHANT_TERMINAL_ON_PREMISES";
        public const string posTerminalLane = "1";
        public const string posTerminalAttened = "ATTENDED";
        public const string onlineReasonCode = "ICC_FORCED_ONLINE";
        public const string cardPresenceCapability = "CARD_PRESENT";

        /// <summary>Acquirer code of an approved transaction.</summary>
        public const string SuccessActionCode = "00";

        public const string MerchantNotAllowedAuthCapture = "Merchant is not allowed to authorize and capture";
        public const string MerchantNotAllowedPurchase = "Merchant is not allowed to purchase";
    }
}
