/*
 * Reads and deletes Tahweel schemes by bank id through stored procedures. A scheme is saved by an
 * update or insert chosen on its Id.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class TahweelSchemeDBHelper
    {
        public static string CubeBankId = "@CubeBankId";

        public static TahweelScheme GetTahweelSchemeByBankId(long cubeBankId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(CubeBankId, cubeBankId);
            return DataAccessDapper.SelectSingleObject<TahweelScheme>(false, Procedures.solranex_TahweelSchemeSelectByBankId.ToString(), parameters);
        }

        /// <summary>Inserts the bank's Tahweel scheme (Id 0) or updates it; returns its id.</summary>
        public static long SaveTahweelScheme(TahweelScheme scheme)
        {
            // Every property of the scheme is sent on both paths, Id included.
            if (scheme.Id > 0)
            {
                // The update returns the scheme's own Id; the procedure's result is not read.
                DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TahweelSchemeUpdate.ToString(), new DynamicParameters(scheme));
                return scheme.Id;
            }

            // The insert's scalar becomes the scheme's Id, so the caller's object carries it
            // afterwards.
            scheme.Id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TahweelSchemeInsert.ToString(), new DynamicParameters(scheme)));
            return scheme.Id;
        }

        public static bool DeleteTahweelSchemeByBankId(long cubeBankId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(CubeBankId, cubeBankId);
            // Returns whatever ExecuteNoneQuery reports for the delete.
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TahweelSchemeDeleteByBankId.ToString(), parameters);
        }
    }
}
