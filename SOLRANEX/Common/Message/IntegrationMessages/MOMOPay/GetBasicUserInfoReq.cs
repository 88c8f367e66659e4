/*
 * Subtype of SharedReq that adds no fields.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class GetBasicUserInfoReq : SharedReq
    {
    }
}
