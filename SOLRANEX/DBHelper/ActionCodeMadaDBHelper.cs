/*
 * Fetches every ActionCodeMada row with one stored-procedure call and returns them as a list; the
 * class holds no state.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class ActionCodeMadaDBHelper
    {
        #region Public Function
        public static List<ActionCodeMada> GetAllActionCodeMada()
        {
            return DataAccessDapper.SelectList<ActionCodeMada>(true, Common.Constants.Procedures.solranex_ActionCodeMadaSelectAll.ToString());
        }
        #endregion
    }
}
