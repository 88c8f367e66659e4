namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Amount and bill-to of an order.
    /// </summary>
    public class OrderInformation
    {
        /// <summary>
        /// Captures and refunds reuse this type; a billTo left null is omitted from their JSON.
        /// </summary>
        public AmountDetails amountDetails { get; set; }
        public BillTo billTo { get; set; }
    }
}
