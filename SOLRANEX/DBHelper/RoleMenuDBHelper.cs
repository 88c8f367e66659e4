/*
 * Builds Dapper parameter sets from a RoleMenu for update and for insert, using the private name
 * fields below. The update set adds Id to the three values that the insert set also carries.
 */
using Dapper;
using Common.DbPropertyLayer;
using Common.Constants;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class RoleMenuDBHelper
    {
        /// <summary>
        /// These strings must match the procedure's parameter names, since Dapper binds parameters
        /// by name.
        /// </summary>
        private static string Id = "@Id";
        private static string RoleId = "@RoleId";
        private static string MenuId = "@MenuId";
        private static string Order = "@Order";

        private static DynamicParameters WrapeObjectUpdate(RoleMenu objectModel)
        {
            var q = new DynamicParameters();
            q.Add(Id, objectModel.Id);
            q.Add(RoleId, objectModel.RoleId);
            q.Add(MenuId, objectModel.MenuId);
            q.Add(Order, objectModel.Order);
            return q;
        }

        private static DynamicParameters WrapeObjectInsert(RoleMenu objectModel)
        {
            var q = new DynamicParameters();
            q.Add(RoleId, objectModel.RoleId);
            q.Add(MenuId, objectModel.MenuId);
            q.Add(Order, objectModel.Order);
            return q;
        }
    }
}
