/*
 * Reads and saves TransactionMethod records through stored procedures by way of DataAccessDapper.
 * Saving picks update or insert from the entity's Id, and each path builds its own Dapper
 * parameter set with a wrapper method whose parameter names come from the shared static fields.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class TransactionMethodDBHelper
    {
        private static string ID = "@ID";
        private static string DESCRIBTION = "@DESCRIBTION";

        public static TransactionMethod GetTransactionMethod(long id)
        {
            var p = new DynamicParameters();
            p.Add("@ID", id);
            // The Procedures member's ToString() supplies the stored procedure name, and the
            // single matching row is mapped to a TransactionMethod.
            return DataAccessDapper.SelectSingleObject<TransactionMethod>(true, Procedures.solranex_TransactionMethodSelect.ToString(), p);
        }

        /// <summary>
        /// Returns the scalar the chosen procedure yields, converted to long, or -1 when entity is
        /// null.
        /// </summary>
        public static long SaveTransactionMethod(TransactionMethod entity)
        {
            long b = -1;
            if (entity != null)
            {
                // Id 5 sends @ID=5 and @DESCRIBTION to the update procedure, while Id 0 or below
                // sends only @DESCRIBTION to insert.
                if (entity.Id > 0)
                {
                    var p = WrapeObjectUpdate(entity);
                    b = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionMethodUpdate.ToString(), p));
                }
                else
                {
                    var p = WrapeObjectInsert(entity);
                    b = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionMethodInsert.ToString(), p));
                }
            }
            return b;
        }

        private static DynamicParameters WrapeObjectUpdate(TransactionMethod objectModel)
        {
            var parm = new DynamicParameters();
            parm.Add(ID, objectModel.Id);
            parm.Add(DESCRIBTION, objectModel.Describtion);
            return parm;
        }

        private static DynamicParameters WrapeObjectInsert(TransactionMethod objectModel)
        {
            var parm = new DynamicParameters();
            parm.Add(DESCRIBTION, objectModel.Describtion);
            return parm;
        }
    }
}
