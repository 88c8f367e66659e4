/*
 * Part of the transaction type lookup helper: one static read that returns every row of a stored
 * procedure as a list.
 */
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public partial class TransactionTypeLookupDBHelper
    {
        /// <summary>The transaction types with their channel and refund flag.</summary>
        public static List<LookupTransactionType> GetLookupTransactionTypes()
        {
            // No parameters are sent, and the procedure name is the enum member's name via
            // ToString, so renaming that member changes which procedure is called.
            return DataAccessDapper.SelectList<LookupTransactionType>(true, Procedures.solranex_GetTransactionTypes.ToString());
        }
    }
}
