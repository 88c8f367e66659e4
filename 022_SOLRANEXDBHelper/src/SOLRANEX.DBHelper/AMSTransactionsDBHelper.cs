using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class AMSTransactionsDBHelper
    {
        public static string TxnId = "@TxnId";

        /// <summary>Inserts a balance movement (Id 0) or updates it; returns its id.</summary>
        public static long SaveAMSTransaction(AMSTransactions entity)
        {
            if (entity == null)
            {
                return -1;
            }

            if (entity.Id > 0)
            {
                DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_AMSTransactionUpdate.ToString(), new DynamicParameters(entity));
                return entity.Id;
            }

            entity.Id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AMSTransactionInsert.ToString(), new DynamicParameters(entity)));
            return entity.Id;
        }

        /// <summary>The (first) balance movement of a transaction.</summary>
        public static AMSTransactions GetAMSTransactionByTxnId(long? txnId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(TxnId, txnId);
            return DataAccessDapper.SelectSingleObject<AMSTransactions>(false, Procedures.solranex_AMSTransactionSelectByTxnId.ToString(), parameters);
        }
    }
}
