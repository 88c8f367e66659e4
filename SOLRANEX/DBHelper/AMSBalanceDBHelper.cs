using System;
using System.Collections.Generic;
using Dapper;
using Common.Constants;
using Common.DbPropertyLayer;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class AMSBalanceDBHelper
    {
        /// <summary>
        /// This method Get an AMS Balance by merchant id.
        /// </summary>
        /// <param name="merchantRefID">merchantRefID - The id of merchant.</param>
        /// <returns>Return a AMS balance object by passing merchant actual codeid.</returns>
        public static AMSBalance GetMerchantAMSBalance(long merchantRefID)
        {
            // A call with only the merchant id binds to this overload, not the list one below,
            // because C# prefers the candidate that needs no default argument. ParentId goes as
            // null and only one row is read.
            var p = new DynamicParameters();
            p.Add(MerchantRefID, merchantRefID);
            p.Add("@ParentId", null);
            return DataAccessDapper.SelectSingleObject<AMSBalance>(true,  Procedures.solranex_AMSBalanceSelectByMerchantRefId.ToString(), p);            
        }

        /// <summary>
        /// This method Get an AMS Balance by merchant id.
        /// </summary>
        /// <param name="merchantRefID">merchantRefID - The id of merchant.</param>
        /// <param name="parentId">parentId - For Currancy Transfer to Get ParentId is used to get childdata account AMSBalanceId.</param>
        /// <returns>Return a AMS balance object by passing merchant actual codeid.</returns>
        public static List<AMSBalance> GetMerchantAMSBalance(long merchantRefID,long? parentId = null)
        {
            // With parentId null this sends the same parameters as the single-row overload; only
            // the shape of the result differs.
            var p = new DynamicParameters();
            p.Add(MerchantRefID, merchantRefID);
            p.Add("@ParentId", parentId);
            return DataAccessDapper.SelectList<AMSBalance>(true, Procedures.solranex_AMSBalanceSelectByMerchantRefId.ToString(), p);
        }
        
        /// <summary>
        /// Save an AMS Balance.
        /// </summary>
        /// <param name="entity">entity - The AMS balance model.</param>
        /// <returns>Return the saved row Identity.</returns>
        public static long SaveAMSBalance(AMSBalance entity, long? trxnNetAmount)
        {
            // -1 means nothing was saved because entity was null.
            long result = -1;
            if (entity != null)
            {
                // A positive AMSBalanceId means an existing row, which is updated; otherwise a new
                // row is inserted.
                if (entity.AMSBalanceId > 0)
                {
                    // The update sends Balance 0 with the movement as TrxnNetAmount. The caller's
                    // entity is left holding Balance 0 after the call.
                    entity.Balance = 0;
                    var p = WrapeObjectUpdate(entity, trxnNetAmount);
                    result = Convert.ToInt64(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AMSBalanceUpdate.ToString(), p));
                }
                else
                {
                    var p = WrapeObjectInsert(entity);
                    result = Convert.ToInt64(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AMSBalanceInsert.ToString(), p));
                }
            }

            return result;
        }

        /// <summary>
        /// This method updates the balance of merchant in AMSBalance
        /// </summary>
        /// <param name="entity">entity - The AMS balance model.</param>
        /// <returns>Return the updated row Identity.</returns>
        public static long UpdateBalance(AMSBalance entity)
        {
            // Unlike SaveAMSBalance, the entity's own Balance goes through unchanged, with a net
            // amount of 0 and IsMigrate set.
            var p = WrapeObjectUpdate(entity, 0, true);
            return Convert.ToInt64(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AMSBalanceUpdate.ToString(), p));
        }

        /// <summary>
        /// Runs solranex_UpdateAMSBalanceList for the batch and returns the rows the procedure
        /// selects.
        /// </summary>
        public static List<AMSBalance> UpdateAMSBalanceListByBatchId(long BatchID)
        {
            var p = new DynamicParameters();
            p.Add("@BatchID", BatchID);
            return DataAccessDapper.SelectList<AMSBalance>(true, Procedures.solranex_UpdateAMSBalanceList.ToString(), p);
        }

        /// <summary>
        /// This method wrapes the AMS balance entity properties to dynamic parameter object for updation.
        /// </summary>
        /// <param name="objectModel">objectModel - The AMS balance model.</param>
        /// <returns>Return dynamic parameters for updation.</returns>
        private static DynamicParameters WrapeObjectUpdate(AMSBalance objectModel, long? trxnNetAmount, bool isMigrate = false)
        {
            var parameters = new DynamicParameters();
            // A null net amount is sent as 0, so the procedure always gets a number.
            parameters.Add(TrxnNetAmount, trxnNetAmount != null ? trxnNetAmount : 0);
            // Server local time from DateTime.Now, not UTC.
            parameters.Add(LastUpdateDate, DateTime.Now);
            parameters.Add(MerchantRefID, objectModel.MerchantRefID);
            parameters.Add(MaxBalanceLimit, objectModel.MaxBalanceLimit);
            parameters.Add(Balance, objectModel.Balance);
            // Only UpdateBalance sets IsMigrate; SaveAMSBalance leaves it false.
            parameters.Add(IsMigrate, isMigrate);
            return parameters;
        }

        /// <summary>
        /// This method wrapes the AMS balance entity properties to dynamic parameter object for insert.
        /// </summary>
        /// <param name="objectModel">objectModel - The AMS balance model.</param>
        /// <returns>Return dynamic parameters for insert.</returns>
        private static DynamicParameters WrapeObjectInsert(AMSBalance objectModel)
        {
            // Insert sends no TrxnNetAmount or IsMigrate: the row starts from the entity's own
            // Balance.
            var parameters = new DynamicParameters();
            parameters.Add(Balance, objectModel.Balance);
            parameters.Add(LastUpdateDate, DateTime.Now);
            parameters.Add(MerchantRefID, objectModel.MerchantRefID);
            parameters.Add(MaxBalanceLimit, objectModel.MaxBalanceLimit);
            return parameters;
        }

        #region:Params:
        /// <summary>
        /// Parameter names shared by both wrappers; each must match the stored procedure's
        /// parameter name exactly.
        /// </summary>
        static string AMSBalanceId = "@AMSBalanceId";
        static string MerchantRefID = "@MerchantRefID";
        static string Balance = "@Balance";
        static string TrxnNetAmount = "@TrxnNetAmount";
        static string MaxBalanceLimit = "@MaxBalanceLimit";
        static string LastUpdateDate = "@LastUpdateDate";
        static string IsMigrate = "@IsMigrate";
            #endregion

    }
}
