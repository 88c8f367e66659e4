namespace Common.Message.IntegrationMessages.YellowBirdDelivery
{
    /// <summary>
    /// YellowBird: order a delivery from a pick-up to a drop-off contact.
    /// </summary>
    public class DeliveryReq : ExternalRequestBase
    {
        public string action { get; set; }
        public string countryCode { get; set; }
        public string vehicleType { get; set; }
        /// <summary>
        /// Each contact nests a YellowBirdLocation, so the positions travel inside the contacts.
        /// </summary>
        public YellowBirdContactInfo pickUpContactInfo { get; set; }
        public YellowBirdContactInfo dropOffContactInfo { get; set; }
    }
}
