// The Cube's ConfParamater operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's ConfParamater service (POST {CubeServerUrl}/ConfParamater/{Action}).</summary>
    public partial class ConfParamaterManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// The single shared instance. Post is static, so the instance holds no connection or cache
        /// for these calls.
        /// </summary>
        private static readonly ConfParamaterManagementHelper instance = new ConfParamaterManagementHelper();

        public static ConfParamaterManagementHelper Instance => instance;

        /// <summary>
        /// The action is Save, so the path is ConfParamater/Save.
        /// </summary>
        public Common.Message.ConfParamaterMessages.SaveConfParamRes DoSaveConfParamater(Common.Message.ConfParamaterMessages.SaveConfParamReq request)
        {
            return Post<Common.Message.ConfParamaterMessages.SaveConfParamRes>(Services.ConfParamater, ConfParamaterServiceActions.Save, request);
        }

        /// <summary>
        /// The action is Fetch, so the path is ConfParamater/Fetch.
        /// </summary>
        public Common.Message.ConfParamaterMessages.FetchConfParamRes FetchConfParamater(Common.Message.ConfParamaterMessages.FetchConfParamReq request)
        {
            return Post<Common.Message.ConfParamaterMessages.FetchConfParamRes>(Services.ConfParamater, ConfParamaterServiceActions.Fetch, request);
        }

        /// <summary>
        /// The path is ConfParamater/Search. GetNCSBankCodeByBankId calls it with ParamKey
        /// NCSBankCode, the bank id and a one-row page, then checks the bank and key on the row it
        /// gets. It yields null when there is no such row or when the value is not an integer.
        /// </summary>
        public Common.Message.ConfParamaterMessages.SearchConfParamRes SearchConfParamater(Common.Message.ConfParamaterMessages.SearchConfParamReq request)
        {
            return Post<Common.Message.ConfParamaterMessages.SearchConfParamRes>(Services.ConfParamater, ConfParamaterServiceActions.Search, request);
        }
    }
}
