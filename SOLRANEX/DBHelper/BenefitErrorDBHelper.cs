/*
 * Stores and reads Benefit error records through stored procedures. Saving only inserts, so there
 * is no Id check and no update wrapper. Reading looks up a record by its Guid id.
 */
using Common.Constants;
using SOLRANEX.Data;
using Dapper;
using System;
using System.Data.SqlClient;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public class BenefitErrorDBHelper
    {
        private static string Id = "@Id";
        private static string PaymentId = "@PaymentId";
        private static string Error = "@Error";


        public static BenefitError GetBenefitError(Guid id)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<BenefitError>(true, Procedures.solranex_SelectBenefitError.ToString(), param);
        }

        /// <summary>
        /// Returns -1 for a null entity, otherwise the insert procedure's scalar as Int64.
        /// </summary>
        public static Int64 SaveBenefitError(BenefitError entity)
        {
            Int64 returnId = -1;

            if (entity != null)
            {
                DynamicParameters wrapper = WrapeObjectInsert(entity);
                returnId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BenefitErrorInsert.ToString(), wrapper));
            }

            return returnId;
        }

        private static DynamicParameters WrapeObjectInsert(BenefitError objectModel)
        {
            var wrapper = new DynamicParameters();
            // The insert sends the entity's own Id, the same key GetBenefitError looks up by.
            wrapper.Add(Id, objectModel.Id);
            wrapper.Add(PaymentId, objectModel.PaymentId);
            wrapper.Add(Error, objectModel.Error);
            return wrapper;
        }
    }
}
