namespace Common.Message.IntegrationMessages.YellowBirdDelivery
{
    /// <summary>
    /// A geographic position for the YellowBird delivery API.
    /// </summary>
    public class YellowBirdLocation
    {
        /// <summary>
        /// Coordinates are text, so their number format and precision are whatever the caller sets.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
    }
}
