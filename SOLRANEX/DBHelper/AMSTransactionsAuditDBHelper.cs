using System;
using Dapper;
using Common.Constants;
using Common.DbPropertyLayer;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class AMSTransactionsAuditDBHelper
    {
        /// <summary>
        /// Save an AMS Transaction Audit.
        /// </summary>
        /// <param name="entity">entity - The AMS Transaction Audit model.</param>
        /// <returns>Return the saved row Identity.</returns>
        public static long SaveAMSTransactionAudit(AMSTransactionsAudit entity)
        {
            // -1 when entity is null; nothing is written then.
            long result = -1;
            if (entity != null)
            {
                // Audits are only inserted; this class has no update path.
                var p = WrapeObjectInsert(entity);
                result = Convert.ToInt64(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AMSTransactionAuditInsert.ToString(), p));
            }

            return result;
        }

        /// <summary>
        /// This method wrapes the AMS TransactionAudit entity properties to dynamic parameter object for insert.
        /// </summary>
        /// <param name="objectModel">objectModel - The AMS TransactionAudit model.</param>
        /// <returns>Return dynamic parameters for insert.</returns>
        private static DynamicParameters WrapeObjectInsert(AMSTransactionsAudit objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(AMSTxnID, objectModel.AMSTxnID);
            parameters.Add(AuditMessage, objectModel.AuditMessage);
            // CreateDateTime comes from the entity, not the clock, so the caller must set it.
            parameters.Add(CreateDateTime, objectModel.CreateDateTime);
            parameters.Add(TrxnId, objectModel.TrxnId);
            return parameters;
        }

        #region:Params:
        static string AMSTransactionAuditId = "@AMSTransactionAuditId";
        static string AMSTxnID = "@AMSTxnID";
        static string AuditMessage = "@AuditMessage";
        static string CreateDateTime = "@CreateDateTime";
        static string TrxnId = "@TrxnId";

        #endregion

    }
}
