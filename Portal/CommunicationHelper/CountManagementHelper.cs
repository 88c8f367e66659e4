// The Cube's Count operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Count service (POST {CubeServerUrl}/Count/{Action}).</summary>
    public partial class CountManagementHelper : CubeHelperBase
    {
        private static readonly CountManagementHelper instance = new CountManagementHelper();

        public static CountManagementHelper Instance => instance;

        public Common.Message.CountMessages.FetchCountRes GetCount(Common.Message.CountMessages.FetchCountReq request)
        {
            return Post<Common.Message.CountMessages.FetchCountRes>(Services.Count, CountServiceActions.Fetch, request);
        }
    }
}
