namespace Common.Message.IntegrationMessages.YellowBirdDelivery
{
    /// <summary>
    /// YellowBird: status of a delivery request.
    /// </summary>
    public class CurrentRequestStatusReq : ExternalRequestBase
    {
        public string action { get; set; }
        /// <summary>
        /// The same requestID that DriverLocationCallReq uses for that delivery.
        /// </summary>
        public string requestID { get; set; }
    }
}
