/*
 * Loads the complete governorate list with one stored procedure call that takes no parameters, and
 * returns the rows as Governorate objects.
 */
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;
using Common.Message.TransactionMessages;
using Common.Constants;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public class GovernorateDBHelper
    {
        #region Methods

        public static List<Governorate> GetGovernorate()
        {
            return DataAccessDapper.SelectList<Governorate>(true, Procedures.solranex_GovernorateSelectAll.ToString());
        }
       
        #endregion

    }
}
