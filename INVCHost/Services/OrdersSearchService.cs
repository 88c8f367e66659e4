/*
 * Returns one page of a merchant's orders, optionally limited to a creation-date window and
 * filtered by status, terminal and merchant reference. Each row on the page is mapped to a display
 * model. Paid and due totals are then summed over the whole filtered query, not just the returned
 * page.
 */
using Common.Constants;
using DAL;
using INVCHost.Common;
using INVCHost.Messages;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Web;

namespace INVCHost.Services
{
    public class OrdersSearchService : ServiceBase<OrdersSearchReq, OrdersSearchRes>
    {
        protected override void Execute(OrdersSearchReq request, OrdersSearchRes response)
        {
            // Null sort fields become empty strings, so the ToLower and Trim calls below cannot
            // throw.
            if (request.SortDir == null)
            {
                request.SortDir = string.Empty;
            }
            if (request.SortCol == null)
            {
                request.SortCol = string.Empty;
            }
            var InvoiceCloudEntities = new InvoiceCloudEntities();
            // Dates must match yyyyMMddHHmm exactly, and a malformed value throws. A missing bound
            // falls back to MinValue or MaxValue, which leaves that side of the range open.
            DateTime dateFrom = !string.IsNullOrEmpty(request.InsertionDateFrom) ? DateTime.ParseExact(request.InsertionDateFrom, "yyyyMMddHHmm", null) : DateTime.MinValue;
            DateTime dateTo = !string.IsNullOrEmpty(request.InsertionDateTo) ? DateTime.ParseExact(request.InsertionDateTo, "yyyyMMddHHmm", null) : DateTime.MaxValue;

            // The model's InsertionDateTime sort name is swapped for CreationTime, the entity
            // property that InsertionDateTime is filled from.
            if (request.SortCol.ToLower().Trim() == nameof(request.InsertionDateTime).ToLower().Trim())
                request.SortCol = nameof(PaymentOrderSearchModel.CreationTime);
            var query = InvoiceCloudEntities.InvoiceOrders.Where(x => x.MerchantId == request.MerchantId
                                                    && x.CreationTime >= dateFrom && x.CreationTime <= dateTo);

            // A Pending filter also returns PartiallyPaid orders, while any other status is
            // matched exactly.
            if (request.PaymentStatus != null)
                if (request.PaymentStatus == OrderPaymentStatus.Pending)
                    query = query.Where(x => x.OrderStatus == (int)request.PaymentStatus || x.OrderStatus == (int)OrderPaymentStatus.PartiallyPaid);
                else
                    query = query.Where(x => x.OrderStatus == (int)request.PaymentStatus);
            if (request.TerminalId > 0)
                query = query.Where(x => x.TerminalId == request.TerminalId);

            if (!string.IsNullOrWhiteSpace(request.MerchantReference))
                query = query.Where(x => x.BillerRefNumber == request.MerchantReference);

            // Sorting is descending only when SortDir is "desc" in any letter case, and ascending
            // otherwise.
            var result = query.GetListWithPaging(request.PageSize, request.CurrentPage,
                request.SortCol, request.SortDir.ToLower().Trim() == "desc".ToLower().Trim());

            // A null result or item list becomes empty, so the mapping below always has a list to
            // convert.
            if (result == null) result = new DataCollection<InvoiceOrder>();

            if (result.Items == null) result.Items = new List<InvoiceOrder>();

            // The number of decimal places comes from the decimal's own scale, which
            // decimal.GetBits stores in bits 16–23 of element 3. For example, 12.500m has scale 3,
            // so it formats with N3 and keeps "12.500" after the currency text.
            var resultList = result.Items.ConvertAll(x => new PaymentOrderSearchModel()
            {
                Id = x.Id,
                Amount = x.Amount,
                FormatedAmount = string.Format("{0} {1:N" + BitConverter.GetBytes(decimal.GetBits(x.Amount)[3])[2] + "}", CurrencyHelper.Get(x.Currency.ToString()), x.Amount),
                BillerRefNumber = x.BillerRefNumber,
                DateTimeFirstlyOpened = x.OpenedOn,
                InsertionDateTime = x.CreationTime,
                OrderKey = x.OrderKey,
                OrderStatus = InvoiceNotificationMessages.Get(((OrderPaymentStatus)x.OrderStatus).ToString()),
                OrderStatusId = x.OrderStatus,
                PayerName = x.PayerName,
                PaymentMethod = ((InvoiceHostPaymentMethod)x.PaymentMethod).ToString(),
                TerminalId = x.TerminalId,
                MaxNumberOfPayment = x.MaxNumberOfPayment,
                NumberOfPayment  = x.NumberOfPayment,
                Notes = x.Notes,
                Description = x.Description,
                Currency = CurrencyHelper.Get(x.Currency.ToString())
            });

            response.OrdersList = resultList;
            response.TotalCount = result.TotalItemCount;
            // Each order adds NumberOfPayment to the paid count and the rest up to
            // MaxNumberOfPayment to the due count. For example, amount 10 with 1 of 3 payments
            // made adds paid 1, due 2, paid amount 10 and due amount 20. The sums are skipped when
            // nothing matched.
            if (response.TotalCount > 0)
            {
                response.TotalPaidCount = query.Sum(o => o.NumberOfPayment);
                response.TotalDueCount = query.Sum(o => o.MaxNumberOfPayment) - response.TotalPaidCount;
                response.TotalPaidAmount = query.Sum(o => o.Amount * o.NumberOfPayment);
                response.TotalDueAmount = query.Sum(o => o.Amount * o.MaxNumberOfPayment) - response.TotalPaidAmount;
            }
            response.Success = true;
        }
    }
}
