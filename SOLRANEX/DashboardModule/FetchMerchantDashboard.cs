/*
 * Binds the generic merchant dashboard operation to its concrete messages.
 */
using Common.Message.DasboardMessages;


namespace DashboardModule
{
    public class FetchMerchantDashboard : FetchMerchantDashboard<FetchMerchantDashboardReq, FetchMerchantDashboardRes>
    {
    }
}
