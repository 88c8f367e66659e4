/*
 * Saves and searches system event log records through stored procedures with Dapper parameters.
 * SaveSystemEventLog sends entities with an ID above zero to the update procedure and all others
 * to the insert procedure, each fed by its own WrapeObject method, and returns the procedure's
 * scalar as a long. SearchSystemLogs forwards paging, sorting, a date-time range and event type
 * filters from a request message to the search procedure and returns the rows as SearchSystemLog
 * items.
 */
using Dapper;
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class SystemEventLogDBHelper
    {
        #region Constants

        private static string ID = "@ID";
        /// <summary>
        /// Inside this class the simple name DateTime refers to this string field, not
        /// System.DateTime.
        /// </summary>
        private static string DateTime = "@DateTime";       
        private static string EventData = "@EventData";
        private static string EventType = "@EventType";
        private static string EventSubType = "@EventSubType";
        private static string ParentEventLogID = "@ParentEventLogID";
        private static string FileIndex = "@FileIndex";
        #endregion

        #region Saves

        public static long SaveSystemEventLog(SystemEventLog entity)
        {
            // Stays -1 when entity is null, so a null entity returns -1 without any database call.
            long RecoardID = -1;

            if (entity != null)
            {
                if (entity.ID > 0)
                {
                    DynamicParameters param = WrapeObjectUpdate(entity);
                    RecoardID = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SystemEventLogUpdate.ToString(), param));

                }
                else
                {
                    DynamicParameters param = WrapeObjectInsert(entity); 
                    RecoardID = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SystemEventLogInsert.ToString(), param));
                }              
            }

            return RecoardID;
        }

        /// <summary>
        /// The request must be non-null; null filter properties reach the procedure as NULL
        /// parameters.
        /// </summary>
        public static List<SearchSystemLog> SearchSystemLogs(SystemLogMessages.SearchSystemLogReq request)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength);
            param.Add("@DisplayStart", request.DisplayStart);
            param.Add("@SortCol", request.SortCol);
            param.Add("@SortDir", request.SortDir);

            param.Add("@DateTimeFrom", request.DateTimeFrom);
            param.Add("@DateTimeTo", request.DateTimeTo);
            param.Add("@EventType", request.EventType);
            param.Add("@EventSubType", request.EventSubType);
            

            return (List<SearchSystemLog>)DataAccessDapper.SelectList<SearchSystemLog>(true, Procedures.solranex_SystemLogSearch.ToString(), param);
        }


        #endregion



        #region [WrapeObject]


        /// <summary>
        /// Sends ID, DateTime, EventType, EventSubType and ParentEventLogID. The entity property is
        /// named ParentEventLogId, while the parameter name ends in ID.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(SystemEventLog objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(ID,objectModel.ID);
            param.Add(DateTime, objectModel.DateTime);
            param.Add(EventType, objectModel.EventType);
            param.Add(EventSubType, objectModel.EventSubType);
            param.Add(ParentEventLogID, objectModel.ParentEventLogId); 


            return param;
        }

        /// <summary>
        /// Sends the same fields as the update set except ID, and adds FileIndex.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(SystemEventLog objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(DateTime, objectModel.DateTime);
            param.Add(EventType, objectModel.EventType);
            param.Add(EventSubType, objectModel.EventSubType);          
            param.Add(ParentEventLogID, objectModel.ParentEventLogId);
            param.Add(FileIndex, objectModel.FileIndex);
            return param;
        }
        #endregion
    }
}
