// The Cube's NPS operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's NPS service (POST {CubeServerUrl}/NPS/{Action}).</summary>
    public partial class NPSManagementHelper : CubeHelperBase
    {
        private static readonly NPSManagementHelper instance = new NPSManagementHelper();

        public static NPSManagementHelper Instance => instance;

        public Common.Message.SysPrefrencesMessages.GetNPSLoggedinStatusRes DoGetNPSLoggedinStatus(Common.Message.SysPrefrencesMessages.GetNPSLoggedinStatusReq request)
        {
            return Post<Common.Message.SysPrefrencesMessages.GetNPSLoggedinStatusRes>(Services.NPS, NPSActions.GetNPSLoggedinStatus, request);
        }

        public Common.Message.SysPrefrencesMessages.NPSLoginRes DoNPSLogin(Common.Message.SysPrefrencesMessages.NPSLoginReq request)
        {
            return Post<Common.Message.SysPrefrencesMessages.NPSLoginRes>(Services.NPS, NPSActions.NPSLogin, request);
        }
    }
}
