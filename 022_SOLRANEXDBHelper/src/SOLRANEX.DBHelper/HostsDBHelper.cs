using Dapper;
using SOLRANEX.Data;
using Common.DbPropertyLayer;
using Common.Constants;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class HostsDBHelper
    {
        #region Parameter Constants
        static string CommunicationMessageFormatId = "@CommunicationMessageFormatId";
        static string HostRefId = "@HostRefId";
        #endregion

        public static HostMaster GetHostMasterByMessageFormat(int communicationMessageFormatId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(CommunicationMessageFormatId, communicationMessageFormatId);
            return DataAccessDapper.SelectSingleObject<HostMaster>(true, Procedures.solranex_HostMasterSelectByMessageFormat.ToString(), parameters);
        }

        /// <summary>A host record by its reference id.</summary>
        public static Host GetHost(long hostRefId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(HostRefId, hostRefId);
            return DataAccessDapper.SelectSingleObject<Host>(false, Procedures.solranex_HostSelect.ToString(), parameters);
        }

        /// <summary>All host records (the middleware builds one communicator per enabled host).</summary>
        public static List<Host> GetAllHosts()
        {
            return DataAccessDapper.SelectList<Host>(false, Procedures.solranex_HostSelectAll.ToString());
        }
    }
}
