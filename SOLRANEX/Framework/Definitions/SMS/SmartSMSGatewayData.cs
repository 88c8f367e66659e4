namespace Framework.Definitions.SMS
{
    /// <summary>
    /// The data part of a Smart SMS gateway answer.
    /// </summary>
    public class SmartSMSGatewayData
    {
        /// <summary>
        /// The lower-case name follows the gateway's answer, because deserialization binds by name.
        /// </summary>
        public string status { get; set; }

        public string id { get; set; }
    }
}
