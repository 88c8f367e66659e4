namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// The third party (solution) a request comes through.
    /// </summary>
    public class Partner
    {
        /// <summary>
        /// Nested inside ClientReferenceInformation; leaving it null drops the whole partner
        /// object.
        /// </summary>
        public string thirdPartyCertificationNumber { get; set; }
        public string solutionId { get; set; }
    }
}
