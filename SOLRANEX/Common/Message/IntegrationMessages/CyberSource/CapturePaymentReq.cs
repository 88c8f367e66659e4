/*
 * Capture request serialized to JSON by CyberSourceRequestBase.ToString; any of its three parts
 * left null is left out of the body.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: capture an authorization.
    /// </summary>
    public class CapturePaymentReq : CyberSourceRequestBase
    {
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public OrderInformation orderInformation { get; set; }
        public PointOfSaleInformation pointOfSaleInformation { get; set; }
    }
}
