namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host to check the payer's one-time code (of the order's key, the POID, else of its id); a right
    /// code pays the order.
    /// </summary>
    public class CheckOTPExReq : InvoiceCloudRequestBase
    {
        public string POID { get; set; }
        public string MobileNumber { get; set; }
        /// <summary>
        /// The OTP is text, so a code's leading zeros are kept.
        /// </summary>
        public string OTP { get; set; }
        public long Id { get; set; }
    }
}
