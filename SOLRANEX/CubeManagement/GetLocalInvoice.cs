/*
 * Reads one invoice from the invoice cloud database for the pay page. The invoice must match the
 * request's invoice and biller, belong to a biller of the request's merchant, and not be deleted.
 * Its account, amount, currency, dates and paid state are copied out, followed by the merchant's
 * name, address, ids and logo.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using DAL;
using Framework.Core;
using PayInterface.Messages.Cube;
using GetLocalInvoiceReq = Common.Message.CubeMessages.PayLink.GetLocalInvoiceReq;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// An invoice that the invoice cloud keeps (InvoiceCloudEntities), of a biller of the request's merchant, as the pay
    /// page shows it: the account, what is left to pay, its currency (ISO number), dates and whether it is paid.
    /// </summary>
    public class GetLocalInvoice : PayLinkOperationBase<GetLocalInvoiceReq, GetLocalInvoiceRes>
    {
        /// <summary>
        /// An invoice counts as paid only when its Status equals this value.
        /// </summary>
        private const int InvoicePaid = 1;

        protected override void ExecuteInternal(GetLocalInvoiceReq requestParameter, GetLocalInvoiceRes responseParameter)
        {
            // The account and currency are read inside this block, while the context is still
            // open.
            using (var context = new InvoiceCloudEntities())
            {
                long merchantId = (long)requestMerchant.MerchantId;
                // An invoice of another merchant's biller or a deleted one is treated the same as
                // a missing one, with InvalidRequest.
                var invoice = context.Invoices.FirstOrDefault(i => i.Id == requestParameter.InvoiceId && i.BillerId == requestParameter.BillerId
                                                                   && i.Biller.MerchantId == merchantId && !i.IsDeleted);
                if (invoice == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
                }
                responseParameter.AccountName = invoice.Account.Name;
                responseParameter.AccountReference = invoice.Account.ReferenceNumber1;
                responseParameter.InvoiceNo = invoice.Number.ToString();
                responseParameter.Amount = invoice.TotalAmount();
                // Currency gets the text form of the currency Code, and CurrencyCode gets its
                // integer value.
                responseParameter.Currency = invoice.Currency.Code.ToString();
                responseParameter.CurrencyCode = (int)invoice.Currency.Code;
                responseParameter.IssueDate = invoice.IssueDate;
                responseParameter.DueDate = invoice.ExpireDate;
                responseParameter.AllowPartialPayment = invoice.IsPartiallyAllowed;
                responseParameter.IsPaid = invoice.Status == InvoicePaid;
            }
            // The "0" format writes the ids as plain digits, without decimals or grouping.
            responseParameter.MerchantId = requestMerchant.MerchantId.ToString("0");
            responseParameter.TerminalId = requestTerminal.TerminalId.ToString("0");
            responseParameter.MerchantName = requestMerchant.MerchantName;
            responseParameter.Address = requestMerchant.Address1;
            // A null or empty logo leaves MerchantLogo unset.
            if (requestMerchant.Logo != null && requestMerchant.Logo.Length > 0)
            {
                responseParameter.MerchantLogo = Convert.ToBase64String(requestMerchant.Logo);
            }
            responseParameter.Success = true;
        }
    }
}
