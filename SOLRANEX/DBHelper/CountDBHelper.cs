/*
 * Fetches one count record for a chosen query identifier by passing it with a fixed set of filter
 * values to a single stored procedure through Dapper. Every call adds all nine parameters, so any
 * filter the caller leaves out still reaches the procedure as 0 or null.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using Framework.Definitions;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class CountDBHelper
    {
        /// <summary>
        /// bankId, TerminalTemplateId and digQRNodeId default to 0 rather than null, so omitting
        /// them sends 0, while the nullable filters are sent as null.
        /// </summary>
        public static EntityCount GetEntityCount(CountEntities id, long bankId = 0, int TerminalTemplateId = 0, int digQRNodeId = 0, int? merchantRefId = null, string userName = null,
           DateTime? startDate = null, DateTime? endDate = null, int? terminalTypeId = null)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@QueryIdentifier", id);
            p.Add("@bankId", bankId);
            p.Add("@TerminalTemplateId", TerminalTemplateId);
            p.Add("@DigQRNodeId", digQRNodeId);
            p.Add("@MerchantRefID", merchantRefId);
            p.Add("@UserName", userName);
            p.Add("@startDate", startDate);
            p.Add("@endDate", endDate);
            p.Add("@TerminalTypeId", terminalTypeId);
            return DataAccessDapper.SelectSingleObject<EntityCount>(true, Procedures.solranex_GetCount.ToString(), p);
        }
    }
}
