using Microsoft.AspNet.SignalR;

namespace PayInterface.signal.hubs
{
    /// <summary>
    /// Tells the pay pages waiting on an order that its payment changed: a page joins the group of its order key
    /// (Register) and is called back (checkStatus) when the Cube reports the order (api/CheckTxnStatus).
    /// </summary>
    public class PayHub : Hub
    {
        public void Register(string orderKey)
        {
            Groups.Add(Context.ConnectionId, orderKey);
        }

        public static void PushData(string orderKey)
        {
            if (string.IsNullOrWhiteSpace(orderKey))
                return;
            var context = GlobalHost.ConnectionManager.GetHubContext<PayHub>();
            context.Clients.Group(orderKey).checkStatus(orderKey);
        }
    }
}
