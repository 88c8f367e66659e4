/*
 * Binds the generic GetLastInvoiceTransaction operation to the concrete
 * GetLastInvoiceTransactionReq and GetLastInvoiceTransactionRes message types, adding no members
 * of its own.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Common.Message.IntegrationMessages.Invoice;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;

namespace SOLRANEX.CubeManagement.Invoice
{
    public class GetLastInvoiceTransaction: GetLastInvoiceTransaction<GetLastInvoiceTransactionReq, GetLastInvoiceTransactionRes>
    {
    }
}
