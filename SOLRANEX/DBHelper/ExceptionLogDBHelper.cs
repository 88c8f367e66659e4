/*
 * Loads, saves and searches exception log entries through named stored procedures, using Dapper
 * DynamicParameters and the DataAccessDapper helper. The single-entry lookup and the all-entries
 * lookup call the same select procedure and differ only in whether @Id carries a value, while a
 * separate procedure lists the entries of one communication log. SaveExceptionLog chooses the
 * update or insert procedure from the entity's Id. The two public search methods share one private
 * overload and differ only in the procedure they name.
 */
using System;
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.CommnuicationLogMessages;

namespace SOLRANEX.DBHelper
{
    public class ExceptionLogDBHelper
    {
        /// <summary>
        /// These parameter names are shared by the lookups and the two wrappers, and each one is
        /// sent exactly as written.
        /// </summary>
        private static string Id = "@Id";
        private static string Data = "@Data";
        private static string CommunicationLogId = "@CommunicationLogId";
        private static string DateTime = "@DateTime";
        private static string FileIndex = "@FileIndex";
        private static string FilePrefix = "@FilePrefix";

        /// <summary>
        /// Get perticular ExceptionLog
        /// </summary>
        /// <param name="id">ExceptionLog id</param>
        public static ExceptionLog GetExceptionLog(long id)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, id, null, null, null, null, null);

            return DataAccessDapper.SelectSingleObject<ExceptionLog>(true, Procedures.solranex_ExceptionLogSelect.ToString(),
              param);
        }

        /// <summary>
        /// Get all ExceptionLog
        /// </summary>
        public static List<ExceptionLog> GetAllExceptionLogs()
        {
            DynamicParameters param = new DynamicParameters();
            // A typed null long sends @Id as null, which turns the same select procedure used by
            // GetExceptionLog into the all-entries call.
            long? id = null;
            param.Add(Id, id, null, null, null, null, null);

            return DataAccessDapper.SelectList<ExceptionLog>(true, Procedures.solranex_ExceptionLogSelect.ToString(),
              param);
        }

        /// <summary>
        /// Get all ExceptionLog of a communication log
        /// </summary>
        public static List<ExceptionLog> GetAllExceptionLogsByCommunicationLog(long CommunicationMessageId)
        {
            DynamicParameters param = new DynamicParameters();
            // "@LogId" is written inline instead of coming from a field, and it carries the
            // communication log id that arrives as CommunicationMessageId.
            param.Add("@LogId", CommunicationMessageId, null, null, null, null, null);

            return DataAccessDapper.SelectList<ExceptionLog>(true, Procedures.solranex_ExceptionLogSelectByCommunicationLog.ToString(),
              param);
        }

        public static long SaveExceptionLog(ExceptionLog entity)
        {
            // Returned as -1 when entity is null, since no procedure runs then.
            long retId = -1;
            if (entity != null)
            {
                // Id 40 goes to update, and Id 0 or below goes to insert. The scalar is converted
                // with Convert.ToInt64, so a null result becomes 0.
                if (entity.Id > 0)
                {
                    DynamicParameters parUpdate = WrapeObjectUpdate(entity);
                    retId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ExceptionLogUpdate.ToString(),
                     parUpdate));
                }
                else
                {
                    DynamicParameters parInsert = WrapeObjectInsert(entity);

                    retId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ExceptionLogInsert.ToString(),
                      parInsert));
                }
            }
            return retId;
        }

        #region helpers
        /// <summary>
        /// The update sends Id, Data, CommunicationLogId and DateTime but no FileIndex or
        /// FilePrefix, so those two values reach the database only through the insert.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(ExceptionLog objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, objectModel.Id, null, null, null, null, null);
            param.Add(Data, objectModel.Data, null, null, null, null, null);
            param.Add(CommunicationLogId, objectModel.CommunicationLogId, null, null, null, null, null);
            param.Add(DateTime, objectModel.DateTime, null, null, null, null, null);

            return param;
        }
        private static DynamicParameters WrapeObjectInsert(ExceptionLog objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Data, objectModel.Data, null, null, null, null, null);
            param.Add(CommunicationLogId, objectModel.CommunicationLogId, null, null, null, null, null);
            param.Add(DateTime, objectModel.DateTime, null, null, null, null, null);
            param.Add(FileIndex, objectModel.FileIndex, null, null, null, null, null);
            param.Add(FilePrefix, objectModel.FilePrefix, null, null, null, null, null);

            return param;
        }
        #endregion

        #region SearchExceptionLog

        /// <summary>
        /// Uses the general search procedure, and everything else is shared with
        /// SearchExceptionLogsPWMS.
        /// </summary>
        public static List<ExceptionLog> SearchExceptionLogs(SearchExceptionLogReq request)
        {
            return SearchExceptionLogs(request, Procedures.solranex_ExceptionLogSearch);
        }

        /// <summary>The exceptions raised while serving a terminal's or host's exchange (those with a communication log).</summary>
        public static List<ExceptionLog> SearchExceptionLogsPWMS(SearchExceptionLogReq request)
        {
            return SearchExceptionLogs(request, Procedures.solranex_ExceptionLogSearchPWMS);
        }

        private static List<ExceptionLog> SearchExceptionLogs(SearchExceptionLogReq request, string procedure)
        {
            // request must not be null, because the first property read would throw. Every value
            // is copied unchanged, so filters the caller leaves unset arrive as null.
            DynamicParameters param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength, null, null, null, null, null);
            param.Add("@DisplayStart", request.DisplayStart, null, null, null, null, null);
            param.Add("@SortCol", request.SortCol, null, null, null, null, null);
            param.Add("@SortDir", request.SortDir, null, null, null, null, null);

            param.Add("@dateFrom", request.DateFrom, null, null, null, null, null);
            param.Add("@dateto", request.DateTo, null, null, null, null, null);
            param.Add("@ticketNo", request.TicketNo, null, null, null, null, null);
            // Added with Dapper's default input direction, so the request's value is sent and
            // nothing is read back into the request.
            param.Add("@TotalCountParam", request.TotalCountParam, null, null, null, null, null);

            return DataAccessDapper.SelectList<ExceptionLog>(true,
              procedure,
              param);
        }

        #endregion
    }
}
