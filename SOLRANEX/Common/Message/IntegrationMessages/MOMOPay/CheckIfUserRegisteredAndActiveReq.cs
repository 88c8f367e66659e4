/*
 * Subtype of SharedReq with no fields of its own.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class CheckIfUserRegisteredAndActiveReq : SharedReq
    {
    }
}
