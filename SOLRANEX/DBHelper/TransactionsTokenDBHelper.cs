/*
 * Stores and looks up tokens tied to an original transaction id through stored procedures called
 * via DataAccessDapper. One token is fetched by that id, or all tokens are listed. Saving wraps
 * OriginalTrxnId, Token and CreateDate with WrapeObjectInsert and returns the insert procedure's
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
    public class TransactionsTokenDBHelper
    {
       
        #region Save TransactionsToken
        private static string OriginalTrxnId = "@OriginalTrxnId";
        private static string Token = "@Token";
        private static string CreateDate = "@CreateDate";

        public static TransactionsToken GetTransactionsToken(long originalTxnId)
        {
            DynamicParameters proc = new DynamicParameters();

            proc.Add("@originalTxnId", originalTxnId);

            return DataAccessDapper.SelectSingleObject<TransactionsToken>(true, Procedures.solranex_TransactionsTokenSelect.ToString(), proc);
        }

        /// <summary>Every saved card token (their customers are within the encrypted tokens).</summary>
        public static System.Collections.Generic.List<TransactionsToken> GetAllTransactionsTokens()
        {
            // An empty DynamicParameters is passed, so the procedure is called with no arguments.
            return DataAccessDapper.SelectList<TransactionsToken>(true, Procedures.solranex_TransactionsTokenSelectAll, new DynamicParameters());
        }

        /// <summary>
        /// There is no null guard: a null entity throws NullReferenceException in
        /// WrapeObjectInsert, and a DBNull scalar throws in Convert.ToInt64.
        /// </summary>
        public static long SaveTransactionsToken(TransactionsToken entity)
        {
            var parameters = WrapeObjectInsert(entity);
            return Convert.ToInt64(
                DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionsTokenInsert.ToString(), parameters));
        }
        #endregion

        private static DynamicParameters WrapeObjectInsert(TransactionsToken objectModel)
        {
            var parameters = new DynamicParameters();

            parameters.Add(OriginalTrxnId, objectModel.OriginalTrxnId);
            parameters.Add(Token, objectModel.Token);
            // CreateDate is taken from the entity rather than set here, so whatever value the
            // caller left on it is what gets sent.
            parameters.Add(CreateDate, objectModel.CreateDate);
          
            return parameters;
        }
    }
}
