/*
 * Adds nothing, so it reports only the MOMOPayExternalRes fields, such as ResponseCode.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class CreateApiUserRes : MOMOPayExternalRes
    {
    }
}
