/*
 * Subtype of SharedReq with no fields; the type alone tells this call apart.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class GetR2PStatusReq : SharedReq
    {
    }
}
