/*
 * Reads and updates BEE transaction order records through stored procedures, whose names come from
 * the Procedures enum via ToString. All calls go through DataAccessDapper. The update path first
 * builds Dapper parameters with WrapeObjectUpdate, then runs the update procedure as a scalar
 * call.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using static Common.Constants.Procedures;

namespace SOLRANEX.DBHelper
{
    public class BEETransactionOrdersDBHelper
	{
        static string TransactionNo = "@TransactionNo";
        static string BEETransactionNo = "@BEETransactionNo";

        public static List<BEETransactionOrder> GetBEETransactionOrdersIncTrxn()
        {
            // No parameters are sent, so the procedure alone decides which orders come back.
            return DataAccessDapper.SelectList<BEETransactionOrder>(true, Common.Constants.Procedures.solranex_BEETransactionOrdersIncTrxn.ToString());
        }       

        public static long BEETransactionOrdersUpdate(BEETransactionOrder entity)
        {
            // -1 is returned without calling the database when the entity is null or its
            // TransactionNo is zero or negative.
            long result = -1;
            if (entity != null && entity.TransactionNo > 0)
            {
                DynamicParameters paramter = WrapeObjectUpdate(entity);
                result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, solranex_BEETransactionOrdersUpdate.ToString(), paramter));
            }
            return result;
        }

        /// <summary>
        /// Only the two transaction numbers are sent, under the names held in the static fields.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(BEETransactionOrder objectModel)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add(TransactionNo, objectModel.TransactionNo);
            databaseParameters.Add(BEETransactionNo, objectModel.BEETransactionNo);

            return databaseParameters;
        }
    }
}
