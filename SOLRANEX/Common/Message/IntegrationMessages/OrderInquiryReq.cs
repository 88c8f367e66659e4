namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// PayMob order of an order id.
    /// </summary>
    public class OrderInquiryReq : PayMobRequestBase
    {
        /// <summary>
        /// Sent as a string, though OrderInquiryRes returns the order id as a long.
        /// </summary>
        public string order_id { get; set; }
    }
}
