// The Cube's BalanceManagement operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's BalanceManagement service (POST {CubeServerUrl}/BalanceManagement/{Action}).</summary>
    public partial class BalanceManagementHelper : CubeHelperBase
    {
        private static readonly BalanceManagementHelper instance = new BalanceManagementHelper();

        public static BalanceManagementHelper Instance => instance;

        public Common.Message.BalanceManagement.SearchBalanceManagementRes SearchBalanceManagement(Common.Message.BalanceManagement.SearchBalanceManagementReq request)
        {
            return Post<Common.Message.BalanceManagement.SearchBalanceManagementRes>(Services.BalanceManagement, BalanceManagementServiceActions.SearchBalanceManagement, request);
        }
    }
}
