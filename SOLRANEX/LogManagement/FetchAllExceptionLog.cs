/*
 * Looks up the exception log rows tied to one communication log id in the database, then gives
 * each row without text the text of its matching record in the day's exception log files.
 */
using Common.Message.AuditLogMessagess;
using Common.Message.ExecptionLogMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.LogManagement
{
    /// <summary>The exceptions raised while serving one communication log's exchange, with their texts (Log/FetchAllExceptionLog).</summary>
    public class FetchAllExceptionLog : FetchAllExceptionLog<FetchAllExceptionLogReq, FetchAllExceptionLogRes>
    {
    }

    public class FetchAllExceptionLog<T, R> : TransformOperationBase<T, R>
        where T : FetchAllExceptionLogReq, new()
        where R : FetchAllExceptionLogRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A request without a communication log id searches for id 0 instead of failing.
            responseParameter.ExceptionLogs = ExceptionLogDBHelper.GetAllExceptionLogsByCommunicationLog(requestParameter.CommunicationogId ?? 0);
            // This runs after the lookup because FillExceptionTexts only sets Data where it is
            // empty and a file record has the row's Id.
            LogFiles.FillExceptionTexts(responseParameter.ExceptionLogs);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
