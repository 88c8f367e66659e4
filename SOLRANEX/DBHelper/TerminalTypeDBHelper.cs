/*
 * Looks up terminal types through one select procedure, varying which of @Id and @TypeName carries
 * a value. Every method passes the @InvetoryAllowed filter through unchanged, including when it is
 * null.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class TerminalTypeDBHelper
    {
        static string Id = "@Id";
        static string TypeName = "@TypeName";
        static string TerminalTemplate_Id = "@TerminalTemplate_Id";
        public static TerminalType GetTerminalType(long id,bool? invetoryAllowed)
        {
            string typeName = null;
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            param.Add("@TypeName", typeName);
            param.Add("@InvetoryAllowed", invetoryAllowed);
            return DataAccessDapper.SelectSingleObject<TerminalType>(true, Procedures.solranex_TerminalTypeSelect.ToString(), param);
        }

        public static TerminalType GetTerminalType(string typeName, bool? invetoryAllowed)
        {
            int? id = null;
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            param.Add("@TypeName", typeName);
            param.Add("@InvetoryAllowed", invetoryAllowed);
            return DataAccessDapper.SelectSingleObject<TerminalType>(true, Procedures.solranex_TerminalTypeSelect.ToString(), param);
        }

        public static List<TerminalType> GetAllTerminalTypes(bool? invetoryAllowed)
        {
            int? id = null;
            // This variable is declared int? rather than string, but because it is null it sends
            // the same null @TypeName as the lookup overloads, so the list call leaves both @Id
            // and @TypeName empty.
            int? typeName = null;
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            param.Add("@TypeName", typeName);
            param.Add("@InvetoryAllowed", invetoryAllowed);
            return DataAccessDapper.SelectList<TerminalType>(true, Procedures.solranex_TerminalTypeSelect.ToString(), param);
        }
    }
}
