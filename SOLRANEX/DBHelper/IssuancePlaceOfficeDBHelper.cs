/*
 * Loads every issuance place office with a single stored procedure call that takes no parameters,
 * and returns the rows as a list of IssuancePlaceOffice objects.
 */
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;
using Common.Message.TransactionMessages;
using Common.Constants;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public class IssuancePlaceOfficeDBHelper
    {
        #region Methods

        public static List<IssuancePlaceOffice> GetIssuancePlaceOffice()
        {
            return DataAccessDapper.SelectList<IssuancePlaceOffice>(true, Procedures.solranex_IssuancePlaceOfficeSelectAll.ToString());
        }
       
        #endregion

    }
}
