/*
 * Deletes one installment BIN by the request's Id and then marks the response successful. If the
 * delete throws, the exception propagates and Success is never assigned.
 */
using Common.Constants;
using Common.Message.InstallmentBinMessages;
using Framework.Definitions;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    /// <summary>
    /// Generic, so subclasses can supply derived request and response types.
    /// </summary>
    public class DeleteransactionRoute<T, R> : Framework.Core.TransformOperationBase<T, R>
    where T : DeleteInstallmentBinReq, new()
    where R : DeleteInstallmentBinRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            InstallmentBinDBHelper.DeleteInstallmentBin(requestParameter.Id);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
