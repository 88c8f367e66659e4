/*
 * Looks up one order by whichever identifiers the request supplies, copies it into the response
 * and records the visit. Each supplied filter is ANDed onto a single query, and the first matching
 * row is used. The order's newest visit log is read before this visit's log is added. The one
 * SaveChanges at the end stores both the first-opened stamp and the new log row.
 */
using Common.Constants;
using INVCHost.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Entity;
using DAL;

namespace INVCHost.Services
{
    public class OrderDetailsInqService : ServiceBase<OrderDetailsInqReq, OrderDetailsInqRes>
    {
        protected override void Execute(OrderDetailsInqReq request, OrderDetailsInqRes response)
        {
            // A merchant id alone cannot identify an order, so at least one of these four
            // identifiers must be present, or InvalidOrder is thrown before any database work.
            if (string.IsNullOrWhiteSpace(request.POID) &&
                string.IsNullOrWhiteSpace(request.MobileNumber) &&
                request.OrderId <= 0 && string.IsNullOrWhiteSpace(request.YallaCode))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidOrder);
            }
            // The same context must stay in use to the end, because the order it returns is
            // changed later (OpenedOn) and saved through it.
            InvoiceCloudEntities dbContext = new InvoiceCloudEntities();
            IQueryable<InvoiceOrder> query = dbContext.InvoiceOrders.AsQueryable();
            //get not expired order if IncludeExpired is set to false
            if (!request.IncludeExpired)
            {
                // The current time is captured in a local, so the query compares against that
                // value as a parameter.
                var currdate = DateTime.Now;
                query = query.Where(o => o.ExpiryDateTime > currdate);
            }
            // A mobile-number lookup only matches orders that are still Pending or PartiallyPaid.
            if (!string.IsNullOrWhiteSpace(request.MobileNumber))
                query = query.Where(o => o.NotificationValue == request.MobileNumber && (o.OrderStatus == (int)OrderPaymentStatus.Pending || o.OrderStatus == (int)OrderPaymentStatus.PartiallyPaid));
            // A YallaCode lookup excludes only Paid and Failed orders, so Expired or Refunded
            // orders can still match here, unlike on the mobile-number path.
            if (!string.IsNullOrWhiteSpace(request.YallaCode))
                query = query.Where(o => o.YallaCode == request.YallaCode && o.OrderStatus != (int)OrderPaymentStatus.Paid && o.OrderStatus != (int)OrderPaymentStatus.Failed);
            if (!string.IsNullOrWhiteSpace(request.POID))
                query = query.Where(o => o.OrderKey == request.POID);
            if (request.OrderId > 0)
                query = query.Where(o => o.Id == request.OrderId);
            // The merchant id is only applied when it is positive.
            if (request.MerchantId > 0)
                query = query.Where(o => o.MerchantId == (decimal)request.MerchantId);
            // If several orders match, for example several open orders for one mobile number, no
            // ordering is applied before the first is taken.
            var order = query.FirstOrDefault();
            if (order == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidOrder);
            }

            // This takes the newest log by Id, read before this call adds its own log, so lastSeen
            // below reports the previous visit.
            var orderLog = dbContext.InvoiceOrderLogs.Where(a => a.InvoiceOrderId == order.Id).OrderByDescending(a => a.Id).FirstOrDefault();

            if (!request.PaymentMethodFromLightBox.HasValue)
            {
                response.PaymentMethod = (int)order.PaymentMethod;
            }
            else
            {
                // The requested method must be allowed by the order. For example, asking for Card
                // on a Both order returns Card, while asking for Card on a Cash-only order returns
                // -1. Both is returned only when the order itself is Both, and any other requested
                // value gives -1.
                switch ((InvoiceHostPaymentMethod)request.PaymentMethodFromLightBox.Value)
                {
                    case InvoiceHostPaymentMethod.Card:
                        if ((order.PaymentMethod == (int)InvoiceHostPaymentMethod.Card || order.PaymentMethod == (int)InvoiceHostPaymentMethod.Both))
                            response.PaymentMethod = (int)InvoiceHostPaymentMethod.Card;
                        else
                            response.PaymentMethod = -1;
                        break;
                    case InvoiceHostPaymentMethod.Cash:
                        if ((order.PaymentMethod == (int)InvoiceHostPaymentMethod.Both || order.PaymentMethod == (int)InvoiceHostPaymentMethod.Cash))
                            response.PaymentMethod = (int)InvoiceHostPaymentMethod.Cash;
                        else
                            response.PaymentMethod = -1;
                        break;
                    case InvoiceHostPaymentMethod.Both:
                        if ((order.PaymentMethod == (int)InvoiceHostPaymentMethod.Both))
                            response.PaymentMethod = (int)InvoiceHostPaymentMethod.Both;
                        else
                            response.PaymentMethod = -1;
                        break;
                    default:
                        response.PaymentMethod = -1;
                        break;
                }
            }
            response.OrderKey = order.OrderKey;
            response.Id = order.Id;
            // Missing terminal or merchant ids become "0", and present ones are formatted with no
            // decimals.
            response.TerminalId = order.TerminalId.GetValueOrDefault().ToString("0");
            response.MerchantId = order.MerchantId.GetValueOrDefault().ToString("0");
            response.BillerRefNumber = order.BillerRefNumber;
            response.Amount = order.Amount;
            response.Currency = order.Currency;
            response.MaxNumberOfPayment = order.MaxNumberOfPayment;
            response.NotificationMethod = order.NotificationMethod;
            response.NotificationValue = order.NotificationValue;
            // A missing expiry formats DateTime's default value. The format uses a 12-hour clock
            // with AM/PM.
            response.ExpiryDateTime = order.ExpiryDateTime.GetValueOrDefault().ToString("dd-MM-yyyy hh:mm tt");
            response.Description = order.Description;
            // Known statuses map to themselves, and only Paid sets IsPaid to true. Any other
            // value, including Failed itself, is reported as Failed and leaves IsPaid untouched.
            switch (order.OrderStatus)
            {
                case (int)OrderPaymentStatus.Paid:
                    response.IsPaid = true;
                    response.OrderStatus = (int)OrderPaymentStatus.Paid;
                    break;
                case (int)OrderPaymentStatus.Pending:
                    response.IsPaid = false;
                    response.OrderStatus = (int)OrderPaymentStatus.Pending;
                    break;
                case (int)OrderPaymentStatus.PartiallyPaid:
                    response.IsPaid = false;
                    response.OrderStatus = (int)OrderPaymentStatus.PartiallyPaid;
                    break;
                case (int)OrderPaymentStatus.Expired:
                    response.IsPaid = false;
                    response.OrderStatus = (int)OrderPaymentStatus.Expired;
                    break;
                case (int)OrderPaymentStatus.Refunded:
                    response.IsPaid = false;
                    response.OrderStatus = (int)OrderPaymentStatus.Refunded;
                    break;
                default:
                    response.OrderStatus = (int)OrderPaymentStatus.Failed;
                    break;
            }
            response.CallBackURL = order.RedirectUrl;
            response.PayerName = order.PayerName;
            response.PayerAddress = order.PayerAddress;
            response.PreferredDate = order.PreferredDate.ToString("yyyyMMddHHmm");
            response.MerchantName = order.MerchantName;
            response.TerminalPublicKey = order.TerminalPublicKey;
            // The first call that does not ignore visit logging stamps OpenedOn. Once set, it is
            // never overwritten here.
            if (!order.OpenedOn.HasValue && !request.IgnoreVisitLog) //last seen
                order.OpenedOn = DateTime.Now;
            if (order.OpenedOn.HasValue)
                response.OpenedOn = order.OpenedOn.Value.ToString("yyyyMMddHHmm");
            response.NumberOfPayment = order.NumberOfPayment;
            response.InsertionDate = order.CreationTime.ToString("yyyyMMddHHmm");
            response.CreationTime = order.CreationTime.ToString("dd-MM-yyyy hh:mm tt");
            response.YallaCode = order.YallaCode;

            // With no earlier visit log, lastSeen is left unset.
            if (orderLog != null)
            {
                response.lastSeen = orderLog.CreationTime.ToString("yyyyMMddHHmm"); 
            }

            // Every call that does not ignore visit logging adds one log row tied to the order,
            // carrying the visitor domain.
            if (!request.IgnoreVisitLog) //last seen
            {
                var log = new InvoiceOrderLog()
                {
                    Domain = request.VisitorDomain,
                    InvoiceOrderId = order.Id,
                    LogDate = DateTime.Now,
                    CreationTime = DateTime.Now,
                };
                dbContext.InvoiceOrderLogs.Add(log);
            }
            // This save runs on every call. When IgnoreVisitLog is set, this method has changed
            // nothing before it.
            dbContext.SaveChanges();
        }
    }
}
