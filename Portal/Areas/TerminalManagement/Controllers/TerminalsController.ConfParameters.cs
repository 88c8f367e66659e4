using Common.DbPropertyLayer;
using Common.Message.BankMessages;
using Common.Message.ConfParamaterMessages;
using CommunicationHelper;
using Portal.Base;

namespace Portal.Areas.TerminalManagement.Controllers
{
    /// <summary>The configuration parameters the terminal screens read.</summary>
    public partial class TerminalsController : BaseController
    {
        /// <summary>The configuration parameter of this key (none when it is not defined).</summary>
        private ConfParameter GetConfParam(string paramKey)
        {
            // The key alone selects the parameter.
            var request = new FetchConfParamReq { Id = 0, ParamKey = paramKey }; // Id 0: by key
            var result = SecureExecute(ConfParamaterManagementHelper.Instance.FetchConfParamater, request);
            // Null when the call returns no result, so callers must treat a missing parameter as
            // absent.
            return result?.ConfParam;
        }

        /// <summary>The name of the application linked to the bank's virtual POS terminals (the bank's LinkedAppName parameter).</summary>
        private string GetLinkedAppNameConfParameter(long bankId)
        {
            var result = SecureExecute(BankManagementHelper.Instance.GetBank, new FetchBankReq { BankId = bankId });
            // Null when the bank fetch returns nothing.
            return result?.LinkedAppName;
        }
    }
}
