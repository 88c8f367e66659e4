/*
 * Lists merchant request types and saves one through Dapper-bound stored procedures. The Save
 * method chooses update or insert from the entity's Id. The private wrappers turn the entity into
 * a DynamicParameters bag using the static name fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;


namespace SOLRANEX.DBHelper
{
    public class MerchantRequestTypesDBHelper
    {

        #region Property Name Characters
        /// <summary>
        /// Wrapper parameter names; they must match the update and insert procedures' parameters.
        /// </summary>
        static string Id = "@Id";
        static string RequestName = "@RequestName";
        #endregion

        public static List<MerchantRequestType> GetAllMerchantRequestTypes()
        {
            DynamicParameters p = new DynamicParameters();
            // This local hides the static Id field, so "@Id" is bound to null and the select
            // procedure is called without an id.
            int? Id = null;

            p.Add("@Id", Id);
            return DataAccessDapper.SelectList<MerchantRequestType>(true, Procedures.solranex_MerchantRequestTypesSelect.ToString(), p);
        }
        public static long SaveMerchantRequestType(MerchantRequestType entity)
        {
            long result = -1;
            if (entity != null)
            {
                // Id 3 updates row 3; an Id of 0 or less inserts.
                if (entity.Id > 0)
                {
                    DynamicParameters objDynamicParameters;
                    objDynamicParameters = WrapeObjectUpdate(entity);
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantRequestTypesUpdate.ToString(), objDynamicParameters));
                }
                else
                {
                    DynamicParameters objDynamicParameters;
                    objDynamicParameters = WrapeObjectInsert(entity);
                    // Returns the procedure's scalar as long; a null entity skips both branches
                    // and yields -1.
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantRequestTypesInsert.ToString(), objDynamicParameters));

                }
            }
            return result;
        }
        #region "wrapper functions"
        static DynamicParameters WrapeObjectUpdate(MerchantRequestType objectModel)
        {
            DynamicParameters objDynamicParameters = new DynamicParameters();
            objDynamicParameters.Add(Id, objectModel.Id);
            objDynamicParameters.Add(RequestName, objectModel.RequestName);

            return objDynamicParameters;
        }



        /// <summary>
        /// Only the name is sent; the insert procedure receives no id.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(MerchantRequestType objectModel)
        {
            DynamicParameters objDynamicParameters = new DynamicParameters();
            objDynamicParameters.Add(RequestName, objectModel.RequestName);

            return objDynamicParameters;
        }
        #endregion

    }
}
