// The Cube's Lookup operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Lookup service (POST {CubeServerUrl}/Lookup/{Action}).</summary>
    public partial class LookupManagementHelper : CubeHelperBase
    {
        private static readonly LookupManagementHelper instance = new LookupManagementHelper();

        public static LookupManagementHelper Instance => instance;

        public Common.Message.LookupMessages.FetchLookupRes GetLookup(Common.Message.LookupMessages.FetchLookupReq request)
        {
            return Post<Common.Message.LookupMessages.FetchLookupRes>(Services.Lookup, LookupServiceActions.Fetch, request);
        }
    }
}
