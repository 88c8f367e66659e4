/*
 * Serves the texts of the pay page and light box as static read-only properties, each returning a
 * fixed English literal.
 */
namespace PayInterface.Resources
{
    /// <summary>Texts of the pay page and light box.</summary>
    public static class LightBox
    {
        /// <summary>
        /// Each getter returns the same literal on every read, with no per-language lookup here.
        /// </summary>
        public static string AnErrorOccurredWhileProcessingPaymentOrder => "An error occurred while processing the payment order.";
        public static string Can_tConnectToService => "Can't connect to the service, please try again later.";
        /// <summary>
        /// Together with CheckR2PValue, it describes the rule for a request-to-pay value: an
        /// 11-digit mobile number starting with 01, or a 9-digit wallet alias. The texts do not
        /// enforce that rule.
        /// </summary>
        public static string CheckR2PMobileValue => "The mobile number must start with 01.";
        public static string CheckR2PValue => "Enter a mobile number of 11 digits or a wallet alias of 9 digits.";
        /// <summary>
        /// A generic required-field message, not tied to any one field.
        /// </summary>
        public static string EmptyText => "This field is required.";
        public static string FailedSendSMS => "The SMS could not be sent.";
        public static string FailedToConnectToPWMS => "Failed to connect to the wallet service.";
        public static string InvalidBillsData => "Invalid bills data.";
        public static string MerchantOrTerminalInactive => "The merchant or terminal is inactive.";
        /// <summary>
        /// A generic message for fields that accept digits only.
        /// </summary>
        public static string NumberValue => "Enter numbers only.";
        public static string OrderIsAlreadyPaid => "This order is already paid.";
        public static string Pay => "Pay";
        public static string PayByCard => "Pay by card";
        public static string PayByWallet => "Pay by wallet";
        public static string CardNumber => "Card number";
        public static string NameOnCard => "Name on card";
        public static string ExpiryDate => "Expiry date";
        public static string CVV => "CVV";
        public static string Amount => "Amount";
        public static string Merchant => "Merchant";
        public static string ScanQrToPay => "Scan the QR code with your wallet application to pay.";
        public static string OrderNotFound => "The payment order was not found.";
        public static string PaymentSucceeded => "Payment succeeded";
    }
}
