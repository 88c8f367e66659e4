/*
 * Hands the request's route to the DB helper to store, then marks the response successful.
 */
using Common.Message.BankMessages;
using Common.Message.TransactionRouteMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    /// <summary>Bank/SaveTransactionRoute: adds a BIN route (no id) or updates the route of the id.</summary>
    public class SaveTransactionRoute : SaveTransactionRoute<SaveTransactionRouteReq, SaveTransactionRouteRes>
    {
    }

    /// <summary>
    /// The generic form lets derived request or response types reuse this logic; the non-generic
    /// class fixes both types.
    /// </summary>
    public class SaveTransactionRoute<T, R> : TransformOperationBase<T, R>
        where T : SaveTransactionRouteReq, new()
        where R : SaveTransactionRouteRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The helper decides between insert and update, and Success below is set only if this
            // call returns without throwing.
            TransactionRouteDBHelper.SaveTransactionRoute(requestParameter.Route);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
