/*
 * Reads and writes AMS balance audit records through stored procedures. Each public method builds
 * Dapper DynamicParameters and passes them, with a procedure name from Procedures, to
 * DataAccessDapper. The insert path goes through WrapeObjectInsert, which fills in the parameter
 * names kept in the static fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.BalanceManagement;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
   public class AMSBalanceAuditDBHelper
    {


        private static string AuditId = "@AuditId";
        private static string AMSBalanceId = "@AMSBalanceId";
        private static string AuditMessage = "@AuditMessage";
        private static string CreateDate = "@CreateDate";





        public static List<SearchBalanceAudit> GetAMSBalanceAudit(SearchBalanceManagementReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@bankId", request.BankId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@fromDate", request.StartDate);
            p.Add("@toDate", request.EndDate);


            return DataAccessDapper.SelectList<SearchBalanceAudit>(true, Procedures.solranex_GetAMSBalanceAudit.ToString(), p);
        }






        /// <summary>
        /// Returns the procedure's scalar result converted to long. A null scalar converts to 0.
        /// </summary>
        public static long SaveAMSBalanceLog(AMSBalanceAudit entity)
        {

            DynamicParameters p = WrapeObjectInsert(entity);
           return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AMSBalanceAuditInsert.ToString(), p));
            
        }
        
  
        private static DynamicParameters WrapeObjectInsert(AMSBalanceAudit objectModel)
        {
            DynamicParameters w = new DynamicParameters();
            w.Add(AuditMessage, objectModel.AuditMessage);
            // The creation time comes from the server's local clock at the moment of the call, not
            // from the entity.
            w.Add(CreateDate, DateTime.Now);
            w.Add(AMSBalanceId, objectModel.AMSBalanceId);
            return w;
        }
    }
}
