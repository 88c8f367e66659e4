namespace Common.Message.IntegrationMessages.YellowBirdDelivery
{
    /// <summary>
    /// YellowBird: current location of the driver of a delivery request.
    /// </summary>
    public class DriverLocationCallReq : ExternalRequestBase
    {
        public string action { get; set; }
        /// <summary>
        /// The same requestID that CurrentRequestStatusReq uses for that delivery.
        /// </summary>
        public string requestID { get; set; }
    }
}
