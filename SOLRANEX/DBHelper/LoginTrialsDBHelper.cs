/*
 * Checks for, reads and saves a per-user login-trial row through stored procedures. The existence
 * check and the single read call the same procedure with only @UserId. The check reports a bool
 * through CheckExists, and the read maps the row to LoginTrial. Saving chooses update or insert by
 * the entity's Id.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;


namespace SOLRANEX.DBHelper
{
    public class LoginTrialsDBHelper
    {
        private static string Id = "@Id", UserId = "@UserId", LastLoginDate = "@LastLoginDate",
         TrialCount = "@TrialCount";

        /// <summary>
        /// Inside this method and the next, UserId is the long argument, which hides the static
        /// field of the same name. For that reason the parameter name is written as a literal.
        /// </summary>
        public static bool CheckLoginTrialExists(long UserId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@UserId", UserId);
            return DataAccessDapper.CheckExists(true, Procedures.solranex_LoginTrialsSelectByUserId.ToString(), parameters);
        }

        public static LoginTrial GetLoginTrialByUserId(long UserId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@UserId", UserId);
            return DataAccessDapper.SelectSingleObject<LoginTrial>(true, Procedures.solranex_LoginTrialsSelectByUserId.ToString(), parameters);
        }

        /// <summary>
        /// Save LoginTrial entity
        /// </summary>
        /// <param name="entity"> modified LoginTrial entity, id = -1 for adding </param>
        /// <returns> index of added entity, -1 if nothing saved </returns>
        public static long SaveLoginTrial(LoginTrial entity)
        {
            // Returned untouched as -1 for a null entity, with no database call.
            var lastInsertId = -1L;
            if (entity != null)
            {
                // An Id of 5 updates, while 0 or -1 inserts. A null scalar from either procedure
                // becomes 0 through Convert.ToInt64.
                if (entity.Id > 0)
                {
                    var parameters = WrapeObjectUpdate(entity);
                    lastInsertId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_LoginTrialsUpdate.ToString(), parameters));
                }
                else
                {
                    var parameters = WrapeObjectInsert(entity);
                    lastInsertId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_LoginTrialsInsert.ToString(), parameters));
                }
            }

            return lastInsertId;
        }

        /// <summary>
        /// for updating
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(LoginTrial objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(UserId, objectModel.UserId);
            parameters.Add(LastLoginDate, objectModel.LastLoginDate);
            parameters.Add(TrialCount, objectModel.TrialCount);
            return parameters;
        }

        /// <summary>
        /// for inserting
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(LoginTrial objectModel)
        {
            // Omits @Id, which the insert procedure does not receive.
            var parameters = new DynamicParameters();
            parameters.Add(UserId, objectModel.UserId);
            parameters.Add(LastLoginDate, objectModel.LastLoginDate);
            parameters.Add(TrialCount, objectModel.TrialCount);
            return parameters;
        }
    }
}
