namespace Common.Message.IntegrationMessages.Samsung
{
    /// <summary>
    /// The merchant's Samsung Pay service id.
    /// </summary>
    public class Service
    {
        /// <summary>
        /// Nested in its own object instead of being a plain string in PaymentDetails.
        /// </summary>
        public string id { get; set; }
    }
}
