/*
 * Searches exception log rows through the overridable Search, then reads the total count from the
 * first row and fills each row's text from the log files. When IsForExport is set, it also builds
 * and saves a CSV export through GetExportFile. Subclasses such as SearchExceptionLogPWMS replace
 * only the query and the report name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.DbPropertyLayer;
using Common.Message.AuditLogMessagess;
using Common.Message.CommnuicationLogMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.LogManagement
{
    /// <summary>
    /// The exception log (Log/SearchExceptionLog): the exceptions logged between the dates, or the one of a ticket (the
    /// error ticket a failed request was answered with), each with its text from the log files.
    /// </summary>
    public class SearchExceptionLog : SearchExceptionLog<SearchExceptionLogReq, SearchExceptionLogRes>
    {
    }

    public class SearchExceptionLog<T, R> : TransformOperationBase<T, R>
        where T : SearchExceptionLogReq, new()
        where R : SearchExceptionLogRes, new()
    {
        public override string ReportFileName => "ExceptionLogReport";

        /// <summary>
        /// The one query hook: an override changes which rows are returned, while counting, text
        /// filling and export stay the same.
        /// </summary>
        protected virtual List<ExceptionLog> Search(T requestParameter)
        {
            return ExceptionLogDBHelper.SearchExceptionLogs(requestParameter);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Logs = Search(requestParameter);
            // Each row carries the overall total of the search, so the first row's value is used;
            // an empty result gives 0.
            responseParameter.TotalCount = responseParameter.Logs.Count > 0 ? responseParameter.Logs.First().TotalCount : 0;
            // Runs before the export because GetExportFile writes log.Data, which only holds the
            // exception text once this has filled it.
            LogFiles.FillExceptionTexts(responseParameter.Logs);
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("Ticket,Date,Communication Log Id,Exception");
            foreach (var log in responseParameter.Logs)
            {
                // Fields are joined with bare commas, one row per log, in the header's order:
                // ticket, date, communication log id, text.
                file.AppendLine(string.Join(",", log.Id, log.DateTime, log.CommunicationLogId, log.Data.UnicodeSpecialCharacters()));
            }
            return file;
        }
    }
}
