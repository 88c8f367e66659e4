/*
 * Looks up the bank's terminal that holds the requested acquirer terminal ID. It throws the shared
 * AcquirerTerminalIdExists business error only when that terminal is a different node, and
 * otherwise reports success.
 */
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class ValidateAcquirerTerminalId : ValidateAcquirerTerminalId<ValidateAcquirerTerminalIdReq, ValidateAcquirerTerminalIdRes>
    {
    }

    /// <summary>Refuses an acquirer terminal ID that another terminal (not the request's node) of the bank has.</summary>
    public class ValidateAcquirerTerminalId<T, R> : TransformOperationBase<T, R>
        where T : ValidateAcquirerTerminalIdReq, new()
        where R : ValidateAcquirerTerminalIdRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var other = TerminalDBHelper.GetTerminalByAcquirerTerminalId(requestParameter.AcquirerTerminalId, requestParameter.BankId);
            // When the found terminal has the request's own NodeId, the check passes. So resaving
            // a terminal with its unchanged acquirer ID is accepted.
            if (other != null && other.NodeId != requestParameter.NodeId)
                throw new SOLRANEXBusinessException(TerminalConfiguration.AcquirerTerminalIdExists);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
