namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Amount and currency.
    /// </summary>
    public class AmountDetails
    {
        /// <summary>
        /// A string, so the amount goes out in exactly the decimal format it was set with.
        /// </summary>
        public string totalAmount { get; set; }
        public string currency { get; set; }
    }
}
