/*
 * Reads, deletes and saves aggregator account records by putting the inputs into Dapper
 * DynamicParameters and handing them to DataAccessDapper along with a name taken from Procedures.
 * When saving, the entity's Id decides whether the update or the insert procedure is used. Two
 * private builders turn the entity into parameters. Both builders read the same static
 * parameter-name fields, so the update and insert paths bind identical names. Every public method
 * is static and keeps no state, so the methods can be called in any order.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using System;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class AggregatorAccountDBHelper
    {

        #region GetAggregatorAccount
        public static AggregatorAccount GetAggregatorAccount(long id)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<AggregatorAccount>(true, Procedures.solranex_AggregatorAccountSelect.ToString(), spParams);
        }
        #endregion

        #region DeleteAggregatorAccount

        /// <summary>
        /// Returns the boolean that ExecuteNoneQuery gives for the delete procedure;
        /// DataAccessDapper decides what true or false means.
        /// </summary>
        public static bool DeleteAggregatorAccount(long id)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@Id", id);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_AggregatorAccountDelete.ToString(), spParams);
        }
        #endregion

        #region SaveAggregatorAccount
        /// <summary>
        /// Returns the procedure's scalar result converted to a long, or -1 when entity is null, in
        /// which case nothing is sent to the database.
        /// </summary>
        public static long SaveAggregatorAccount(AggregatorAccount entity)
        {
            long id = -1;
            if (!(entity is null))
            {
                // An Id above zero, for example 5, takes the update path, which includes @Id. An
                // Id of 0 or any negative value takes the insert path, which sends no @Id.
                if (entity.Id > 0)
                {
                    DynamicParameters spParams = WrapeObjectUpdate(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AggregatorAccountUpdate.ToString(), spParams));
                }
                else
                {
                    DynamicParameters spParams = WrapeObjectInsert(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AggregatorAccountInsert.ToString(), spParams));
                }
            }
            return id;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// These parameter names are shared by both builders, so renaming one changes the name
        /// bound on both the update and the insert call.
        /// </summary>
        private static string Id = "@Id";
        private static string ContractRefNum = "@ContractRefNum";
        private static string ContractDate = "@ContractDate";
        private static string Currency = "@Currency";
        private static string MerchantServiceFee = "@MerchantServiceFee";
        private static string TransactionFeePOS = "@TransactionFeePOS";
        private static string TransactionFeeECommerce = "@TransactionFeeECommerce";
        private static string AggregatorTypeId = "@AggregatorTypeId";

        private static DynamicParameters WrapeObjectUpdate(AggregatorAccount objectModel)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add(Id, objectModel.Id);
            spParams.Add(ContractRefNum, objectModel.ContractRefNum);
            spParams.Add(ContractDate, objectModel.ContractDate);
            spParams.Add(Currency, objectModel.Currency);
            spParams.Add(MerchantServiceFee, objectModel.MerchantServiceFee);
            spParams.Add(TransactionFeePOS, objectModel.TransactionFeePOS);
            spParams.Add(TransactionFeeECommerce, objectModel.TransactionFeeECommerce);
            spParams.Add(AggregatorTypeId, objectModel.AggregatorTypeId);
            return spParams;
        }
        private static DynamicParameters WrapeObjectInsert(AggregatorAccount objectModel)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add(ContractRefNum, objectModel.ContractRefNum);
            spParams.Add(ContractDate, objectModel.ContractDate);
            spParams.Add(Currency, objectModel.Currency);
            spParams.Add(MerchantServiceFee, objectModel.MerchantServiceFee);
            spParams.Add(TransactionFeePOS, objectModel.TransactionFeePOS);
            spParams.Add(TransactionFeeECommerce, objectModel.TransactionFeeECommerce);
            spParams.Add(AggregatorTypeId, objectModel.AggregatorTypeId);
            return spParams;
        }
        #endregion
    }


}
