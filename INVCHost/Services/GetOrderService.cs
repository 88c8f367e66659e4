using INVCHost.Messages;
using System.Linq;
using Resources;

namespace INVCHost.Services
{
    /// <summary>
    /// service to get the order key from the order id
    /// </summary>
    public class GetOrderService : ServiceBase<GetOrderReq, GetOrderRes>
    {
        /// <summary>
        /// defines the execution of the service workflow
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="response">response message</param>
        protected override void Execute(GetOrderReq request, GetOrderRes response)
        {
            var order = new DAL.InvoiceCloudEntities().InvoiceOrders
                .FirstOrDefault(o => o.Id == request.OrderId);

            // A missing order is reported in the response rather than thrown, and OrderKey is left
            // unset.
            if (order == null)
            {
                response.Success = false;
                response.Message = ErrorMessages.NoOrders;
                return;
            }

            response.OrderKey = order.OrderKey;
            response.OrderId = order.Id;
        }
    }
}
