using Common.Message.BankMessages;
using Common.Message.TransactionRouteMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    /// <summary>
    /// Bank/DeleteTransactionRoute: deletes the BIN route of the id. (DeleteransactionRoute&lt;T, R&gt; of the same folder,
    /// despite its name, deletes installment BINs: DeleteInstallmentBin runs it.)
    /// </summary>
    public class DeleteTransactionRoute : DeleteTransactionRoute<DeleteTransactionRouteReq, DeleteTransactionRouteRes>
    {
    }

    /// <summary>
    /// Generic form of the route delete. Success is set once the helper returns; this operation
    /// reads no result from it.
    /// </summary>
    public class DeleteTransactionRoute<T, R> : TransformOperationBase<T, R>
        where T : DeleteTransactionRouteReq, new()
        where R : DeleteTransactionRouteRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            TransactionRouteDBHelper.DeleteTransactionRoute(requestParameter.Id);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
