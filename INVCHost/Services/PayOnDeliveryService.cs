/*
 * Moves an existing invoice order to pay-on-delivery. It loads the order by its numeric id and
 * accepts it only in one of three pending states. It then records the payer details and an SMS
 * target, sets the status to pending delivery, sends an SMS built from a template, and saves. The
 * SMS is sent before SaveChanges, so a send that throws leaves the stored order unchanged.
 */
using Common.Constants;
using DAL;
using INVCHost.Communicator;
using INVCHost.Communicator.Messages;
using INVCHost.Enums;
using INVCHost.Messages;
using System;
using System.Globalization;
using System.Linq;

namespace INVCHost.Services
{
    public class PayOnDeliveryService : ServiceBase<PayOnDeliveryRequest, PayOnDeliveryResponse>
    {
        protected override void Execute(PayOnDeliveryRequest request, PayOnDeliveryResponse response)
        {
            using (var db = new InvoiceCloudEntities())
            {
                if (string.IsNullOrEmpty(request.OrderId))
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.InvalidOrderStatus);
                }
                // A non-numeric id throws a FormatException here rather than an
                // InvoiceCloudException.
                var orderId = int.Parse(request.OrderId);
                var invoiceOrder = db.InvoiceOrders.FirstOrDefault(x => x.Id == orderId);
                // A missing order and a wrong status give the same error. An order already in
                // PendingDelivery passes, so repeating the call overwrites the details and sends
                // the SMS again.
                if (invoiceOrder == null || (invoiceOrder.OrderStatus != (int)InvoiceOrderStatus.Pending && invoiceOrder.OrderStatus != (int)InvoiceOrderStatus.Pending2
                    && invoiceOrder.OrderStatus != (int)InvoiceOrderStatus.PendingDelivery))
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.InvalidOrderStatus);
                }

                invoiceOrder.PayerName = request.PayerName;
                invoiceOrder.PayerAddress = request.PayerAddress;
                invoiceOrder.NotificationMethod = (int)NotificationMethod.SMS;
                invoiceOrder.NotificationValue = request.NotificationValue;
                // Expects exactly twelve digits: year, month, day, hour, minute. An empty value
                // uses the current local time.
                invoiceOrder.PreferredDate = string.IsNullOrEmpty(request.PreferredDate) ? DateTime.Now : DateTime.ParseExact(request.PreferredDate.ToString(CultureInfo.InvariantCulture), "yyyyMMddHHmm", null);
                invoiceOrder.OrderStatus = (int)InvoiceOrderStatus.PendingDelivery;

                var message = InvoiceNotificationMessages.Get(InvoiceMessageConstants.SMSTemplatePayOnDeliveryOrder);
                message = message.Replace(INVConstants.MN, invoiceOrder.MerchantName);
                message = message.Replace(INVConstants.OID, invoiceOrder.Id.ToString());
                message = message.Replace(INVConstants.PL, invoiceOrder.RedirectUrl);
                SendSmsRequest smsReq = new SendSmsRequest()
                {
                    MerchantId = invoiceOrder.MerchantId.Value.ToString("0"),
                    TerminalId = invoiceOrder.TerminalId.Value.ToString("0"),
                    MobileNumber = invoiceOrder.NotificationValue,
                    SmsMessage = message
                };
                CubeCommunicator.Instance.SendSms(smsReq);
                db.SaveChanges();
            }
        }
    }
}
