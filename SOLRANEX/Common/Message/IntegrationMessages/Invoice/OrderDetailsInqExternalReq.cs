/*
 * Holds the order id, payer mobile and merchant context of the lookup, as plain properties with no
 * logic.
 */
namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host for a payment order.
    /// </summary>
    public class OrderDetailsInqExternalReq : InvoiceCloudRequestBase
    {
        public long OrderId { get; set; }
        public string MobileNumber { get; set; }
        /// <summary>
        /// Nullable, so "no method given" stays distinct from method 0.
        /// </summary>
        public int? PaymentMethodFromLightBox { get; set; }
        public long MerchantId { get; set; }
        public string POID { get; set; }
        public string VisitorDomain { get; set; }
        public bool IgnoreVisitLog { get; set; }
    }
}
