/*
 * Answers a count request by passing the entity, the bank and the merchant and terminal-type
 * filters to CountDBHelper.GetEntityCount. It returns that number in EntityCount.
 */
using Common.Message.CountMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.CountManagement
{
    /// <summary>Count/Fetch: how many of the request's Entity (merchants, terminals, mVisa terminals) a bank has.</summary>
    public class FetchCount : FetchCount<FetchCountReq, FetchCountRes>
    {
    }

    public class FetchCount<T, R> : TransformOperationBase<T, R>
        where T : FetchCountReq, new()
        where R : FetchCountRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A zero merchantRefID or TerminalTypeId is passed on as null. For example,
            // merchantRefID 0 with TerminalTypeId 3 calls GetEntityCount with merchantRefId null
            // and terminalTypeId 3.
            responseParameter.EntityCount = CountDBHelper.GetEntityCount(requestParameter.Entity, requestParameter.BankId,
                merchantRefId: requestParameter.merchantRefID == 0 ? (int?)null : requestParameter.merchantRefID,
                terminalTypeId: requestParameter.TerminalTypeId == 0 ? (int?)null : requestParameter.TerminalTypeId);
            // Success is set only after the count is stored, so an exception from GetEntityCount
            // leaves it unset.
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
