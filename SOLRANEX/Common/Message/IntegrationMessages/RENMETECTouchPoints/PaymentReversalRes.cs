namespace Common.Message.IntegrationMessages.RENMETECTouchPoints
{
    /// <summary>
    /// TouchPoints' answer to a reversal.
    /// </summary>
    public class PaymentReversalRes
    {
        /// <summary>
        /// The result sits under response, as in RedemptionRes; look at errorCode there.
        /// </summary>
        public TouchPointsResponse response { get; set; }
    }
}
