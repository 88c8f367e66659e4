namespace Common.Message.IntegrationMessages.Samsung
{
    /// <summary>
    /// Payment protocol of a Samsung Pay transaction.
    /// </summary>
    public class Protocol
    {
        /// <summary>
        /// Type and version are free text, and nothing here limits their values.
        /// </summary>
        public string type { get; set; }
        public string version { get; set; }
    }
}
