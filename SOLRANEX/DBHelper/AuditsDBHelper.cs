/*
 * Reads and writes audit records and their action logs by packing arguments into Dapper
 * DynamicParameters and handing each set, with a stored procedure name from the Procedures enum,
 * to DataAccessDapper. Queries go through SelectSingleObject or SelectList with true as the first
 * argument. The one write path, SaveAudit, goes through ExecuteScalar with false and picks the
 * update or insert procedure by the audit's key. The static parameter-name fields are shared by
 * the two private builders, while the query methods spell their names inline, and no state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using SOLRANEX.Data;
using Common.Constants;
using Dapper;
using SOLRANEX.Utilities;
using Common.DbPropertyLayer;
using Common.Message;

namespace SOLRANEX.DBHelper
{
    public class AuditsDBHelper
    {
        /// <summary>
        /// Parameter names used only by WrapeObjectUpdate and WrapeObjectInsert; editing one
        /// renames that parameter for both the update and the insert procedure.
        /// </summary>
        private static string AuditID = "@AuditID";
        private static string SessionID = "@SessionID";
        private static string IPAddress = "@IPAddress";
        private static string UserName = "@UserName";
        private static string Data = "@Data";
        private static string UserId = "@UserId";


        /// <summary>
        /// Looks up one audit by key; the name is written inline rather than through the AuditID
        /// field, so the two are kept in step by hand.
        /// </summary>
        public static Audit GetAudit(long id)
        {
            DynamicParameters proc = new DynamicParameters();
           
            proc.Add("@AuditID", id);
            return DataAccessDapper.SelectSingleObject<Audit>(true, Procedures.solranex_AuditsSelect.ToString(), proc);
        }


        public static List<AuditactionLog> GetAuditActionsBySessionId(string sessionId, int auditLogId = 0, long? bankId = 0, DateTime? dateFrom = null, DateTime? dateTo = null, string userName = null, string roleId = null)
        {
            DynamicParameters proc = new DynamicParameters();

            proc.Add("@SessionId", sessionId);
            proc.Add("@RequestFromUserType", roleId);
            proc.Add("@auditLogId", auditLogId);
            proc.Add("@BankId", bankId);
            proc.Add("@DateFrom", dateFrom);
            proc.Add("@DateTo", dateTo);
            proc.Add("@UserName", userName);
            return DataAccessDapper.SelectList<AuditactionLog>(true, Procedures.solranex_AuditsActionLogBySessionId.ToString(), proc);
        }

        public static AuditactionLog GetAuditActionsBySessionIdSelectOne(string sessionId, int auditLogId = 0, long? bankId = 0)
        {
            DynamicParameters proc = new DynamicParameters();

            proc.Add("@SessionId", sessionId);
            // This variant takes no role, so the requester type is always sent as null.
            proc.Add("@RequestFromUserType", null);
            proc.Add("@auditLogId", auditLogId);
            proc.Add("@BankId", bankId);
            return DataAccessDapper.SelectSingleObject<AuditactionLog>(true, Procedures.solranex_AuditsActionLogBySessionIdSelectOne.ToString(), proc);
        }
      
        /// <summary>
        /// Returns the scalar the chosen procedure yields, or -1 when entity is null and no call is
        /// made.
        /// </summary>
        public static int SaveAudit(Audit entity)
        {
            int RemotePK = -1;
            if (entity != null)
            {
                // A positive AuditId goes to the update procedure with its key; 0 or a negative id
                // goes to insert, which is sent no key. For example AuditId 42 updates, AuditId 0
                // inserts.
                if (entity.AuditId > 0)
                {
                    var parameters = WrapeObjectUpdate(entity);
                    // Convert.ToInt32 turns a null scalar into 0, throws on DBNull, and throws
                    // OverflowException if the procedure returns a number beyond the int range.
                    RemotePK = Convert.ToInt32(
                        DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AuditsUpdate.ToString(), parameters));
                }
                else
                {
                    var parameters = WrapeObjectInsert(entity);
                    RemotePK = Convert.ToInt32(
                        DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AuditsInsert.ToString(), parameters));
                }
            }
            return RemotePK;
        }

        /// <summary>
        /// Paging, sort and filter values are forwarded unchanged with no checks here, so a null
        /// request throws NullReferenceException before any database call.
        /// </summary>
        public static List<SearchAuditLog> SearchAudits(AuditLogMessagess.SearchAuditLogReq request)
        {
            DynamicParameters proc = new DynamicParameters();
            proc.Add("@DisplayLength", request.DisplayLength);
            proc.Add("@DisplayStart", request.DisplayStart);
            proc.Add("@SortCol", request.SortCol);
            proc.Add("@SortDir", request.SortDir);
            proc.Add("@UserName", request.UserName);
            proc.Add("@BankId", request.BankId);
            proc.Add("@startDate", request.StartDate);
            proc.Add("@endDate", request.EndDate);
            proc.Add("@RequestFromUserType", request.RequestorRoleType);
            return DataAccessDapper.SelectList<SearchAuditLog>(true, Procedures.solranex_AuditsSearch.ToString(), proc);
        }

        /// <summary>Every audited action with its details, as the audit details page filters them.</summary>
        public static List<SearchAuditDetailsLog> SearchAuditDetailsLog(AuditLogMessagess.SearchAuditDetailsLogReq request)
        {
            // Uses the same paging and sort names as SearchAudits, plus the detail filters;
            // ActionTypeList and OperationTypeList are passed as whatever values the request
            // holds.
            DynamicParameters proc = new DynamicParameters();
            proc.Add("@DisplayLength", request.DisplayLength);
            proc.Add("@DisplayStart", request.DisplayStart);
            proc.Add("@SortCol", request.SortCol);
            proc.Add("@SortDir", request.SortDir);
            proc.Add("@UserName", request.UserName);
            proc.Add("@BankId", request.BankId);
            proc.Add("@startDate", request.StartDate);
            proc.Add("@endDate", request.EndDate);
            proc.Add("@IPAddress", request.IPAddress);
            proc.Add("@ActionTypeList", request.ActionTypeList);
            proc.Add("@OperationTypeList", request.OperationTypeList);
            proc.Add("@Destination", request.Destination);
            proc.Add("@ApprovalMakerId", request.ApprovalMakerId);
            proc.Add("@AuditLogId", request.AuditLogId);
            proc.Add("@SessionAuditId", request.SessionAuditId);
            return DataAccessDapper.SelectList<SearchAuditDetailsLog>(true, Procedures.solranex_AuditDetailsLogSearch.ToString(), proc);
        }

        /// <summary>
        /// The key plus the five columns that WrapeObjectInsert also sends.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(Audit objectModel)
        {
            var parameters = new DynamicParameters();

            parameters.Add(AuditID, objectModel.AuditId);
            parameters.Add(SessionID, objectModel.SessionId);
            parameters.Add(IPAddress, objectModel.IpAddress);
            parameters.Add(UserName, objectModel.UserName);
            parameters.Add(Data, objectModel.Data);
            parameters.Add(UserId, objectModel.UserId);
          
            return parameters;
        }

        private static DynamicParameters WrapeObjectInsert(Audit objectModel)
        {
            var parameters = new DynamicParameters();

            parameters.Add(SessionID, objectModel.SessionId);
            parameters.Add(IPAddress, objectModel.IpAddress);
            parameters.Add(UserName, objectModel.UserName);
            parameters.Add(Data, objectModel.Data);
            parameters.Add(UserId, objectModel.UserId);
          
            return parameters;
        }
    }
}
