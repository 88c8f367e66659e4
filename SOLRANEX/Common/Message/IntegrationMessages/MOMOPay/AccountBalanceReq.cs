/*
 * Adds nothing to SharedReq; the type alone marks an account balance call.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class AccountBalanceReq : SharedReq
    {
    }
}
