/*
 * Closes the generic InvoicePaymentsSearch operation over InvoicePaymentsSearchReq and
 * InvoicePaymentsSearchRes, so the search can be used without type arguments.
 */
namespace SOLRANEX.CubeManagement.Invoice
{
    using Common.Constants;
    using Common.DbPropertyLayer;
    using Common.Exceptions;
    using Common.Message.CubeMessages.InvoiceCloudMessages;
    using Common.Message.IntegrationMessages.Invoice;
    using Framework.Core;
    using Framework.Manager;
    using HostsCommunicatorEngine;
    using Newtonsoft.Json;
    using SOLRANEX.DBHelper;
    using SOLRANEX.Security;

    public class InvoicePaymentsSearch : InvoicePaymentsSearch<InvoicePaymentsSearchReq, InvoicePaymentsSearchRes>
    {
    }
}
