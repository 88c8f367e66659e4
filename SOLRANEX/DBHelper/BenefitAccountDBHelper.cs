/*
 * Reads and saves Benefit account settings (TranportalID, ResourceKey, IV, URL, Password) through
 * stored procedures. A row can be fetched by its own id or by a merchant id. Saving sends the
 * entity to the update or insert procedure by its Id, and a private wrapper builds the parameter
 * set for each path.
 */
using Common.Constants;
using SOLRANEX.Data;
using System;
using Dapper;
using System.Data.SqlClient;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public class BenefitAccountDBHelper
    {
        private static string Id = "@Id";
        private static string TranportalID = "@TranportalID";
        private static string ResourceKey = "@ResourceKey";
        private static string URL = "@URL";
        private static string Password = "@Password";
        private static string IV = "@IV";

        public static BenefitAccount GetBenefitAccount(Int64 id)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<BenefitAccount>(true, Procedures.solranex_BenefitAccountSelect.ToString(), param);
        }

        public static BenefitAccount GetBenefitAccountByMerchantID(decimal merchantID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@MerchantID", merchantID);
            return DataAccessDapper.SelectSingleObject<BenefitAccount>(true, Procedures.solranex_BenefitAccountSelectByMerchantID.ToString(), param);
        }

        /// <summary>
        /// Returns -1 for a null entity, otherwise the procedure's scalar converted by
        /// Convert.ToInt32, which throws OverflowException if the value is outside the int range.
        /// An entity with Id 5 takes the update path with all six fields; Id 0 inserts the five
        /// fields without Id.
        /// </summary>
        public static int SaveBenefitAccount(BenefitAccount entity)
        {
            int returnId = -1;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters wrapper = WrapeObjectUpdate(entity);
                    returnId = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BenefitAccountUpdate.ToString(), wrapper));
                }
                else
                {
                    DynamicParameters wrapper = WrapeObjectInsert(entity);
                    returnId = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BenefitAccountInsert.ToString(), wrapper));
                }
            }

            return returnId;
        }

        private static DynamicParameters WrapeObjectUpdate(BenefitAccount objectModel)
        {
            var wrapper = new DynamicParameters();
            wrapper.Add(Id, objectModel.Id);
            wrapper.Add(TranportalID, objectModel.TranportalID);
            wrapper.Add(ResourceKey, objectModel.ResourceKey);
            // IV comes before URL and Password here and in the insert wrapper; the order is
            // harmless because Dapper binds stored procedure parameters by name.
            wrapper.Add(IV, objectModel.IV);
            wrapper.Add(URL, objectModel.URL);
            wrapper.Add(Password, objectModel.Password);
            return wrapper;
        }

        private static DynamicParameters WrapeObjectInsert(BenefitAccount objectModel)
        {
            var wrapper = new DynamicParameters();
            wrapper.Add(TranportalID, objectModel.TranportalID);
            wrapper.Add(ResourceKey, objectModel.ResourceKey);
            wrapper.Add(IV, objectModel.IV);
            wrapper.Add(URL, objectModel.URL);
            wrapper.Add(Password, objectModel.Password);
            return wrapper;
        }
    }
}
