namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: reverse an authorization whose answer was not received (by the merchant reference).
    /// </summary>
    public class TimeOutReversalReq : CyberSourceRequestBase
    {
        /// <summary>
        /// The merchant reference is the only key, since the lost answer would have held the
        /// transaction id.
        /// </summary>
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public ReversalInformation reversalInformation { get; set; }
    }
}
