/*
 * Reversal request made of a client reference plus ReversalInformation with the amount and reason,
 * serialized through CyberSourceRequestBase.ToString.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: reverse an authorization.
    /// </summary>
    public class ProcessAuthorizationReversalReq : CyberSourceRequestBase
    {
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public ReversalInformation reversalInformation { get; set; }
    }
}
