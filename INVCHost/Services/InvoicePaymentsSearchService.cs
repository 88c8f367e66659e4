/*
 * Returns one page of a merchant's payments, newest PaidDate first, filtered by creation-time
 * range, partial account name, partial account number and terminal. Payments, invoices and
 * accounts that are deleted are all excluded. Each row is mapped to a flat model, with
 * ExtraInformation in English or Arabic. An empty page raises an error instead of returning an
 * empty list.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Common.Constants;
using DAL;
using INVCHost.Common;
using INVCHost.Messages;

namespace INVCHost.Services
{
    public class InvoicePaymentsSearchService : ServiceBase<InvoicePaymentsSearchReq, InvoicePaymentsSearchRes>
    {
        protected override void Execute(InvoicePaymentsSearchReq request, InvoicePaymentsSearchRes response)
        {
            #region [ Convert and parse date ]

            if (request.PageSize <= 0)
            {
                request.PageSize = 10;
            }

            if (request.CurrentPage <= 0)
            {
                request.CurrentPage = 1;
            }

            // Sorting is fixed to PaidDate descending, replacing whatever the caller sent. The
            // range filter below uses CreationTime, not PaidDate.
            request.SortCol = "PaidDate";
            request.SortDir = "desc";

            DateTime dateFrom;
            // Dates use twelve digits: year, month, day, hour and minute. A missing or unparseable
            // DateFrom falls back to DateTime.MinValue, and DateTo to MaxValue, so that side of
            // the range is left open.
            if (!DateTime.TryParseExact(request.DateFrom, "yyyyMMddHHmm", null, DateTimeStyles.None, out dateFrom))
            {
                dateFrom = DateTime.MinValue;
            }
            DateTime dateTo;
            if (!DateTime.TryParseExact(request.DateTo, "yyyyMMddHHmm", null, DateTimeStyles.None, out dateTo))
            {
                dateTo = DateTime.MaxValue;
            }
            #endregion

            var context = new InvoiceCloudEntities();
            var data =
                  context.Payments.Where(x =>
                          x.Invoice.Biller.MerchantId == request.MerchantId &&
                          x.CreationTime >= dateFrom && x.CreationTime <= dateTo
                          && !x.IsDeleted && !x.Invoice.IsDeleted && !x.Invoice.Account.IsDeleted);
            // The numeric TerminalId is turned into a string because Payment.TerminalId is
            // compared as text. A value of zero or less skips the terminal filter.
            string strTerminalId = request.TerminalId.ToString();
            if (!string.IsNullOrWhiteSpace(request.AccountName))
            {
                data = data.Where(x => x.Invoice.Account.Name.Contains(request.AccountName));
            }

            if (!string.IsNullOrWhiteSpace(request.AccountNumber))
            {
                data = data.Where(x => x.Invoice.Account.ReferenceNumber1.Contains(request.AccountNumber));
            }
            if (request.TerminalId > 0)
            {
                data = data.Where(x => x.TerminalId == strTerminalId);
            }
            // Because SortDir was set to "desc" above, the descending flag passed here is always
            // true.
            var paymentList = data.GetListWithPaging(request.PageSize, request.CurrentPage, request.SortCol,
                request.SortDir.ToLower().Trim() == "desc".ToLower().Trim(), null);
            if (paymentList != null && paymentList.Items != null && paymentList.Items.Any())
            {
                var paymentSearchList = paymentList.Items.ConvertAll(x => new InvoicePaymentsSearchModel()
                {
                    Id = x.Id,
                    PaidDate = x.PaidDate,
                    Amount = x.Amount,
                    SystemReferenceNumber = x.SystemReferenceNumber,
                    NetworkReferenceNumber = x.NetworkReferenceNumber,
                    PaymentMethod = x.PaymentMethod.Type,
                    Currency = x.Currency.Code,
                    InvoiceNumber = x.Invoice.Number,
                    ExtraInformation = RequestLanguage == INVLang.En ? x.ExtraInformation : x.ExtraInformationAr,
                    AccountName = x.Invoice.Account.Name,
                    AccountNumber = x.Invoice.Account.ReferenceNumber1
                });
                response.InvoicePaymentsSearchList = paymentSearchList;
                response.TotalCount = paymentList.TotalItemCount;
            }
            else
            {
                // An empty result beyond page 1 gives NoMoreData, while an empty first page gives
                // NoDataFound.
                if (request.CurrentPage > 1)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.NoMoreData);
                }
                else
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.NoDataFound);
                }
            }
            response.Success = true;
        }
    }
}
