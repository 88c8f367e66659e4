/*
 * Finds the newest still-open order for one terminal and copies its fields into the response. Only
 * orders whose expiry lies in the future and whose status is Pending or PartiallyPaid qualify, and
 * the one with the latest CreationTime wins.
 */
using DAL;
using INVCHost.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace INVCHost.Services
{
    public class GetLastOrderService : ServiceBase<GetLastOrderReq, GetLastOrderRes>
    {
        protected override void Execute(GetLastOrderReq request, GetLastOrderRes response)
        {
            InvoiceOrder lastOrder = new InvoiceCloudEntities().InvoiceOrders
                .OrderByDescending(o => o.CreationTime)
                .FirstOrDefault(o => o.TerminalId == request.TerminalId && 
                o.ExpiryDateTime > DateTime.Now && 
                (o.OrderStatus == (int)global::Common.Constants.OrderPaymentStatus.Pending || 
                o.OrderStatus == (int)global::Common.Constants.OrderPaymentStatus.PartiallyPaid) );

            // No match is not treated as an error: Success is set and the message explains it, but
            // every order field in the response stays unset.
            if (lastOrder == null)
            {
                response.Success = true;
                response.Message = Resources.ErrorMessages.NoOrders;
                return;
            }
            response.TerminalId = lastOrder.TerminalId.GetValueOrDefault();
            response.Amount = lastOrder.Amount;
            response.BillerRefNumber = lastOrder.BillerRefNumber;
            response.Currency = lastOrder.Currency;
            response.MerchantId = lastOrder.MerchantId.GetValueOrDefault();
            response.OrderId = lastOrder.Id;
            response.PayerName = lastOrder.PayerName;
            // The timestamp is sent as compact text to the minute, with no seconds.
            response.TxnDateTime = lastOrder.CreationTime.ToString("yyyyMMddHHmm");
            response.PaymentMethod = lastOrder.PaymentMethod;
        }
    }
}
