namespace Common.Message.IntegrationMessages.YellowBirdDelivery
{
    /// <summary>
    /// YellowBird: distance of the nearest driver to a position.
    /// </summary>
    public class NearestDriverDistanceReq : ExternalRequestBase
    {
        public string action { get; set; }
        public string countryCode { get; set; }
        public string vehicleType { get; set; }
        /// <summary>
        /// The position uses string latitude and longitude, like every YellowBird location.
        /// </summary>
        public YellowBirdLocation position { get; set; }
    }
}
