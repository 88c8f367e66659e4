/*
 * Writes configuration changes into a profile's history, one entry per call, and reads that
 * history back page by page.
 */
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.TerminalMessages;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    /// <summary>The change history of the configuration profiles: each changed parameter or file, who changed it and when.</summary>
    public class ConfigHistoryDBHelper
    {
        /// <summary>
        /// The caller supplies the session, IP address and user id separately from the change
        /// record, whose UserName, ActionName, Label, OldValue and NewValue are copied in. The
        /// insert's scalar is discarded, so the caller gets no id back.
        /// </summary>
        public static void SaveConfigHistory(int configurationProfileId, SearchConfigHistory change, string sessionId, string ipAddress, int userId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@ConfigurationProfileId", configurationProfileId);
            parameters.Add("@SessionId", sessionId);
            parameters.Add("@IpAddress", ipAddress);
            parameters.Add("@UserId", userId);
            parameters.Add("@UserName", change.UserName);
            parameters.Add("@ActionName", change.ActionName);
            parameters.Add("@Label", change.Label);
            parameters.Add("@OldValue", change.OldValue);
            parameters.Add("@NewValue", change.NewValue);
            DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ConfigHistoryInsert, parameters);
        }

        /// <summary>
        /// Pages one profile's history using the usual DisplayStart, DisplayLength, SortCol and
        /// SortDir parameters.
        /// </summary>
        public static List<SearchConfigHistory> SearchConfigHistory(SearchConfigHistoryReq request)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);
            parameters.Add("@ConfigurationProfileId", request.ConfigurationProfileId);
            return DataAccessDapper.SelectList<SearchConfigHistory>(true, Procedures.solranex_ConfigHistorySearch, parameters);
        }
    }
}
