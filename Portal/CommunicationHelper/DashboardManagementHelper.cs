// The Cube's Dashboard operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>
    /// Calls the Cube's Dashboard service (POST {CubeServerUrl}/Dashboard/{Action}) and the system preference
    /// (SysPrefrence/Fetch: the period and threshold by which the dashboards call a terminal active).
    /// </summary>
    public partial class DashboardManagementHelper : CubeHelperBase
    {
        private static readonly DashboardManagementHelper instance = new DashboardManagementHelper();

        public static DashboardManagementHelper Instance => instance;

        public Common.Message.DasboardMessages.FetchBankDashboardRes FetchDashboard(Common.Message.DasboardMessages.FetchBankDashboardReq request)
        {
            return Post<Common.Message.DasboardMessages.FetchBankDashboardRes>(Services.Dashboard, DashboardServiceActions.Fetch, request);
        }

        public Common.Message.DasboardMessages.FetchActiveTerminalsRes FetchActiveTerminals(Common.Message.DasboardMessages.FetchActiveTerminalsReq request)
        {
            return Post<Common.Message.DasboardMessages.FetchActiveTerminalsRes>(Services.Dashboard, DashboardServiceActions.FetchActiveTerminals, request);
        }

        public Common.Message.DasboardMessages.FetchMerchantDashboardRes FetchMerchantDashboard(Common.Message.DasboardMessages.FetchMerchantDashboardReq request)
        {
            return Post<Common.Message.DasboardMessages.FetchMerchantDashboardRes>(Services.Dashboard, DashboardServiceActions.FetchMerchantDashboard, request);
        }

        public Common.Message.SysPrefrencesMessages.FetchSysPrefrenceRes FetchSysPrefrence(Common.Message.SysPrefrencesMessages.FetchSysPrefrenceReq request)
        {
            return Post<Common.Message.SysPrefrencesMessages.FetchSysPrefrenceRes>(Services.SysPrefrence, SysPrefrenceServiceActions.Fetch, request);
        }
    }
}
