/*
 * Maps a SupportTicketCreatorType onto Dapper parameters for its stored procedures: the update set
 * carries Id and Name, and the insert set carries Name only.
 */
using Dapper;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using SOLRANEX.Data;
using Common.Exceptions;

namespace SOLRANEX.DBHelper
{
    public class SupportTicketCreatorTypesDBHelper
    {
        #region Constants


        /// <summary>
        /// Parameter names used by both WrapeObject methods below.
        /// </summary>
        private static string Id = "@Id";
        private static string Name = "@Name";


        #endregion

       

        #region [WrapeObject]


        private static DynamicParameters WrapeObjectUpdate(SupportTicketCreatorType objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, objectModel.Id);
            param.Add(Name, objectModel.Name);
            return param;
        }

        /// <summary>
        /// Differs from the update set only by leaving out Id.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(SupportTicketCreatorType objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Name, objectModel.Name);
            return param;
        }

        #endregion
    }
}
