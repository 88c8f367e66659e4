namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Whether the invoice host recorded the order's payment.
    /// </summary>
    public class ConfirmPaymentOrderExternalRes : InvoiceCloudResponseBase
    {
    }
}
