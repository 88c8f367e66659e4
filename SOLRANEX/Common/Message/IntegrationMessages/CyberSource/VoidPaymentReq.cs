/*
 * Request to void a CyberSource payment, carrying the client reference.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: void a payment.
    /// </summary>
    public class VoidPaymentReq : CyberSourceRequestBase
    {
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        /// <summary>
        /// reversalInformation reuses the OrderInformation type rather than a type of its own.
        /// </summary>
        public OrderInformation reversalInformation { get; set; }
    }
}
