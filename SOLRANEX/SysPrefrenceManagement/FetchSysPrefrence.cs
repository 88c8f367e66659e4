using Common.Message.SysPrefrencesMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.SysPrefrenceManagement
{
    /// <summary>
    /// Fetches the system preference of a bank: the period and the threshold (count or amount of transactions)
    /// by which the dashboards call a merchant or a terminal active.
    /// </summary>
    public class FetchSysPrefrence<T, R> : TransformOperationBase<T, R>
        where T : FetchSysPrefrenceReq, new()
        where R : FetchSysPrefrenceRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A BankId of zero or less is passed as null instead of as an id. What the helper
            // returns for null is up to it.
            long? bankId = null;
            if (requestParameter.BankId > 0)
            {
                bankId = requestParameter.BankId;
            }
            responseParameter.Prefrence = SystemPrefrencesDBHelper.GetSystemPrefrenceForBank(bankId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
