/*
 * Looks up one Channel by binding the id as @ChannelId and returning whatever object
 * DataAccessDapper maps from the select procedure.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class ChannelDBHelper
    {
        #region GetChannel
        public static Channel GetChannel(long channelId)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@ChannelId", channelId);
            return DataAccessDapper.SelectSingleObject<Channel>(true, Procedures.solranex_ChannelSelect.ToString(), spParams);
        }
        #endregion
    }
}
