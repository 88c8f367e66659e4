/*
 * Subtype of SharedReq with no fields; the type alone identifies this call.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class oauth2V1UserinfoReq : SharedReq
    {
    }
}
