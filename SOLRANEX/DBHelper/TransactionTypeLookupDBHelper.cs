/*
 * Returns the transaction type list from the lookup procedure, calling SelectList with no
 * parameters.
 */
using System.Collections.Generic;
using SOLRANEX.Data;
using Common.Constants;
using Dapper;
using SOLRANEX.Utilities;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public partial class TransactionTypeLookupDBHelper
    {
       
      
        public static List<TransactionTypes> GetTransactionTypes()
        {
            return DataAccessDapper.SelectList<TransactionTypes>(true, Procedures.solranex_GetTransactionTypes.ToString());
        }
    }
}
