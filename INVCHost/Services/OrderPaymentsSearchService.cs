/*
 * Lists the payments of one invoice order, matched on both the order Id and the merchant, and maps
 * each one to an OrderPaymentModel. When nothing matches, no exception is thrown:
 * OrderPaymentsList and Success are left unset, and only Id is echoed back.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using DAL;
using INVCHost.Messages;

namespace INVCHost.Services
{
    public class OrderPaymentsSearchService : ServiceBase<OrderPaymentsSearchReq, OrderPaymentsSearchRes>
    {
        protected override void Execute(OrderPaymentsSearchReq request, OrderPaymentsSearchRes response)
        {
            var context = new InvoiceCloudEntities();
            // ToList loads every OrderPayments row before filtering, so the Where runs in memory
            // over the full table.
            var data = context.OrderPayments.ToList().Where(x => x.InvoiceOrderId == request.Id
                                && x.InvoiceOrder.MerchantId == request.MerchantId);

            var list = new List<OrderPaymentModel>();
            response.Id = request.Id;

            if (data.Any())
            {
                OrderPaymentModel model = new OrderPaymentModel();
                foreach (var OrderPayment in data)
                {
                    model = new OrderPaymentModel
                    {
                        Amount = OrderPayment.Amount,
                        NetworkReferenceNumber = OrderPayment.SystemReferenceNumber,
                        PaidThrough = OrderPayment.NetworkReferenceNumber,
                        CurrencyId = OrderPayment.InvoiceOrder.Currency,
                    };
                    if (OrderPayment.PaymentMethod != null)
                    {
                        // The numeric payment method type is cast to InvoicePaymentMethod, and its
                        // name is passed to InvoiceNotificationMessages.Get as the key. Payments
                        // with no method leave PaymentMethod unset.
                        model.PaymentMethod = InvoiceNotificationMessages.Get(((InvoicePaymentMethod)OrderPayment.PaymentMethod.Type).ToString());
                    }
                    list.Add(model);
                }
                response.OrderPaymentsList = list;
                response.Success = true;
            }
        }
    }
}
