/*
 * Searches, reads and saves communication log records through stored procedures run by
 * DataAccessDapper. The two searches and the single reads build their Dapper parameters inline
 * with literal names. Saving picks update or insert by the entity's Id, and the two private
 * builders take their parameter names from the static fields. CheckRequestReplay asks the database
 * whether a terminal already sent a request carrying the same request date and time, and returns
 * the answer as a bool.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.CommnuicationLogMessages;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using static Common.Constants.Procedures;

namespace SOLRANEX.DBHelper
{
    public class CommunicationLogDBHelper
    {
        /// <summary>
        /// These names are shared by the update and insert builders, so changing one changes the
        /// parameter sent by both procedures.
        /// </summary>
        static string Id = "@Id";
        static string TransactionLogId = "@TransactionLogId";
        static string MessageTypeId = "@MessageTypeId";
        static string MessageFormatId = "@MessageFormatId";
        static string BatchId = "@BatchId";
        static string InsertionDate = "@InsertionDate";
        static string LastUpdateDate = "@LastUpdateDate";
        static string RequestDateTime = "@RequestDateTime";
        static string ServiceName = "@ServiceName";
        static string MerchantRefId = "@MerchantRefId";
        static string TerminalNodeId = "@TerminalNodeId";
        static string FileIndex = "@FileIndex";
        static string FilePrefix = "@FilePrefix";

        public static List<SearchCommunicationLog> SearchCommunicationLogs(SearchCommunicationLogReq request)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            // The request must not be null, because its properties are read directly. The paging
            // and sorting values are passed through as given, without any checks here.
            databaseParameters.Add("@DisplayLength", request.DisplayLength);
            databaseParameters.Add("@DisplayStart", request.DisplayStart);
            databaseParameters.Add("@SortCol", request.SortCol);
            databaseParameters.Add("@SortDir", request.SortDir);
            databaseParameters.Add("@bankId", request.BankId);
            databaseParameters.Add("@BatchId", request.BatchId);
            databaseParameters.Add("@messageTypeId", request.MessageTypeId);
            databaseParameters.Add("@messageFormatId", request.MessageFormatId);
            databaseParameters.Add("@dateFrom", request.DateFrom);
            databaseParameters.Add("@dateto", request.DateTo);
            databaseParameters.Add("@ticketNo", request.TicketNo);
            databaseParameters.Add("@TxnTypeId", request.TxnTypeId);
            // The request's ResponseCodeId property is sent under the name @ResponseCode, so the
            // C# and SQL names differ here.
            databaseParameters.Add("@ResponseCode", request.ResponseCodeId);
            databaseParameters.Add("@ServiceName", request.ServiceName);
            databaseParameters.Add("@merchantRefId", request.MerchantRefId);
            databaseParameters.Add("@terminalNodeId", request.TerminalNodeId);
            // No direction is given, so Dapper sends this as an ordinary input parameter and no
            // value is read back from it.
            databaseParameters.Add("@TotalCountParam", request.TotalCountParam);

            return DataAccessDapper.SelectList<SearchCommunicationLog>(true, solranex_CommunicationLogSearch.ToString(), databaseParameters);
        }

        /// <summary>The communication log page's search: the logs with their terminal's and merchant's ids (their messages are in the log files).</summary>
        public static List<Common.Message.TahweelMessages.CommunicationLogPwmsSearch> SearchCommunicationLogsPWMS(CommunicationLogSearchPWMSReq request)
        {
            // Unlike the general search, only paging, sorting, the date range, the terminal and
            // the merchant are sent.
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add("@DisplayLength", request.DisplayLength);
            databaseParameters.Add("@DisplayStart", request.DisplayStart);
            databaseParameters.Add("@SortCol", request.SortCol);
            databaseParameters.Add("@SortDir", request.SortDir);
            databaseParameters.Add("@dateFrom", request.DateFrom);
            databaseParameters.Add("@dateto", request.DateTo);
            databaseParameters.Add("@TerminalId", request.TerminalId);
            databaseParameters.Add("@MerchantId", request.MerchantId);
            return DataAccessDapper.SelectList<Common.Message.TahweelMessages.CommunicationLogPwmsSearch>(true, solranex_CommunicationLogSearchPWMS.ToString(), databaseParameters);
        }

        public static CommunicationLog GetCommunicationLog(long id)
        {

            // These stay null so the shared select procedure gets @TerminalId and @RequestDateTime
            // as database nulls, and only @Id carries a value.
            decimal? terminalId = null;
            string requestDateTime = null;

            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add("@Id", id);
            databaseParameters.Add("@TerminalId", terminalId);
            databaseParameters.Add("@RequestDateTime", requestDateTime);
            return DataAccessDapper.SelectSingleObject<CommunicationLog>(true, solranex_CommunicationLogSelect.ToString(), databaseParameters);
        }
        /// <summary>
        /// Convert.ToBoolean turns the scalar into a bool. A null comes back false, a non-zero
        /// number true, and the strings "True" and "False" map to their values.
        /// </summary>
        public static bool CheckRequestReplay(decimal terminalId, string requestDateTime)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add("@TerminalId", terminalId);
            databaseParameters.Add("@RequestDateTime", requestDateTime);

            return Convert.ToBoolean(DataAccessDapper.ExecuteScalar(true, solranex_CheckRequestReplay.ToString(), databaseParameters));
        }


        public static long SaveCommunicationLog(CommunicationLog entity)
        {
            // -1 means no call was made because the entity was null. Otherwise an Id above zero
            // selects update, and an Id of zero or below selects insert.
            long result = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters databaseParameters = WrapeObjectUpdate(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, solranex_CommunicationLogUpdate.ToString(), databaseParameters));
                }
                else
                {
                    DynamicParameters databaseParameters = WrapeObjectInsert(entity);
                    // Whatever scalar the insert procedure returns is converted to a long.
                    // Convert.ToInt64 gives 0 if that scalar is null.
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, solranex_CommunicationLogInsert.ToString(), databaseParameters));
                }
            }
            return result;
        }

        /// <summary>
        /// The update sends Id but leaves out FileIndex and FilePrefix, so those two values are
        /// only written when the record is inserted.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(CommunicationLog objectModel)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add(Id, objectModel.Id);
            databaseParameters.Add(TransactionLogId, objectModel.TransactionLogId);
            databaseParameters.Add(MessageTypeId, objectModel.MessageTypeId);
            databaseParameters.Add(MessageFormatId, objectModel.MessageFormatId);
            databaseParameters.Add(BatchId, objectModel.BatchId);
            databaseParameters.Add(InsertionDate, objectModel.InsertionDate);
            databaseParameters.Add(LastUpdateDate, objectModel.LastUpdateDate);
            databaseParameters.Add(RequestDateTime, objectModel.RequestDateTime);
            databaseParameters.Add(ServiceName, objectModel.ServiceName);
            databaseParameters.Add(MerchantRefId, objectModel.MerchantRefId);
            databaseParameters.Add(TerminalNodeId, objectModel.TerminalNodeId);
            return databaseParameters;
        }


        /// <summary>
        /// Id is left out here, while FileIndex and FilePrefix, which the update leaves out, are
        /// included.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(CommunicationLog objectModel)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add(TransactionLogId, objectModel.TransactionLogId);
            databaseParameters.Add(MessageTypeId, objectModel.MessageTypeId);
            databaseParameters.Add(MessageFormatId, objectModel.MessageFormatId);
            databaseParameters.Add(BatchId, objectModel.BatchId);
            databaseParameters.Add(InsertionDate, objectModel.InsertionDate);
            databaseParameters.Add(LastUpdateDate, objectModel.LastUpdateDate);
            databaseParameters.Add(RequestDateTime, objectModel.RequestDateTime);
            databaseParameters.Add(ServiceName, objectModel.ServiceName);
            databaseParameters.Add(MerchantRefId, objectModel.MerchantRefId);
            databaseParameters.Add(TerminalNodeId, objectModel.TerminalNodeId);
            databaseParameters.Add(FileIndex, objectModel.FileIndex);
            databaseParameters.Add(FilePrefix, objectModel.FilePrefix);
            return databaseParameters;
        }

    }
}
