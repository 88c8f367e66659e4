namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// The id of the one-time code the invoice host sent.
    /// </summary>
    public class SendOTPExRes : InvoiceCloudResponseBase
    {
        /// <summary>
        /// 0 until set, so 0 cannot be told apart from a missing id.
        /// </summary>
        public long Id { get; set; }
    }
}
