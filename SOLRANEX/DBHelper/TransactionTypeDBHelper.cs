/*
 * Builds Dapper parameter sets for TransactionType stored procedure calls, naming parameters from
 * the two static fields. The update set carries @ID from Id and @DESCRIBTION from Description,
 * while the insert set carries only @DESCRIBTION and leaves the key out.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class TransactionTypeDBHelper
    {
        private static string ID = "@ID";
        private static string DESCRIBTION = "@DESCRIBTION";


        private static DynamicParameters WrapeObjectUpdate(Common.DbPropertyLayer.TransactionType objectModel)
        {
            var parm = new DynamicParameters();
            parm.Add(ID, objectModel.Id);
            parm.Add(DESCRIBTION, objectModel.Description);
            return parm;
        }

        private static DynamicParameters WrapeObjectInsert(Common.DbPropertyLayer.TransactionType objectModel)
        {
            var parm = new DynamicParameters();
            parm.Add(DESCRIBTION, objectModel.Description);
            return parm;
        }
    }
}
