/*
 * Binds the generic NotifyInvoice operation to its concrete notify-invoice message types.
 */
using Common.Message.CubeMessages.InvoiceCloudMessages;

namespace SOLRANEX.CubeManagement.Invoice
{
    public class NotifyInvoice : NotifyInvoice<NotifyInvoiceReq, NotifyInvoiceRes>
    {
    }
}
