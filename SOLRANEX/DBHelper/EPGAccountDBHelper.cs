/*
 * Loads a single EPG account by its Id through the select procedure, with the parameter name kept
 * in a static field.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class EPGAccountDBHelper
    {
        static string Id = "@Id";

        public static EPGAccount GetEPGAccount(long id)
        {
            var p = new DynamicParameters();
            p.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<EPGAccount>(true, Procedures.solranex_EPGAccountSelect.ToString(), p);
        }
    }
}
