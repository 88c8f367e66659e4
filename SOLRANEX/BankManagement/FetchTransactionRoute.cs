/*
 * Answers a fetch request with the route the DB helper returns for the request's Id, then marks
 * the response successful.
 */
using Common.Message.BankMessages;
using Common.Message.TransactionRouteMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    /// <summary>Bank/FetchTransactionRoute: one BIN route by its id.</summary>
    public class FetchTransactionRoute : FetchTransactionRoute<FetchTransactionRouteReq, FetchTransactionRouteRes>
    {
    }

    /// <summary>
    /// The generic form lets a derived request or response type reuse this logic; the non-generic
    /// class above fixes both types to the plain messages.
    /// </summary>
    public class FetchTransactionRoute<T, R> : TransformOperationBase<T, R>
        where T : FetchTransactionRouteReq, new()
        where R : FetchTransactionRouteRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Route = TransactionRouteDBHelper.GetTransactionRoute(requestParameter.Id);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
