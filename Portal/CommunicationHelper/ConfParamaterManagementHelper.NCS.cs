using System.Linq;
using Common.Message.ConfParamaterMessages;

namespace CommunicationHelper
{
    public partial class ConfParamaterManagementHelper
    {
        /// <summary>The conf parameter that holds a bank's NCS bank code.</summary>
        public const string NCSBankCodeParamKey = "NCSBankCode";

        /// <summary>The bank's NCS bank code (its conf parameter NCSBankCode), null when the bank has none.</summary>
        public int? GetNCSBankCodeByBankId(long bankId)
        {
            var response = SearchConfParamater(new SearchConfParamReq { ParamKey = NCSBankCodeParamKey, BankId = bankId, DisplayStart = 0, DisplayLength = 1 });
            var value = response?.ConfParams?.FirstOrDefault(p => p.BankId == bankId && p.ParamKey == NCSBankCodeParamKey)?.ParamValue;
            return int.TryParse(value, out var code) ? code : (int?)null;
        }
    }
}
