using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Message.AuditLogMessagess;
using Common.Message.CommnuicationLogMessages;
using SOLRANEX.DBHelper;

namespace SOLRANEX.LogManagement
{
    /// <summary>
    /// The exceptions raised while serving a terminal's or wallet host's exchange, those with a communication log
    /// (Log/SearchExceptionLogPWMS).
    /// </summary>
    public class SearchExceptionLogPWMS : SearchExceptionLog<SearchExceptionLogReq, SearchExceptionLogRes>
    {
        public override string ReportFileName => "ExceptionLogPWMSReport";

        /// <summary>
        /// Only the query and the report name differ; totals, texts from the files and export are
        /// the base class's.
        /// </summary>
        protected override List<ExceptionLog> Search(SearchExceptionLogReq requestParameter)
        {
            return ExceptionLogDBHelper.SearchExceptionLogsPWMS(requestParameter);
        }
    }
}
