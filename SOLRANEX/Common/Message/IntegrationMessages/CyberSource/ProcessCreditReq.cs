/*
 * Credit request carrying the reference, card, order amount and point-of-sale data; unlike
 * ProcessPaymentReq it has no processingInformation, and parts left null are omitted.
 */
namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// CyberSource: credit a card (OCT).
    /// </summary>
    public class ProcessCreditReq : CyberSourceRequestBase
    {
        public ClientReferenceInformation clientReferenceInformation { get; set; }
        public PaymentInformation paymentInformation { get; set; }
        public OrderInformation orderInformation { get; set; }
        public PointOfSaleInformation pointOfSaleInformation { get; set; }
    }
}
