/*
 * Request for an order's details. It identifies the order and merchant and has flags to include
 * expired orders and to skip the visit log.
 */
namespace INVCHost.Messages
{
    public class OrderDetailsInqReq : ServiceBaseRequest
    {
        public string POID { get; set; }
        public long OrderId { get; set; }
        public string MobileNumber { get; set; }
        public string VisitorDomain { get; set; }
        public int? PaymentMethodFromLightBox { get; set; }
        public long MerchantId { get; set; }
        public bool IncludeExpired { get; set; }
        public bool IgnoreVisitLog { get; set; }
        public string YallaCode { get; set; }
    }
}
