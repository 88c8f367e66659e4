/*
 * Looks up app version rows for a theme through two stored procedures. Each method returns the
 * first row of the list, or null when no row comes back.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using System.Linq;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class AppVersionDBHelper
    {
        public static AppVersion GetLastAppVersion(string themeName)
        {
            DynamicParameters p = new DynamicParameters();            
            p.Add("@ThemeName", themeName);
            // Only the first row is kept, so the procedure's row order decides which version
            // counts as the last.
            return DataAccessDapper.SelectList<AppVersion>(true, Procedures.solranex_AppVersionSelectLast.ToString(), p).ToList().FirstOrDefault();
        }

        public static AppVersion GetAppVersionByVersion(string versionNo, string themeName)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@AppVersion", versionNo);
            p.Add("@ThemeName", themeName);
            return DataAccessDapper.SelectList<AppVersion>(true, Procedures.solranex_AppVersionSelectByVersion.ToString(), p).ToList().FirstOrDefault();
        }
    }
}
