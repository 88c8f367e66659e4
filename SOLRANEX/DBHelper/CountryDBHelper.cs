/*
 * Reads countries through one select procedure. It returns a single Country when looked up by id
 * or ISO value, or a list when called with no arguments.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using System.Collections.Generic;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
   public class CountryDBHelper
    {
        public static Country GetCountry(long? id, string iso = null)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@Id", id);
            spParams.Add("@ISO", iso);
            return DataAccessDapper.SelectSingleObject<Country>(true, Procedures.solranex_CountrySelect.ToString(), spParams);
        }

        public static List<Country> GetCountry()
        {
            int id = 0;
            string iso = null;
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@Id", id);
            spParams.Add("@ISO", iso);
            return DataAccessDapper.SelectList<Country>(true, Procedures.solranex_CountrySelect.ToString(), spParams);
        }
    }
}
