/*
 * Has no members, so an instance carries no search data at all.
 */
namespace Common.Message.IntegrationMessages.Invoice
{
    public class PaymentOrderTransactionSearchModel
    {
    }
}
