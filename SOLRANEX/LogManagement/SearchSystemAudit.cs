/*
 * Searches the sessions recorded in the audit log and can export them as CSV. The generic class
 * does the work and the non-generic one binds it to the base request and response types. Execute
 * narrows the search to the signed-in user's bank and decrypts the user-name filter. It then runs
 * the query, takes the total count and, for export requests, calls CallGetAndSaveExportFile with
 * the rows already loaded.
 */
using System.Linq;
using System.Text;
using Common.Message.AuditLogMessagess;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using SOLRANEX.Utilities;

namespace SOLRANEX.LogManagement
{
    /// <summary>
    /// The sessions of the audit log (Log/SearchSystemAudit): who acted from when to when, of a bank or user (the
    /// portal sends the user name encrypted); a bank's user sees the sessions on his bank only.
    /// </summary>
    public class SearchSystemAudit : SearchSystemAudit<SearchAuditLogReq, SearchAuditLogRes>
    {
    }

    public class SearchSystemAudit<T, R> : TransformOperationBase<T, R>
        where T : SearchAuditLogReq, new()
        where R : SearchAuditLogRes, new()
    {
        public override string ReportFileName => "AuditLogReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A bank user's own bank replaces any BankId the request carried; a user without a
            // bank keeps the requested filter.
            if (profile.BankId.HasValue)
            {
                requestParameter.BankId = profile.BankId;
            }
            if (!string.IsNullOrWhiteSpace(requestParameter.UserName))
            {
                requestParameter.UserName = RC5DataEncryption.DecryptData(requestParameter.UserName);
            }
            responseParameter.AuditLogs = AuditsDBHelper.SearchAudits(requestParameter);
            // The total is read from the first returned row, and is 0 when nothing matched.
            responseParameter.TotalCount = responseParameter.AuditLogs.Count > 0 ? responseParameter.AuditLogs.First().TotalCount : 0;
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("User Name,Session,First Action,Last Action");
            foreach (var session in responseParameter.AuditLogs)
            {
                // User name and session ID pass through UnicodeSpecialCharacters, while the two
                // dates are written in their default string form.
                file.AppendLine(string.Join(",", session.UserName.UnicodeSpecialCharacters(), session.SessionId.UnicodeSpecialCharacters(),
                    session.MinActionDate, session.MaxActionDate));
            }
            return file;
        }
    }
}
