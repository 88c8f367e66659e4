namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// EMV data of a card-present payment.
    /// </summary>
    public class Emv
    {
        public string tags { get; set; }
        public string cardSequenceNumber { get; set; }
        /// <summary>
        /// Nullable so an unset fallback is omitted rather than sent as false.
        /// </summary>
        public bool? fallback { get; set; }
        public int? fallbackCondition { get; set; }
    }
}
