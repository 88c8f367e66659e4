/*
 * Subtype of SharedRes with no fields, so only base response data comes back.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class RefundRes : SharedRes
    {
    }
}
