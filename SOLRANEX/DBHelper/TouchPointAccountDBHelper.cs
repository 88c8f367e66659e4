/*
 * Reads and saves touch point accounts, which here carry a sub-merchant id and name, through
 * stored procedures called via DataAccessDapper. SaveTouchPointAccount sends a positive Id to the
 * update procedure with all three values. Any other Id goes to insert without Id. It returns the
 * procedure's scalar converted to a long.
 */
#region Using Directives

using System;
using Common.DbPropertyLayer;
using Common.Exceptions;
using SOLRANEX.Data;
using Dapper;


using Common.Constants;
#endregion


namespace SOLRANEX.DBHelper
{
    #region TouchPointAccount Helper
    public class TouchPointAccountDBHelper
    {
        /// <summary>
        /// Parameter names that must match the select, insert and update procedures.
        /// </summary>
        static string Id = "@Id";
        static string SubMerchantId = "@SubMerchantId";
        static string SubMerchantName = "@SubMerchantName";

        /// <param name="id">Id</param>
        public static TouchPointAccount GetTouchPointAccount(long id)
        {
                var p = new DynamicParameters();
                p.Add(Id, id);
                return DataAccessDapper.SelectSingleObject<TouchPointAccount>(true, Procedures.solranex_TouchPointAccountSelect.ToString(), p);
        }


        /// <summary>
        /// Method for inserting new TouchPointAccount or updating the existing
        /// </summary>
        /// <param name="entity">Current TouchPointAccount entity</param>
        public static long SaveTouchPointAccount(TouchPointAccount entity)
        {
            // Stays -1 for a null entity, in which case no procedure runs.
            long returnVal = -1;
            if (entity != null)
            {
                // Id = 0 on a new account takes the insert branch; Id = 5 sends @Id = 5 to the
                // update procedure.
                if (entity.Id > 0)
                {
                    var spParams=WrapeObjectUpdate(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TouchPointAccountUpdate.ToString(), spParams));
                }
                else
                {
                    var spParams=WrapeObjectInsert(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TouchPointAccountInsert.ToString(), spParams));
                }

            }

            return returnVal;
        }

        private static DynamicParameters WrapeObjectUpdate(TouchPointAccount objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(SubMerchantId, objectModel.SubMerchantId);
            parameters.Add(SubMerchantName, objectModel.SubMerchantName);
            return parameters;
        }
        /// <summary>
        /// Id is left out because this branch runs only when Id is not positive.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(TouchPointAccount objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(SubMerchantId, objectModel.SubMerchantId);
            parameters.Add(SubMerchantName, objectModel.SubMerchantName);
            return parameters;
        }
    }
    #endregion
}
