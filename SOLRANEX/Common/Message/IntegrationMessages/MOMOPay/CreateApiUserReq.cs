/*
 * Adds only the callback host to the base fields of SharedReq.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class CreateApiUserReq : SharedReq
    {
        public string providerCallbackHost { get; set; }
    }
}
