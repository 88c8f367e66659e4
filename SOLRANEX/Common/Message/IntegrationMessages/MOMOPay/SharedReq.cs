/*
 * Common base for the MOMOPay request types, adding nothing to ExternalRequestBase.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class SharedReq : ExternalRequestBase
    {
    }
}
