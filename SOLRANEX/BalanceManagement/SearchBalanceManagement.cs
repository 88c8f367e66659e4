/*
 * Fetches the balance audit rows for one audit type, or for both, fills the total count and one
 * page, and optionally saves an export. For a single type the database helper pages directly; for
 * both, each helper returns enough leading rows that their date-ordered merge contains the
 * requested page. GetExportFile writes the rows as a two-column CSV.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.DbPropertyLayer;
using Common.Message.BalanceManagement;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.BalanceManagement
{
    /// <summary>
    /// The balance audit (BalanceManagement/SearchBalanceManagement): the messages written on each change of the
    /// balances of a bank's merchants (or one merchant's) between two days, those of the AMS balance (AuditType 1), of the
    /// shadow balance (2), or both, newest first.
    /// </summary>
    public class SearchBalanceManagement : SearchBalanceManagement<SearchBalanceManagementReq, SearchBalanceManagementRes>
    {
    }

    public class SearchBalanceManagement<T, R> : TransformOperationBase<T, R>
        where T : SearchBalanceManagementReq, new()
        where R : SearchBalanceManagementRes, new()
    {
        private const int AmsAudit = 1;
        private const int ShadowAudit = 2;

        /// <summary>
        /// Name under which the export file is saved.
        /// </summary>
        public override string ReportFileName => "BalanceAuditReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            if (requestParameter.AuditType == AmsAudit || requestParameter.AuditType == ShadowAudit)
            {
                responseParameter.BalanceAudit = requestParameter.AuditType == AmsAudit
                    ? AMSBalanceAuditDBHelper.GetAMSBalanceAudit(requestParameter)
                    : ShadowBalanceAuditDBHelper.GetShadowBalanceAudit(requestParameter);
                // The total is taken from the first row, each row carrying it; an empty result
                // gives 0.
                responseParameter.TotalCount = responseParameter.BalanceAudit.Count > 0 ? responseParameter.BalanceAudit.First().TotalCount : 0;
            }
            else
            {
                // Both audits: the page is cut from the first rows of each, merged by date.
                int start = requestParameter.DisplayStart, length = requestParameter.DisplayLength;
                // Each query starts at row 0 and returns start+length rows, which are all the rows
                // that can land in the page, e.g. start 20 and length 10 asks each for rows 0–29;
                // the merged 60 rows are sorted, and Skip(20).Take(10) gives the page.
                // requestParameter keeps these changed values after Execute.
                requestParameter.DisplayStart = 0;
                // A length of int.MaxValue is kept as it is, because adding start to it would
                // overflow.
                requestParameter.DisplayLength = length == int.MaxValue ? length : start + length;
                var ams = AMSBalanceAuditDBHelper.GetAMSBalanceAudit(requestParameter);
                var shadow = ShadowBalanceAuditDBHelper.GetShadowBalanceAudit(requestParameter);
                // The total is the sum of both audits' totals.
                responseParameter.TotalCount = (ams.Count > 0 ? ams[0].TotalCount : 0) + (shadow.Count > 0 ? shadow[0].TotalCount : 0);
                responseParameter.BalanceAudit = ams.Concat(shadow).OrderByDescending(a => a.CreateDate).Skip(start).Take(length).ToList();
            }
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("Date,Message");
            // A null list gives only the header line.
            foreach (var audit in responseParameter.BalanceAudit ?? new List<SearchBalanceAudit>())
            {
                // Each line is the date in its default text form, then the message passed through
                // UnicodeSpecialCharacters.
                file.AppendLine(string.Join(",", audit.CreateDate, audit.AuditMessage.UnicodeSpecialCharacters()));
            }
            return file;
        }
    }
}
