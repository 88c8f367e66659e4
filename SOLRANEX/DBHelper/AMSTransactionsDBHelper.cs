/*
 * Reads and writes balance movements through stored procedures called with Dapper: an upsert that
 * hands back the row id, a lookup by transaction id, a paged search for the Portal and
 * per-merchant withdrawable balances. Every method fills DynamicParameters and passes a procedure
 * name to DataAccessDapper, which runs the procedure and maps the rows to the result type.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using Common.Message.TransactionMessages;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class AMSTransactionsDBHelper
    {
        /// <summary>
        /// The parameter name used by the transaction-id lookup.
        /// </summary>
        public static string TxnId = "@TxnId";

        /// <summary>Inserts a balance movement (Id 0) or updates it; returns its id.</summary>
        public static long SaveAMSTransaction(AMSTransactions entity)
        {
            // A null entity is reported as -1, and nothing is written.
            if (entity == null)
            {
                return -1;
            }

            // A positive Id means the row exists: the update runs and the same Id comes back.
            if (entity.Id > 0)
            {
                // DynamicParameters(entity) turns each public property of the entity into a
                // parameter of the same name, so the procedure receives the whole object.
                DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_AMSTransactionUpdate.ToString(), new DynamicParameters(entity));
                return entity.Id;
            }

            // Otherwise the insert procedure returns the new id as a scalar. It is written back to
            // entity.Id, so saving the same object again takes the update branch instead of
            // inserting a second row.
            entity.Id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AMSTransactionInsert.ToString(), new DynamicParameters(entity)));
            return entity.Id;
        }

        /// <summary>The (first) balance movement of a transaction.</summary>
        public static AMSTransactions GetAMSTransactionByTxnId(long? txnId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(TxnId, txnId);
            return DataAccessDapper.SelectSingleObject<AMSTransactions>(false, Procedures.solranex_AMSTransactionSelectByTxnId.ToString(), parameters);
        }

        /// <summary>A page of the balance movements of the Portal's AMS search, each row carrying the count and totals of all of them.</summary>
        public static List<AMSTransactionSearch> SearchAMSTransactions(SearchAMSTransactionReq request)
        {
            // DisplayStart and DisplayLength select the page. The other filters are passed as
            // given, nulls included, and the procedure decides how each one matches.
            var parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@BankId", request.BankId);
            parameters.Add("@MerchantRefId", request.MerchantRefID);
            parameters.Add("@SelectedMerchantRefId", request.SelectedMerchantRefId);
            parameters.Add("@ParentId", request.ParentId);
            parameters.Add("@AggregatorId", request.AggregatorId);
            parameters.Add("@StartDate", request.startDate);
            parameters.Add("@EndDate", request.endDate);
            parameters.Add("@TrxnId", request.TrxnID);
            parameters.Add("@TransactionTypeId", request.TransactionTypeId);
            parameters.Add("@TypeId", request.TypeId);
            parameters.Add("@URN", request.URN);
            return DataAccessDapper.SelectList<AMSTransactionSearch>(false, Procedures.solranex_AMSTransactionSearch, parameters);
        }

        /// <summary>What each merchant of the bank (or the one given) may withdraw, in minor units.</summary>
        public static List<MerchantAMSBalance> GetMerchantsAvailableWithdrawalBalance(long bankId, long? merchantRefId = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@BankId", bankId);
            // merchantRefId defaults to null when it is omitted and is sent as null.
            parameters.Add("@MerchantRefId", merchantRefId);
            return DataAccessDapper.SelectList<MerchantAMSBalance>(false, Procedures.solranex_MerchantsAvailableWithdrawalBalance, parameters);
        }
    }
}
