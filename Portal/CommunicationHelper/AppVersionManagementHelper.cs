// The Cube's AppVersion operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's AppVersion service (POST {CubeServerUrl}/AppVersion/{Action}).</summary>
    public partial class AppVersionManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Created once, when the class is first used, and shared by every request, so any field
        /// added to this helper is shared as well.
        /// </summary>
        private static readonly AppVersionManagementHelper instance = new AppVersionManagementHelper();

        /// <summary>
        /// Controllers pass its methods to SecureExecute as method groups, for example
        /// Instance.SearchAppVersion. SecureExecute fills in the user's identity before the post.
        /// </summary>
        public static AppVersionManagementHelper Instance => instance;

        /// <summary>
        /// The action constant, not the method name, picks the Cube operation; here the method's
        /// spelling differs from AssignAppVersionToTerminals.
        /// </summary>
        public Common.Message.AppVersionMessages.AssignAppVersionToTerminalsRes AssignAppVersionToterminals(Common.Message.AppVersionMessages.AssignAppVersionToTerminalsReq request)
        {
            return Post<Common.Message.AppVersionMessages.AssignAppVersionToTerminalsRes>(Services.AppVersion, AppVersionServiceActions.AssignAppVersionToTerminals, request);
        }

        /// <summary>
        /// Post's type argument is the type the Cube's reply is read into, so it must match the
        /// action's response message.
        /// </summary>
        public Common.Message.AppVersionMessages.SaveAppVersionRes DoSaveAppVersion(Common.Message.AppVersionMessages.SaveAppVersionReq request)
        {
            return Post<Common.Message.AppVersionMessages.SaveAppVersionRes>(Services.AppVersion, AppVersionServiceActions.Save, request);
        }

        /// <summary>
        /// FetchAll, Fetch and Search differ only in their action constant and message types; all
        /// sending is done by Post.
        /// </summary>
        public Common.Message.AppVersionMessages.FetchAllAppVersionRes GetAllAppVersions(Common.Message.AppVersionMessages.FetchAllAppVersionReq request)
        {
            return Post<Common.Message.AppVersionMessages.FetchAllAppVersionRes>(Services.AppVersion, AppVersionServiceActions.FetchAll, request);
        }

        public Common.Message.AppVersionMessages.FetchAppVersionRes GetAppVersion(Common.Message.AppVersionMessages.FetchAppVersionReq request)
        {
            return Post<Common.Message.AppVersionMessages.FetchAppVersionRes>(Services.AppVersion, AppVersionServiceActions.Fetch, request);
        }

        public Common.Message.AppVersionMessages.SearchAppVersionRes SearchAppVersion(Common.Message.AppVersionMessages.SearchAppVersionReq request)
        {
            return Post<Common.Message.AppVersionMessages.SearchAppVersionRes>(Services.AppVersion, AppVersionServiceActions.Search, request);
        }
    }
}
