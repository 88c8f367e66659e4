/*
 * Common base for the MOMOPay response types, adding nothing to ExternalResponseBase.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class SharedRes : ExternalResponseBase
    {
    }
}
