/*
 * Reads and saves TransactionResponseCode records through stored procedures via DataAccessDapper,
 * keyed by Code. One select procedure serves both lookups: a single code, or a null @Code whose
 * result is read back as a list. Saving picks update or insert from Code and builds Dapper
 * parameters with the wrapper methods.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class TransactionResponseCodeDBHelper
    {
        private static string Code = "@Code";
        private static string Description = "@Description";

        public static TransactionResponseCode GetTransactionResponseCode(long id)
        {
            var p = new DynamicParameters();
            p.Add("@Code", id);
            return DataAccessDapper.SelectSingleObject<TransactionResponseCode>(true, Procedures.solranex_TransactionResponseCodeSelect.ToString(), p);
        }


        public static List<TransactionResponseCode> GetAllTransactionResponseCodes()
        {
            // A nullable int holding null means @Code goes to the procedure as null rather than as
            // a number.
            int? id = null;
            var p = new DynamicParameters();
            p.Add("@Code", id);
            return DataAccessDapper.SelectList<TransactionResponseCode>(true, Procedures.solranex_TransactionResponseCodeSelect.ToString(), p);
        }


        /// <summary>
        /// Returns the procedure's scalar as long, or -1 for a null entity.
        /// </summary>
        public static long SaveTransactionResponseCode(TransactionResponseCode entity)
        {
            long b = -1;
            if (entity != null)
            {
                // Code 3 updates with @Code and @Description, while Code 0 or below inserts with
                // @Description only.
                if (entity.Code > 0)
                {
                    var p = WrapeObjectUpdate(entity);
                    b = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionResponseCodeUpdate.ToString(), p));
                }
                else
                {
                    var p = WrapeObjectInsert(entity);
                    b = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionResponseCodeInsert.ToString(), p));
                }
            }
            return b;
        }

        private static DynamicParameters WrapeObjectUpdate(TransactionResponseCode objectModel)
        {
            var parm = new DynamicParameters();
            parm.Add(Code, objectModel.Code);
            parm.Add(Description, objectModel.Description);
            return parm;
        }

        private static DynamicParameters WrapeObjectInsert(TransactionResponseCode objectModel)
        {
            var parm = new DynamicParameters();
            parm.Add(Description, objectModel.Description);
            return parm;
        }
    }
}
