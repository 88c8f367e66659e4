/*
 * Exposes the generic terminal last-order operation as a concrete, non-generic type bound to the
 * GetLastOrderReq and GetLastOrderRes messages.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Framework.Manager;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.CubeManagement.Invoice
{
    public class GetTerminalLastOrder : GetTerminalLastOrder<GetLastOrderReq, GetLastOrderRes>
    {
    }
}
