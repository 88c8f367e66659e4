/*
 * Reads and saves a merchant's data row through stored procedures, reading by the merchant's
 * reference id. Saving uses the update procedure when the entity already has a positive Id and the
 * insert procedure otherwise, and returns that procedure's scalar as a long.
 */
using Dapper;
using SOLRANEX.Data;
using System;
using Common.DbPropertyLayer;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class MerchantDataDBHelper
    {
        #region Parameter Constants
        /// <summary>
        /// Names of the stored-procedure parameters; each must match the name the procedure
        /// declares.
        /// </summary>
        static string Id = "@Id";
        static string MerchantRefId = "@MerchantRefId";
        static string IsLocked = "@IsLocked";
        #endregion

        public static MerchantData GetMerchantDataByMerchantRefId(long merchantRefId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(MerchantRefId, merchantRefId);
            return DataAccessDapper.SelectSingleObject<MerchantData>(true, Procedures.solranex_MerchantDataSelectByMerchantRefId.ToString(), parameters);
        }

        public static long SaveMerchantData(MerchantData entity)
        {
            // A null entity returns -1 and no procedure runs.
            long result = -1;
            if (entity != null)
            {
                var parameters = new DynamicParameters();
                parameters.Add(MerchantRefId, entity.MerchantRefId);
                parameters.Add(IsLocked, entity.IsLocked);
                if (entity.Id > 0)
                {
                    // Only the update sends @Id; an Id of 0 or below falls to the insert, which
                    // gets no @Id.
                    parameters.Add(Id, entity.Id);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantDataUpdate.ToString(), parameters));
                }
                else
                {
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantDataInsert.ToString(), parameters));
                }
            }
            return result;
        }
    }
}
