namespace Common.Constants
{
    /// <summary>
    /// Messages the Cube answers with when a request for the invoice host (INVCHost) can't be sent.
    /// </summary>
    public static class InvoiceCloudCommunicatorErrorsConstants
    {
        /// <summary>
        /// These texts are returned as messages, so rewording changes what callers see and any
        /// comparison made on them.
        /// </summary>
        public const string InvalidFetchBillerMerchantId = "Merchant is not registered as a biller";
        public const string InvalidInitiateOrderTerminalId = "Terminal does not exist";
        public const string InvoiceCloudUrlNotConfigured = "Invoice host URL is not configured";
        public const string InvoiceCloudNoResponse = "No response from the invoice host";
    }
}
