/*
 * Saves and reads the commission record of a transaction through stored procedures.
 * SaveMomoPayTransactionCommission inserts when Id is not positive and updates otherwise. It
 * returns the procedure's scalar result as a long, or -1 for a null entity.
 * GetMomoPayTransactionCommissionByTxnId reads a single record by transaction id.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class MomoPayTransactionCommissionDbHelper
    {
        /// <summary>
        /// These parameter names are shared by the save and read methods below.
        /// </summary>
        private static string Id = "Id";
        private static string TransactionId = "TransactionId";
        private static string CommissionAmount = "CommissionAmount";

        public static long SaveMomoPayTransactionCommission(MomoPayTransactionCommission entity)
        {
            // Stays -1 when entity is null, and in that case no procedure runs.
            long id = -1;

            if (entity != null)
            {
                // An Id above 0 selects the update procedure and sends the Id with the other
                // values. An Id of 0 or less selects the insert, which sends only TransactionId
                // and CommissionAmount.
                if (entity.Id > 0)
                {
                    //update
                    var data = WrapeObjectUpdate(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayTransactionCommissionUpdate.ToString(), data));
                }
                else
                {
                    //insert
                    var data = WrapeObjectInsert(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayTransactionCommissionInsert.ToString(), data));
                }
            }
            return id;
        }

        public static MomoPayTransactionCommission GetMomoPayTransactionCommissionByTxnId(long transactionId)
        {
            DynamicParameters param = new DynamicParameters();
            // The lookup key is the transaction's id, not the commission record's own Id.
            param.Add(TransactionId, transactionId);
            return DataAccessDapper.SelectSingleObject<MomoPayTransactionCommission>(false, Procedures.solranex_MomoPayTransactionCommissionSelect.ToString(), param);
        }

        #region Helper Methods
        private static DynamicParameters WrapeObjectUpdate(MomoPayTransactionCommission entity)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, entity.Id);
            param.Add(TransactionId, entity.TransactionId);
            param.Add(CommissionAmount, entity.CommissionAmount);
            return param;
        }
        private static DynamicParameters WrapeObjectInsert(MomoPayTransactionCommission entity)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(TransactionId, entity.TransactionId);
            param.Add(CommissionAmount, entity.CommissionAmount);
            return param;
        }
        #endregion
    }
}
