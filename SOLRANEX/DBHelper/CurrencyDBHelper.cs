/*
 * Reads currency rows through one stored procedure, either a single row for a given id or a list
 * when the id is null.
 */
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Dapper;
using Framework.Definitions;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class CurrencyDBHelper
    {
        private static string ID = "@ID";
        private static string DESCRIBTION = "@DESCRIBTION";

        public static Currency GetCurrency(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@ID", id);
            return DataAccessDapper.SelectSingleObject<Currency>(true, Procedures.solranex_CurrencySelect.ToString(), p);
        }

        public static List<Currency> GetAllCurrencies()
        {
            // Typed as int? so that Dapper adds @ID with a null value; the same procedure as
            // GetCurrency is then read as a list instead of as a single object.
            int? id = null;
            DynamicParameters p = new DynamicParameters();
            p.Add("@ID", id);
            return DataAccessDapper.SelectList<Currency>(true, Procedures.solranex_CurrencySelect.ToString(), p);
        }
    }
}
