namespace Common.Message.IntegrationMessages.RENMETECTouchPoints
{
    /// <summary>
    /// TouchPoints' answer to a redemption.
    /// </summary>
    public class RedemptionRes
    {
        /// <summary>
        /// This can be null when the body carries no response object.
        /// </summary>
        public TouchPointsResponse response { get; set; }
    }
}
