using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class UserNotificationDBHelper
    {
        /// <summary>Stores a notification shown to merchant and terminal users; returns its id.</summary>
        public static long SaveNotification(UserNotification entity)
        {
            // Every public property of entity becomes a parameter of the same name, so adding a
            // property to UserNotification adds a parameter to this call.
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_UserNotificationInsert.ToString(), new DynamicParameters(entity)));
        }
    }
}
