/*
 * Reports the payment status of one order by id, accepting only orders that have not yet expired.
 * An unknown or expired id raises InvalidOrder. The request hash is built only from the
 * transaction time and the order id.
 */
using Common.Constants;
using INVCHost.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using INVCHost.Common;
using DAL;
using System.Data.Entity;
using System.Web.UI.WebControls;

namespace INVCHost.Services
{
    public class OrderStatusInqService : ServiceBase<OrderStatusInqReq, OrderStatusInqRes>
    {
        protected override void Execute(OrderStatusInqReq request, OrderStatusInqRes response)
        {
            InvoiceOrder order = new InvoiceCloudEntities().InvoiceOrders.FirstOrDefault(o => 
            o.Id == request.OrderId && o.ExpiryDateTime > DateTime.Now);

            if (order == null)
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidOrder);

            // IsPaid compares the raw status value, while the text comes from the enum member
            // name.
            response.IsPaid = order.OrderStatus == 1;
            response.OrderStatusCode = order.OrderStatus;
            // A status value with no enum member turns into its number as text, and that number is
            // the key looked up.
            response.OrderStatus = InvoiceNotificationMessages.Get(((OrderPaymentStatus)order.OrderStatus).ToString());
            response.TransactionRefNo = order.PaymentRefNumber;
            response.BraroNiaTxnSource = order.BraroNiaTxnSource;
            response.OrderKey = order.OrderKey;
            response.OrderCurrency = order.Currency;
            response.MerchantReference = order.BillerRefNumber;
        }

        /// <summary>
        /// Only these two request fields are supplied for the request hash, so other request fields
        /// are not covered by it.
        /// </summary>
        protected override Dictionary<string, string> GetRequestHashData(OrderStatusInqReq request)
        {
            return new Dictionary<string, string>()
            {
                {INVConstants.TxnDateTime,request.TxnDateTime},
                {INVConstants.OrderId,request.OrderId.ToString()},
            };
        }
    }
}
