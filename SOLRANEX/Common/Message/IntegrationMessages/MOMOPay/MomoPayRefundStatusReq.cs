/*
 * Subtype of SharedReq with no fields; the type alone picks the refund status call.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class MomoPayRefundStatusReq : SharedReq
    {
    }
}
