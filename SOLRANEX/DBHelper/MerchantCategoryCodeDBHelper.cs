/*
 * Reads and writes merchant category code rows through stored procedures run by DataAccessDapper,
 * with each argument bound by name in a Dapper DynamicParameters bag. The select procedure serves
 * two lookups: it gets a concrete @Id for one row and a null @Id for the list.
 * SaveMerchantCategoryCode picks the update or insert procedure from the entity's Id. It builds
 * that procedure's arguments through the private wrappers, which read the static name fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class MerchantCategoryCodeDBHelper
    {
        #region Property Name Characters
        /// <summary>
        /// Parameter names shared by both wrappers; each must match a procedure parameter, @ prefix
        /// included.
        /// </summary>
        static string Id = "@Id";
        static string CatName = "@CatName";
        #endregion
        public static MerchantCategoryCode GetMerchantCategoryCode(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);


            var objectModel = DataAccessDapper.SelectSingleObject<MerchantCategoryCode>(true, Procedures.solranex_MerchantCategoryCodeSelect.ToString(), p);
            return (objectModel);
        }


        public static List<MerchantCategoryCode> GetAllMerchantCategoryCodes()
        {
            // This local hides the static field of the same name, so the next line binds a null
            // int? under the literal "@Id", not the field's string.
            int? Id = null;
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", Id);

            return DataAccessDapper.SelectList<MerchantCategoryCode>(true, Procedures.solranex_MerchantCategoryCodeSelect.ToString(), p);
        }

        public static long SaveMerchantCategoryCode(MerchantCategoryCode entity)
        {
            long result = -1;
            if (entity != null)
            {
                // An Id of zero or below, such as a new entity's default 0, goes to insert; Id 7
                // goes to update.
                if (entity.Id > 0)
                {
                    DynamicParameters objDynamicParameters;
                    objDynamicParameters = WrapeObjectUpdate(entity);
                    // The result is the procedure's scalar converted to long; -1 is left only when
                    // entity is null.
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantCategoryCodeUpdate.ToString(), objDynamicParameters));
                }
                else
                {
                    DynamicParameters objDynamicParameters;
                    objDynamicParameters = WrapeObjectInsert(entity);
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantCategoryCodeInsert.ToString(), objDynamicParameters));

                }
            }
            return result;
        }

        #region "wrapper functions"
        static DynamicParameters WrapeObjectUpdate(MerchantCategoryCode objectModel)
        {
            DynamicParameters objDynamicParameters = new DynamicParameters();
            objDynamicParameters.Add(Id, objectModel.Id);
            objDynamicParameters.Add(CatName, objectModel.CatName);

            return objDynamicParameters;
        }



        static DynamicParameters WrapeObjectInsert(MerchantCategoryCode objectModel)
        {
            DynamicParameters objDynamicParameters = new DynamicParameters();
            objDynamicParameters.Add(CatName, objectModel.CatName);

            return objDynamicParameters;
        }
        #endregion

    }
}
