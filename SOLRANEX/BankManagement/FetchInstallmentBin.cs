/*
 * Returns the installment BIN record matching the request Id and marks the response successful.
 * Whatever the helper returns is passed through as InstallmentBin.
 */
using Common.Message.InstallmentBinMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    public class FetchInstallmentBin : FetchInstallmentBin<FetchInstallmentBinReq, FetchInstallmentBinRes>
    {
    }
    public class FetchInstallmentBin<T, R> : TransformOperationBase<T, R> where T : FetchInstallmentBinReq, new() where R : FetchInstallmentBinRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.InstallmentBin = InstallmentBinDBHelper.GetInstallmentBin(requestParameter.Id);
            // Success is set unconditionally once the lookup returns.
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
