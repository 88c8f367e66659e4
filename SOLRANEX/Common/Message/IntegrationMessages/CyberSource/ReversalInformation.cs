namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Amount of an authorization reversal.
    /// </summary>
    public class ReversalInformation
    {
        /// <summary>
        /// Reuses AmountDetails, so the reversal amount is a string like every other amount.
        /// </summary>
        public AmountDetails amountDetails { get; set; }
        public string reason { get; set; }
    }
}
