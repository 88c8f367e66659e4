using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Writes the NPS refund/void details in a single insert call.
    /// </summary>
    public class NPSTransactionDetailsDBHelper
    {
        /// <summary>Stores what the NPS host needs to refund or void a transaction later; returns its id.</summary>
        public static long SaveNPSTransactionDetails(NPSTransactionDetails entity)
        {
            // Dapper turns each public property of the entity into a parameter of the same name,
            // so property names must match the procedure's parameters. A null scalar converts to
            // 0.
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_NPSTransactionDetailsInsert.ToString(), new DynamicParameters(entity)));
        }
    }
}
