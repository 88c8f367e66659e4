/*
 * Reads, counts, pages and saves merchants, and picks free merchant ids, each call wrapping one
 * stored procedure. Merchants are looked up by reference id, by merchant id, by bank for the
 * commission merchant, or by terminal node. Saving passes the whole Merchant object as Dapper's
 * parameter template. After an insert, it writes the new reference id back onto that object.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class MerchantDBHelper
    {
        /// <summary>
        /// These names are public and static, so any code can read them, and a change here alters
        /// every call that uses them.
        /// </summary>
        public static string MerchantRefId = "@MerchantRefId";
        public static string MerchantId = "@MerchantId";
        public static string WithDeleted = "@WithDeleted";
        public static string BankId = "@BankId";
        public static string NodeId = "@NodeId";
        public static string DateFrom = "@DateFrom";
        public static string DateTo = "@DateTo";
        public static string ActivityIsCount = "@ActivityIsCount";
        public static string ActivityTransactionThreshold = "@ActivityTransactionThreshold";

        /// <summary>A merchant by its reference id (withDeleted: also a deleted one).</summary>
        public static Merchant GetMerchant(long merchantRefId, bool withDeleted = false)
        {
            // merchantRefId is a long here, while SaveMerchant stores the reference id through
            // Convert.ToInt32 and returns it as an int.
            var parameters = new DynamicParameters();
            parameters.Add(MerchantRefId, merchantRefId);
            parameters.Add(WithDeleted, withDeleted);
            return DataAccessDapper.SelectSingleObject<Merchant>(false, Procedures.solranex_MerchantSelect.ToString(), parameters);
        }

        /// <summary>All merchants that are not deleted (the merchant cache).</summary>
        public static List<Merchant> GetAllMerchants()
        {
            // Takes no parameters; every row the procedure returns becomes a Merchant.
            return DataAccessDapper.SelectList<Merchant>(false, Procedures.solranex_MerchantSelectAll.ToString());
        }

        /// <summary>A merchant by its merchant id (the MID terminals and merchants send).</summary>
        public static Merchant GetMerchantByMerchantId(decimal merchantId, bool withDeleted = false)
        {
            // merchantId is a decimal, the same type GetNewMerchantId uses for its range and
            // result.
            var parameters = new DynamicParameters();
            parameters.Add(MerchantId, merchantId);
            parameters.Add(WithDeleted, withDeleted);
            return DataAccessDapper.SelectSingleObject<Merchant>(false, Procedures.solranex_MerchantSelectByMerchantId.ToString(), parameters);
        }

        /// <summary>The merchant that collects a bank's MoMo Pay commissions.</summary>
        public static Merchant GetBankCommissionMerchant(long bankId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(BankId, bankId);
            return DataAccessDapper.SelectSingleObject<Merchant>(false, Procedures.solranex_MerchantSelectBankCommissionMerchant.ToString(), parameters);
        }

        /// <summary>The merchants a terminal may transact for.</summary>
        public static List<Merchant> GetTerminalAllowedMerchants(int nodeId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(NodeId, nodeId);
            return DataAccessDapper.SelectList<Merchant>(false, Procedures.solranex_MerchantSelectTerminalAllowed.ToString(), parameters);
        }

        /// <summary>Inserts a merchant (MerchantRefId 0) or updates it; returns its reference id.</summary>
        public static int SaveMerchant(Merchant merchant)
        {
            // new DynamicParameters(merchant) uses the object as a template: Dapper turns its
            // public properties into parameters. Adding a property to Merchant therefore sends one
            // more parameter to both procedures. The update branch returns the id the object
            // already had, without reading a result.
            if (merchant.MerchantRefId > 0)
            {
                DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_MerchantUpdate.ToString(), new DynamicParameters(merchant));
                return merchant.MerchantRefId;
            }

            // The insert's scalar is written back onto the caller's object before it is returned.
            // For example, a Merchant with MerchantRefId 0 is inserted and the procedure returns
            // 57. The object now holds 57, so saving the same object again takes the update
            // branch.
            merchant.MerchantRefId = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantInsert.ToString(), new DynamicParameters(merchant)));
            return merchant.MerchantRefId;
        }

        /// <summary>Number of a bank's merchants that were active in the period (by count of transactions, or by amount, above the threshold).</summary>
        public static int GetActiveMerchantCount(long? bankId, DateTime dateFrom, DateTime dateTo, bool activityIsCount, decimal activityTransactionThreshold)
        {
            // bankId may be null and is sent as a database null. All five arguments go to the
            // procedure unchanged, and the result is its scalar as an int.
            var parameters = new DynamicParameters();
            parameters.Add(BankId, bankId);
            parameters.Add(DateFrom, dateFrom);
            parameters.Add(DateTo, dateTo);
            parameters.Add(ActivityIsCount, activityIsCount);
            parameters.Add(ActivityTransactionThreshold, activityTransactionThreshold);
            return Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantActiveCount.ToString(), parameters));
        }
        /// <summary>A page of the merchants the search names (TotalCount: all of them).</summary>
        public static List<SearchMerchantGrid> SearchMerchants(SearchMerchantReq request)
        {
            // Besides the paging and sort fields, every filter on the request is passed, including
            // BulkMerchantMasterId, TerminalNodeId, and the creation and update date ranges.
            var parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);
            parameters.Add(BankId, request.BankId);
            parameters.Add(MerchantRefId, request.MerchantRefId);
            parameters.Add(MerchantId, request.MerchantId);
            parameters.Add("@Name", request.Name);
            parameters.Add("@AcquirerId", request.AcquirerId);
            parameters.Add("@CategoryCodeId", request.CategoryCodeId);
            parameters.Add("@IsActive", request.IsActive);
            parameters.Add("@IsDeleted", request.IsDeleted);
            parameters.Add("@MerchantParentId", request.MerchantParentId);
            parameters.Add("@AggregatorId", request.AggregatorId);
            parameters.Add("@BulkMerchantMasterId", request.BulkMerchantMasterId);
            parameters.Add("@NationalId", request.NationalId);
            parameters.Add("@IsDocumentsReceived", request.IsDocumentsReceived);
            parameters.Add("@TerminalNodeId", request.TerminalNodeId);
            parameters.Add("@CreationDateFrom", request.CreationDateFrom);
            parameters.Add("@CreationDateTo", request.CreationDateTo);
            parameters.Add("@UpdatedDateFrom", request.UpdatedDateFrom);
            parameters.Add("@UpdatedDateTo", request.UpdatedDateTo);
            return DataAccessDapper.SelectList<SearchMerchantGrid>(true, Procedures.solranex_MerchantSearch, parameters);
        }

        /// <summary>The first merchant id of the range that no merchant has (deleted ones count), or 0 when the range is full.</summary>
        public static decimal GetNewMerchantId(decimal rangeFrom, decimal rangeTo)
        {
            // A null scalar becomes 0m through ?? before Convert.ToDecimal; any other scalar is
            // converted as returned. For example, with a range of 1000 to 1999 where 1000 and 1001
            // are taken, the result would be 1002.
            var parameters = new DynamicParameters();
            parameters.Add("@RangeFrom", rangeFrom);
            parameters.Add("@RangeTo", rangeTo);
            return Convert.ToDecimal(DataAccessDapper.ExecuteScalar(true, Procedures.solranex_MerchantSelectNewMerchantId, parameters) ?? 0m);
        }
    }
}
