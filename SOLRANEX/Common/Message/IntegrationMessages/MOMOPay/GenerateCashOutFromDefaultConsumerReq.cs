/*
 * Declares GenerateTokenReq, a SharedReq subtype with no fields of its own.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class GenerateTokenReq : SharedReq
    {
    }
}
