using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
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
    /// <summary>
    /// Notify Order Payment Class.
    /// </summary>
    public class NotifyOrderPayment : NotifyOrderPayment<NotifyOrderPaymentReq, NotifyOrderPaymentRes>
    {

    }
}
