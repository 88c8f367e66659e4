using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Static helpers that read, save and delete ApprovalModuleAccess rows through stored
    /// procedures.
    /// </summary>
    public class ApprovalModuleAccessDBHelper
    {
        #region constants
        private static string Id = "@Id";
        private static string PipelineOperation = "@PipelineOperation";
        private static string UserId = "@UserId";
        #endregion
        /// <summary>
        /// This method retrieves the ApprovalModuleAccess entries by the user Id
        /// </summary>
        /// <param name="userId">user Id</param>
        public static List<ApprovalModuleAccess> GetApprovalModuleAccessByUserId(int userId)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("@UserId", userId);

            List<ApprovalModuleAccess> ret = DataAccessDapper.SelectList<ApprovalModuleAccess>(true, Procedures.solranex_ApprovalModuleAccessSelectByUserId.ToString(), parameter);
            return ret;
        }
        /// <summary>
        /// this method will delete the approval module records of a specific user
        /// </summary>
        /// <param name="userId">user Id</param>
        public static void DeleteApprovalModuleAccessByUserId(int userId)
        {
            // Both delete methods share one procedure. They differ only in which of @UserId and
            // @Id is null, so this call removes every row for the user.
            long? id = null;
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("@UserId", userId);
            parameter.Add("@Id", id);

            DataAccessDapper.ExecuteNoneQuery(false, Procedures.SOLRANEX_ApprovalModuleAccessDelete.ToString(), parameter);
        }
        /// <summary>
        /// this method will delete an approval module access project by Id
        /// </summary>
        public static void DeleteApprovalModuleAccessById(long id)
        {
            // @UserId is null here, so only the row with this Id is targeted.
            int? userId = null;
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("@UserId", userId);
            parameter.Add("@Id", id);

            DataAccessDapper.ExecuteNoneQuery(false, Procedures.SOLRANEX_ApprovalModuleAccessDelete.ToString(), parameter);
        }
        /// <summary>
        /// this method will save an approval module access object to the database
        /// </summary>
        /// <param name="entity">approval module access object which contains the required record to save</param>
        /// <returns>saved approval module access</returns>
        public static long SaveApprovalModuleAccess(ApprovalModuleAccess entity)
        {

            // A null entity returns -1 without a database call. An Id of 0 or below inserts; above
            // 0 updates.
            long id = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters parameter = WrapeObjectUpdate(entity);

                    // A null scalar converts to 0, and a DBNull scalar throws.
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.SOLRANEX_ApprovalModuleAccessUpdate.ToString(), parameter));
                }
                else
                {
                    DynamicParameters parameter = WrapeObjectInsert(entity);

                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.SOLRANEX_ApprovalModuleAccessInsert.ToString(), parameter));
                }
            }

            return id;
        }

        #region wrapper functions
        protected static DynamicParameters WrapeObjectUpdate(ApprovalModuleAccess objectModel)
        {
            DynamicParameters wrapeObject = new DynamicParameters();
            wrapeObject.Add(Id, objectModel.Id);

            wrapeObject.Add(PipelineOperation, objectModel.PipelineOperation);

            wrapeObject.Add(UserId, objectModel.UserId);
            return wrapeObject;
        }
        protected static DynamicParameters WrapeObjectInsert(ApprovalModuleAccess objectModel)
        {
            DynamicParameters wrapeObject = new DynamicParameters();

            wrapeObject.Add(PipelineOperation, objectModel.PipelineOperation);

            wrapeObject.Add(UserId, objectModel.UserId);
            return wrapeObject;
        }
        #endregion


    }
}
