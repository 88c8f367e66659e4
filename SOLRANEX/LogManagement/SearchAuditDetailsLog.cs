/*
 * Runs the audit details search in the database, limited to the caller's bank when his profile has
 * one, and takes the total count from the first row. For an export request, it also builds a CSV
 * report from the rows through GetExportFile.
 */
using System.Linq;
using System.Text;
using Common.Message.AuditLogMessagess;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.LogManagement
{
    /// <summary>
    /// Every audited action with its details (Log/SearchAuditDetailsLog), as the audit details page filters them; a
    /// bank's user sees the actions on his bank only.
    /// </summary>
    public class SearchAuditDetailsLog : SearchAuditDetailsLog<SearchAuditDetailsLogReq, SearchAuditDetailsLogRes>
    {
    }

    public class SearchAuditDetailsLog<T, R> : TransformOperationBase<T, R>
        where T : SearchAuditDetailsLogReq, new()
        where R : SearchAuditDetailsLogRes, new()
    {
        public override string ReportFileName => "AuditDetailsLogReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Replaces any bank given in the request with the profile's bank; a user with no bank
            // keeps whatever BankId the request holds.
            if (profile.BankId.HasValue)
            {
                requestParameter.BankId = profile.BankId;
            }
            responseParameter.AuditDetailsLog = AuditsDBHelper.SearchAuditDetailsLog(requestParameter);
            // The total of all matches is read from the first row's TotalCount; an empty result
            // gives 0 instead of failing on First().
            responseParameter.TotalCount = responseParameter.AuditDetailsLog.Count > 0 ? responseParameter.AuditDetailsLog.First().TotalCount : 0;
            if (requestParameter.IsForExport)
            {
                // This runs after the search so that GetExportFile sees the filled
                // AuditDetailsLog.
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("Audit Log Id,Date,User Name,IP Address,Action,On,Operation Type,Action Type,Changes");
            foreach (var action in responseParameter.AuditDetailsLog)
            {
                // Writes one line per action in the header's column order; the text columns go
                // through UnicodeSpecialCharacters, and the id, date and both types are written as
                // they are.
                file.AppendLine(string.Join(",", action.AuditLogId, action.ActionDate, action.UserName.UnicodeSpecialCharacters(),
                    action.IPAddress.UnicodeSpecialCharacters(), action.ActionName.UnicodeSpecialCharacters(),
                    action.ActionValue.UnicodeSpecialCharacters(), action.OperationType, action.ActionType,
                    action.OldDataUpdateSerialized.UnicodeSpecialCharacters()));
            }
            return file;
        }
    }
}
