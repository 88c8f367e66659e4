namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// PayMob transaction of a reference number.
    /// </summary>
    public class TransactionInquiryReq : PayMobRequestBase
    {
        /// <summary>
        /// The lookup is by reference number, which TransactionInquiryRes also returns.
        /// </summary>
        public string reference_number { get; set; }
    }
}
