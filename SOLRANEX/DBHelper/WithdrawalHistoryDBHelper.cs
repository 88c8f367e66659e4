/*
 * Writes withdrawal header and detail rows and pages through them with stored procedures. A caller
 * saves the header first and then passes the id it returns to SaveWithdrawalHistoryDetail once per
 * merchant, because each detail row carries @WithdrawalHistoryId. The two searches pass their
 * paging values and filters straight through and return lists.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// The withdrawals an aggregator makes from its merchants' balances (AggMerchantWithdrawal) and their search.
    /// </summary>
    public class WithdrawalHistoryDBHelper
    {
        /// <summary>
        /// userId is nullable and is sent as null when absent; the returned scalar is converted to
        /// long and becomes the header id.
        /// </summary>
        public static long SaveWithdrawalHistory(long aggregatorId, decimal amount, int merchantsCount, int? userId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@AggregatorId", aggregatorId);
            p.Add("@Amount", amount);
            p.Add("@MerchantsCount", merchantsCount);
            p.Add("@UserId", userId);
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AggWithdrawalHistoryInsert, p));
        }

        /// <summary>
        /// withdrawalHistoryId should be an id returned by SaveWithdrawalHistory, which links this
        /// merchant's amount to that header.
        /// </summary>
        public static long SaveWithdrawalHistoryDetail(long withdrawalHistoryId, long merchantRefId, decimal amount, long amsId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@WithdrawalHistoryId", withdrawalHistoryId);
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@Amount", amount);
            p.Add("@AMSId", amsId);
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AggWithdrawalHistoryDetailsInsert, p));
        }

        public static List<WithdrawalHistorySearch> SearchWithdrawalHistory(SearchWithdrawalHistoryReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@AggregatorId", request.AggregatorId);
            // The start and end dates go out under lower-case parameter names that match the
            // request's property names.
            p.Add("@startDate", request.startDate);
            p.Add("@endDate", request.endDate);
            return DataAccessDapper.SelectList<WithdrawalHistorySearch>(true, Procedures.solranex_AggWithdrawalHistorySearch, p);
        }

        /// <summary>
        /// Returns one page of detail rows, filtered by the withdrawal id and merchant ref id in
        /// whatever way the procedure applies them.
        /// </summary>
        public static List<WithdrawalHistoryDetailsSearch> SearchWithdrawalHistoryDetails(SearchWithdrawalHistoryDetailsReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@WithdrawalHistoryId", request.WithdrawalHistoryId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            return DataAccessDapper.SelectList<WithdrawalHistoryDetailsSearch>(true, Procedures.solranex_AggWithdrawalHistoryDetailsSearch, p);
        }
    }
}
