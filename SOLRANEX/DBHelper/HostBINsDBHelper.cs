/*
 * Lists the BIN records attached to one host, looked up by the host's reference id through a
 * single stored procedure.
 */
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class HostBINsDBHelper
    {
        #region Parameter Constants
        static string HostRefId = "@HostRefId";
        #endregion

        /// <summary>
        /// hostRefId is an int here, while HostsDBHelper.GetHost takes it as a long.
        /// </summary>
        public static List<HostBIN> SelectHostBINListByHostRefId(int hostRefId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(HostRefId, hostRefId);
            return DataAccessDapper.SelectList<HostBIN>(true, Procedures.solranex_HostBINSelectByHostRefId.ToString(), parameters);
        }
    }
}
