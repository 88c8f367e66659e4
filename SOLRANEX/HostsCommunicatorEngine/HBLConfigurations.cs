namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// A bank notification sent to the HBL notification host: the merchant and terminal it concerns.
    /// </summary>
    public class HBLConfigurations : AdditionalConfigurations
    {
        /// <summary>
        /// Plain data for one notification; the caller sets both values.
        /// </summary>
        public string MerchantRefId { get; set; }

        public string TerminalNodeId { get; set; }
    }
}
