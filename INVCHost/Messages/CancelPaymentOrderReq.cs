/*
 * Request to set a payment order, named by its numeric id and its key, to the given
 * OrderPaymentStatus. The response adds nothing to the base response.
 */
using Common.Constants;
namespace INVCHost.Messages
{
    public class CancelPaymentOrderReq : ServiceBaseRequest
    {
        public long OrderId { get; set; }
        public string OrderKey { get; set; }
        public OrderPaymentStatus Status { get; set; }
    }

    public class CancelPaymentOrderRes : ServiceBaseResponse
    {

    }
}
