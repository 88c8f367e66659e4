namespace Common.Message.IntegrationMessages.MPGS
{
    /// <summary>
    /// Why MPGS rejected a request.
    /// </summary>
    public class MPGSResError
    {
        /// <summary>
        /// Plain text fields; each stays null until set.
        /// </summary>
        public string cause { get; set; }
        public string explanation { get; set; }
        public string field { get; set; }
        public string validationType { get; set; }
    }
}
