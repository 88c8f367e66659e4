namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Base of the PayMob answers.
    /// </summary>
    public class PayMobResponseBase
    {
        /// <summary>
        /// No attributes map the names, so the property names in the PayMob types must match the
        /// fields as sent.
        /// </summary>
        public string message { get; set; }
    }
}
