/*
 * Subtype of SharedReq with no fields; the type alone selects the key generation call.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class GenerateAPIKeyReq : SharedReq
    {
    }
}
