namespace Framework.Definitions.SMS
{
    /// <summary>
    /// An error of a Smart SMS gateway answer.
    /// </summary>
    public class SmartSMSGatewayError
    {
        /// <summary>
        /// The lower-case name follows the gateway's answer, because deserialization binds by name.
        /// </summary>
        public string title { get; set; }

        public string detail { get; set; }
    }
}
