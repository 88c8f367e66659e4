namespace Common.Message.IntegrationMessages.YellowBirdDelivery
{
    /// <summary>
    /// YellowBird: estimate the price of a delivery between two positions.
    /// </summary>
    public class PriceEstimationReq : ExternalRequestBase
    {
        public string action { get; set; }
        public string countryCode { get; set; }
        public string vehicleType { get; set; }
        /// <summary>
        /// origin and destination are bare positions, not contacts as in DeliveryReq's pick-up and
        /// drop-off.
        /// </summary>
        public YellowBirdLocation origin { get; set; }
        public YellowBirdLocation destination { get; set; }
    }
}
