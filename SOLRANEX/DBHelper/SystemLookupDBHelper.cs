/*
 * Maps a SystemLookUp entity onto Dapper parameters for its stored procedures. The update set
 * holds ID, Name and Value, and the insert set holds only Name and Value.
 */
using Dapper;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using SOLRANEX.Data;
using Common.Exceptions;

namespace SOLRANEX.DBHelper
{
    public class SystemLookupDBHelper
    {
        #region Constants

        private static string ID = "@ID";
        private static string Name = "@Name";
        private static string Value = "@Value";
        #endregion

       

        #region [WrapeObject]


        private static DynamicParameters WrapeObjectUpdate(SystemLookUp objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(ID, objectModel.Id);
            param.Add(Name, objectModel.Name);
            param.Add(Value, objectModel.Value);
            return param;
        }

        private static DynamicParameters WrapeObjectInsert(SystemLookUp objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Name, objectModel.Name);
            param.Add(Value, objectModel.Value);
            return param;
        }

        #endregion
    }
}
