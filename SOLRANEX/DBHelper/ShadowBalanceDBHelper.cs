/*
 * Wraps the stored procedures that read and change merchant shadow balances. Each static method
 * packs its arguments into a Dapper DynamicParameters object, names a procedure from Procedures
 * and passes both to DataAccessDapper, with no state kept between calls and no call order enforced
 * here. Single-row methods read the rows as a list and keep the first, so they return null when
 * the procedure yields no rows.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Common.Constants;
using Common.Message;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Common.Message.Framework.core;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class ShadowBalanceDBHelper
    {

        public static UpdateShadowBalance UpdateShadowBalance(ShadowBalanceReq req)
        {
            var p = new DynamicParameters();
            p.Add("@MerchantRefId", req.MerchantRefId);
            p.Add("@TrxnAmount", req.TrxnAmount);
            p.Add("@TrxnAction", req.TrxnAction);
            p.Add("@MethodId", req.MethodId);
            p.Add("@TrxnNetAmount", req.TrxnNetAmount);
            p.Add("@CheckBalanceWithWithdrawal", req.CheckBalanceWithWithdrawal);
            p.Add("@ExcludeBalanceLimit", req.ExcludeBalanceLimit);
            p.Add("@TxnTypeId", req.TransactionType);
            p.Add("@OriginalTxnAmount", req.OriginalTrxnAmount);
            p.Add("@DecimalPlace", req.DecimalPlace);
            p.Add("@BankId", req.BankId);
            return DataAccessDapper.SelectList<UpdateShadowBalance>(false, Procedures.solranex_UpdateShadowBalance.ToString(), p).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Sends one merchant's account type and balance limit and returns the first ShadowBalance
        /// row the procedure yields, or null if it yields none.
        /// </summary>
        public static ShadowBalance UpdateShadowBalanceMerchantData(long merchantRefId, int accType, decimal balanceLimit)
        {
            var p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@AccType", accType);
            p.Add("@BalanceLimit", balanceLimit);
            return DataAccessDapper.SelectList<ShadowBalance>(false, Procedures.solranex_UpdateShadowBalanceMerchantData.ToString(), p).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Unlike the long ids taken by most other methods here, the merchant id is an int. Current
        /// and booked balances travel with the limit, so the procedure receives all three figures
        /// in one call.
        /// </summary>
        public static ShadowBalance MigrateShadowBalance(int merchantRefId, int accType, decimal balanceLimit, decimal currentBalance, decimal BookedBalance)
        {
            var p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@AccType", accType);
            p.Add("@BalanceLimit", balanceLimit);
            p.Add("@CurrentBalance", currentBalance);
            p.Add("@BookedBalance", BookedBalance);
            return DataAccessDapper.SelectList<ShadowBalance>(false, Procedures.solranex_UpdateShadowBalanceMigration.ToString(), p).ToList().FirstOrDefault();
        }

        /// <summary>
        /// A null bankId is sent as a database null. The scalar result is turned into a bool, so a
        /// returned 1 gives true, and a null result gives false.
        /// </summary>
        public static bool CheckRunningTrxn(long? bankId = null)
        {
            var p = new DynamicParameters();
            p.Add("@BankId", bankId);
            return System.Convert.ToBoolean(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(true, Procedures.solranex_ShadowBalanceCheckRunningTrxn.ToString(), p));
        }

        /// <summary>
        /// Takes an int merchant id and returns the first ShadowBalance row, or null when the
        /// merchant has none.
        /// </summary>
        public static ShadowBalance GetShadowBalance(int merchantRefId)
        {
            var p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            return DataAccessDapper.SelectList<ShadowBalance>(true, Procedures.solranex_GetShadowBalance.ToString(), p).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Returns every row the procedure yields for the batch as a list, without reducing it to a
        /// single row.
        /// </summary>
        public static List<ShadowBalance> UpdateShadowBalanceListByBatchId(long BatchID)
        {
            var p = new DynamicParameters();
            p.Add("@BatchID", BatchID);
            return DataAccessDapper.SelectList<ShadowBalance>(true, Procedures.solranex_UpdateShadowBalanceList.ToString(), p);
        }

        public static List<MerchantBalance> GetMerchantBalance(long merchantRefId)
        {
            var p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            return DataAccessDapper.SelectList<MerchantBalance>(true, Procedures.solranex_GetMerchantBalance, p);
        }
        /// <summary>
        /// DisplayStart and DisplayLength set the page window and SortCol and SortDir the order.
        /// BankId and MerchantRefId are passed through unchanged for the procedure to use.
        /// </summary>
        public static List<MerchantBalance> GetMerchantNegativeBalance(SearchMerchantNegativeBalanceReq request)
        {
            var p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BankId", request.BankId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            return DataAccessDapper.SelectList<MerchantBalance>(true, Procedures.solranex_GetMerchantNegativeBalance, p);
        }
        #region:Params:
        static string MerchantRefId = "@MerchantRefId";
        static string TrxnAmount = "@TrxnAmount";
        static string TrxnAction = "@TrxnAction";
        static string MethodId = "@MethodId";
        static string TrxnNetAmount = "@TrxnNetAmount";

        #endregion
    }
}
