namespace Common.Message.IntegrationMessages.Samsung
{
    /// <summary>
    /// The merchant shown on the Samsung Pay sheet.
    /// </summary>
    public class Merchant
    {
        /// <summary>
        /// Display name only; the merchant's Samsung id travels in Service.id.
        /// </summary>
        public string name { get; set; }
    }
}
