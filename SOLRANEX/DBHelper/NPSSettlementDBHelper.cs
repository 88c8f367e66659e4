/*
 * Records and reads per-bank settlement entries, each holding a settlement date, a last
 * transaction id and the bank. GetNPSSettlementGetLastPerBank fetches one entry for a bank through
 * the last-per-bank procedure. SaveNPSSettlement inserts a new entry and returns the procedure's
 * scalar as a long.
 */
using System;
using SOLRANEX.Data;
using Common.Constants;
using Dapper;
using SOLRANEX.Utilities;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public class NPSSettlementDBHelper
    {
        #region Save NPSSettlement
        private static string Id = "@Id";
        private static string SettlementDate = "@SettlementDate";
        private static string LastTransactionId = "@LastTransactionId";
        private static string BankId = "@BankId";

        public static NPSSettlement GetNPSSettlementGetLastPerBank(long bankId)
        {
            DynamicParameters proc = new DynamicParameters();

            proc.Add("@BankId", bankId);

            return DataAccessDapper.SelectSingleObject<NPSSettlement>(true, Procedures.solranex_NPSSettlementGetLastPerBank.ToString(), proc);
        }

        /// <summary>
        /// There is no null guard here: a null entity throws NullReferenceException inside
        /// WrapeObjectInsert. The result is Convert.ToInt64 of the scalar, so null gives 0 and
        /// DBNull throws.
        /// </summary>
        public static long SaveNPSSettlement(NPSSettlement entity)
        {
             var parameters = WrapeObjectInsert(entity);
             return Convert.ToInt64(
                 DataAccessDapper.ExecuteScalar(false, Procedures.solranex_NPSSettlementInsert.ToString(), parameters));
         }

        #endregion
        private static DynamicParameters WrapeObjectInsert(NPSSettlement objectModel)
        {
            var parameters = new DynamicParameters();

            parameters.Add(SettlementDate, objectModel.SettlementDate);
            parameters.Add(LastTransactionId, objectModel.LastTransactionId);
            parameters.Add(BankId, objectModel.BankId);
          
            return parameters;
        }
    }
}
