namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: void a payment whose answer was not received (by the merchant reference).
    /// </summary>
    public class TimeOutVoidReq : CyberSourceRequestBase
    {
        /// <summary>
        /// The merchant reference is the only key left, since no transaction id came back.
        /// </summary>
        public ClientReferenceInformation clientReferenceInformation { get; set; }
    }
}
