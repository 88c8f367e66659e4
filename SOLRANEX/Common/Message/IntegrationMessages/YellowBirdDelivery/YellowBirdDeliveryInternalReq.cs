namespace Common.Message.IntegrationMessages.YellowBirdDelivery
{
    /// <summary>
    /// What a Cube operation asks of the YellowBird delivery host (handed to the adapter as its AdditionalData); the adapter's
    /// TransactionTypeId picks the call: 0 delivery, 1 price estimation, 2 nearest driver, 3 request status, 4 driver location.
    /// </summary>
    public class YellowBirdDeliveryInternalReq
    {
        /// <summary>
        /// Holds the fields of every call at once and each call reads its own, so price estimation
        /// uses Origin and Destination.
        /// </summary>
        public string action { get; set; }
        public string CountryCode { get; set; }
        public string VehicleType { get; set; }
        public YellowBirdContactInfo PickUpContactInfo { get; set; }
        public YellowBirdContactInfo DropOffContactInfo { get; set; }
        public YellowBirdLocation Origin { get; set; }
        public YellowBirdLocation Destination { get; set; }
        public YellowBirdLocation Position { get; set; }
        /// <summary>
        /// RequestID is read by the status and driver-location calls.
        /// </summary>
        public string RequestID { get; set; }
    }
}
