// The Cube's Host operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Host service (POST {CubeServerUrl}/Host/{Action}).</summary>
    public partial class HostManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// A shared instance created at type initialization; the calls below go straight to the
        /// static Post.
        /// </summary>
        private static readonly HostManagementHelper instance = new HostManagementHelper();

        public static HostManagementHelper Instance => instance;

        /// <summary>
        /// The action is Save, so the path is Host/Save.
        /// </summary>
        public Common.Message.HostMessages.SaveHostRes DoSaveHost(Common.Message.HostMessages.SaveHostReq request)
        {
            return Post<Common.Message.HostMessages.SaveHostRes>(Services.Host, HostServiceActions.Save, request);
        }

        /// <summary>
        /// The action is FetchAll, so the path is Host/FetchAll.
        /// </summary>
        public Common.Message.HostMessages.FetchAllHostRes GetAllHosts(Common.Message.HostMessages.FetchAllHostReq request)
        {
            return Post<Common.Message.HostMessages.FetchAllHostRes>(Services.Host, HostServiceActions.FetchAll, request);
        }

        /// <summary>
        /// The action is GetAvailableHostId, so the path is Host/GetAvailableHostId. The request
        /// and response types are the GetNewHostId pair, so their names differ from the method's.
        /// </summary>
        public Common.Message.HostMessages.GetNewHostIdRes GetAvailableHostId(Common.Message.HostMessages.GetNewHostIdReq request)
        {
            return Post<Common.Message.HostMessages.GetNewHostIdRes>(Services.Host, HostServiceActions.GetAvailableHostId, request);
        }

        /// <summary>
        /// The action is Fetch, so the path is Host/Fetch.
        /// </summary>
        public Common.Message.HostMessages.FetchHostRes GetHost(Common.Message.HostMessages.FetchHostReq request)
        {
            return Post<Common.Message.HostMessages.FetchHostRes>(Services.Host, HostServiceActions.Fetch, request);
        }

        /// <summary>
        /// The action is Search, so the path is Host/Search. Like every call here, it blocks the
        /// calling thread until the dispatcher answers, since Post uses synchronous HttpWebRequest
        /// calls.
        /// </summary>
        public Common.Message.HostMessages.SearchHostRes SearchHosts(Common.Message.HostMessages.SearchHostReq request)
        {
            return Post<Common.Message.HostMessages.SearchHostRes>(Services.Host, HostServiceActions.Search, request);
        }

        /// <summary>
        /// The action is ValidateHostWithMerchant, so the path is Host/ValidateHostWithMerchant.
        /// Whatever the check reports arrives in the response; only a non-200 answer with no Errors
        /// becomes CubeServerException.
        /// </summary>
        public Common.Message.HostMessages.ValidateHostWithMerchantRes ValidateHostWithMerchant(Common.Message.HostMessages.ValidateHostWithMerchantReq request)
        {
            return Post<Common.Message.HostMessages.ValidateHostWithMerchantRes>(Services.Host, HostServiceActions.ValidateHostWithMerchant, request);
        }
    }
}
