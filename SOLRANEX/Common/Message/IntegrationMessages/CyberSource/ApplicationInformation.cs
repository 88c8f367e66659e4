using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// The CyberSource services a transaction ran.
    /// </summary>
    public class ApplicationInformation
    {
        public string reasonCode { get; set; }
        public string rCode { get; set; }
        public string rFlag { get; set; }
        /// <summary>
        /// Null unless set; check before enumerating.
        /// </summary>
        public List<Application> applications { get; set; }
    }
}
