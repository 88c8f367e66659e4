namespace Common.Message.IntegrationMessages.RENMETECTouchPoints
{
    /// <summary>
    /// Result part of a TouchPoints answer: approval code when approved, else the error.
    /// </summary>
    public class TouchPointsResponse
    {
        public string requestId { get; set; }
        public string approvalCode { get; set; }
        /// <summary>
        /// Points and balance come back as strings and must be parsed before any arithmetic.
        /// </summary>
        public string redeemedTouchPoints { get; set; }
        public string balance { get; set; }
        public string errorCode { get; set; }
        public string errorDesc { get; set; }
    }
}
