/*
 * Names the transaction types and actions a bank notification can carry, as fixed strings whose
 * text is what gets sent.
 */
namespace Common.Constants
{
    /// <summary>
    /// Transaction types and actions sent in bank notifications.
    /// </summary>
    public static class BankNotificationManagementConstants
    {
        /// <summary>
        /// Each value equals its constant's name.
        /// </summary>
        public const string Sale = "Sale";
        public const string Refund = "Refund";
        public const string Capture = "Capture";
        public const string VoidAuth = "VoidAuth";
        public const string P2M = "P2M";
        public const string RefundP2M = "RefundP2M";
        public const string Void = "Void";
        public const string VoidRefund = "VoidRefund";
        public const string SendReceipt = "SendReceipt";
    }
}
