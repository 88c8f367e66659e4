/*
 * Reads, saves and reports merchant settlements through stored procedures. A settlement is fetched
 * by its id and saved by an insert or update chosen on its Id. The report passes a request's bank,
 * merchant, period and settlement type straight to its procedure.
 */
using System;
using Dapper;
using SOLRANEX.Data;
using Common.DbPropertyLayer;
using Common.Constants;
using Common.Message.TransactionMessages;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class MerchantSettlementDBHelper
    {
        #region Parameter Constants
        static string Id = "@Id";
        #endregion

        public static MerchantSettlement GetMerchantSettlement(long id)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<MerchantSettlement>(true, Procedures.solranex_MerchantSettlementSelect.ToString(), parameters);
        }
        /// <summary>Inserts a merchant's settlement account (Id 0) or updates it; returns its id.</summary>
        public static long SaveMerchantSettlement(MerchantSettlement entity)
        {
            // Every public property of the entity becomes a parameter of its own name, Id
            // included, so both procedures receive the same set; entity must not be null, since
            // entity.Id is read without a check.
            var parameters = new DynamicParameters(entity);
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, entity.Id > 0
                ? Procedures.solranex_MerchantSettlementUpdate : Procedures.solranex_MerchantSettlementInsert, parameters));
        }

        /// <summary>The settlement report of the request's bank (or merchant) and period, per merchant and transaction type.</summary>
        public static List<TransctionTotalAmount> GetMerchantSettlementReport(FetchMerchantSettlementReq request)
        {
            // Each request field is passed as given, with no defaulting here, and a null request
            // throws before the call.
            var parameters = new DynamicParameters();
            parameters.Add("@BankId", request.BankId);
            parameters.Add("@MerchantRefId", request.MerchantRefId);
            parameters.Add("@DateFrom", request.DateFrom);
            parameters.Add("@DateTo", request.DateTo);
            parameters.Add("@SettlementType", request.SettlementType);
            return DataAccessDapper.SelectList<TransctionTotalAmount>(false, Procedures.solranex_MerchantSettlementReport, parameters);
        }
    }
}
