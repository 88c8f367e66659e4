namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// One CyberSource service of a transaction (e.g. ics_auth) and its reason code.
    /// </summary>
    public class Application
    {
        public string name { get; set; }
        /// <summary>
        /// reasonCode and rCode are separate strings; neither is derived from the other here.
        /// </summary>
        public string reasonCode { get; set; }
        public string rCode { get; set; }
        public string rFlag { get; set; }
        public string rMessage { get; set; }
    }
}
