namespace Common.Message.IntegrationMessages.YellowBirdDelivery
{
    /// <summary>
    /// A person and place of a YellowBird delivery (pick-up or drop-off).
    /// </summary>
    public class YellowBirdContactInfo
    {
        public string name { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
        /// <summary>
        /// Holds both a text address and a location, and nothing here keeps the two consistent.
        /// </summary>
        public YellowBirdLocation location { get; set; }
    }
}
