/*
 * Loads states as a list from the country-state select procedure.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;
using System.Transactions;

namespace SOLRANEX.DBHelper
{
    public class StateDBHelper
    {
        public static List<State> GetAllState()
        {
            // The select procedure gets a null @Id, and whatever rows it returns come back as a
            // list.
            long? id = null;
            var p = new DynamicParameters();
            p.Add("@Id", id);
            var res = DataAccessDapper.SelectList<State>(true, Procedures.solranex_CountryStateSelect.ToString(), p);
            return res;
        }
    }
}
