/*
 * Reads and writes AggAMSTransaction rows, plus search, withdrawal and sum results, by calling
 * stored procedures through DataAccessDapper. Each public method builds a fresh Dapper
 * DynamicParameters set, adds named values and passes it with a procedure name to a select or
 * scalar call. The only state the methods share is the fixed set of parameter-name strings.
 * SaveAggAMSTransaction picks update or insert from the entity's key and fills the parameters
 * through one of two private wrap methods. Every lookup passes true as the first data-access
 * argument, and every insert, update and batch call passes false.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using System.Data;

namespace SOLRANEX.DBHelper
{
    public class AggAMSTransactionsDBHelper
    {
        #region Class Constants ...

        /// <summary>
        /// These names are bound to stored-procedure parameters by name, not by position, so each
        /// string must match the procedure's declared name exactly.
        /// </summary>
        private static string AMSTransactionId = "@AMSTransactionId";
        private static string TxnId = "@TxnId";
        private static string TransactionTypeId = "@TransactionTypeId";
        private static string Amount = "@Amount";
        private static string CRDRType = "@CRDRType";
        private static string MDRCalcValue = "@MDRCalcValue";
        private static string ConvFees = "@ConvFees";
        private static string Tips = "@Tips";
        private static string AcqFees = "@AcqFees";
        private static string NetAmount = "@NetAmount";
        private static string CreateDateTime = "@CreateDateTime";
        private static string UpdateDateTime = "@UpdateDateTime";
        private static string IsSettled = "@IsSettled";
        private static string ConsumerAmount = "@ConsumerAmount";

        /// <summary>
        /// MerchantRefID goes out only on insert and WithdrawalAMSId only on update, so changing
        /// either list means checking both wrap methods.
        /// </summary>
        private static string MerchantRefID = "@MerchantRefID";
        private static string IsWithdrawal = "@IsWithdrawal";
        private static string WithdrawalAMSId = "@WithdrawalAMSId";

        #endregion

        /// <summary>
        /// Looks up one row by its AMSTransactionId key; unlike the other calls, it passes the
        /// procedure constant itself rather than its ToString() value.
        /// </summary>
        public static AggAMSTransaction GetAggAMSTransaction(long id)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add(AMSTransactionId, id);

            return DataAccessDapper.SelectSingleObject<AggAMSTransaction>(true, Common.Constants.Procedures.solranex_AggAMSTransactionSelect, p);
        }

        /// <summary>
        /// Convert.ToInt64 turns a null scalar into 0 and throws on DBNull. It rounds a decimal sum
        /// half to even, so 12.5 becomes 12.
        /// </summary>
        public static long GetAggAMSTransactionNetAmountByMerchant(int merchantRefId)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@MerchantRefID", merchantRefId);

            return Convert.ToInt64( DataAccessDapper.ExecuteScalar(true, Procedures.solranex_AggAMSTransactionSumNetTrxn.ToString(), p));
        }
        /// <summary>
        /// Runs an update keyed only by BatchID and discards whatever scalar comes back.
        /// </summary>
        public static void UpdateAggAMSTransactionWithdrawalAMSId(long BatchID)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@BatchID", BatchID);

            DataAccessDapper.ExecuteScalar(false, Procedures.solranex_UpdateAggAMSTransactionWithdrawalAMSId.ToString(), p);
        }

        /// <summary>
        /// IDs travels as a table-valued parameter of type dbo.MerchantIDList, so the DataTable's
        /// columns must line up with that database type or SQL Server rejects the call.
        /// </summary>
        public static void UpdateAggAMSTransactionWithdrawalAMSIdByMerchantRefId(DataTable IDs, long MerchantRefId)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@IDs", IDs.AsTableValuedParameter("dbo.MerchantIDList"));

            p.Add("@MerchantRefId", MerchantRefId);

            DataAccessDapper.ExecuteScalar(false, Procedures.solranex_UpdateAggAMSTransactionWithdrawalAMSIdByMerchantRefId.ToString(), p);
        }



        /// <summary>
        /// Here the name TxnId refers to the long parameter, which hides the static name field, so
        /// the parameter name is written as a literal.
        /// </summary>
        public static AggAMSTransaction GetAggAMSTransactionByTxnId(long TxnId)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@TxnId", TxnId);

            return DataAccessDapper.SelectSingleObject<AggAMSTransaction>(true, Procedures.solranex_AggAMSTransactionSelectByTxnId.ToString(), p);
        }
        /// <summary>
        /// Paging, sorting and filter values from the request pass straight through, and the rows
        /// come back as the procedure returns them. A null request throws NullReferenceException
        /// before any call is made.
        /// </summary>
        public static List<AggAMSTransactionSearch> AggAMSTransactionSearch(SearchAggAMSTransactionReq request)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);

            p.Add("@bankId", request.BankId);
            p.Add("@MerchantRefID", request.MerchantRefID);
            p.Add("@startDate", request.startDate);
            p.Add("@endDate", request.endDate);
            p.Add("@AggregatorId", request.AggregatorId);
            p.Add("@AmountFrom", request.AmountFrom);
            p.Add("@AmountTo", request.AmountTo);
            p.Add("@DueFrom", request.DueFrom);
            p.Add("@DueTo", request.DueTo);

            return DataAccessDapper.SelectList<AggAMSTransactionSearch>(true, Common.Constants.Procedures.solranex_AggAMSTransactionSearch.ToString(), p);
        }
        /// <summary>
        /// Both DateTime values are sent with their time part as given; nothing here rounds them to
        /// whole days.
        /// </summary>
        public static List<AggAMSTransaction> GetAggAMSTransactionByDate(long bankId, long merchantRefId, DateTime fromDateTime, DateTime toDateTime)
        {
            DynamicParameters p = new DynamicParameters();


            p.Add("@fromDate", fromDateTime);
            p.Add("@toDate", toDateTime);
            p.Add("@BankId", bankId);
            p.Add("@MerchantRefId", merchantRefId);

            return DataAccessDapper.SelectList<AggAMSTransaction>(true, Procedures.solranex_AggAMSTransactionSelectByDate.ToString(), p);
        }


        /// <summary>
        /// Dapper sends a null AggregatorId as a database null rather than leaving the parameter
        /// out.
        /// </summary>
        public static List<AggAMSWithdrwalTransaction> GetAggAMSWithdrwalTransaction(long? AggregatorId)
        {
            DynamicParameters p = new DynamicParameters();


            p.Add("@AggregatorId", AggregatorId);


            return DataAccessDapper.SelectList<AggAMSWithdrwalTransaction>(true, Procedures.solranex_AggAMSWithdrwalTransaction.ToString(), p);
        }

        /// <summary>
        /// A null entity returns -1 without touching the database. An AMSTransactionId above zero
        /// takes the update path (for example, 57 updates), while zero or a negative value inserts.
        /// </summary>
        public static long SaveAggAMSTransaction(AggAMSTransaction entity)
        {
            long id = -1;
            if (entity != null)
            {
                if (entity.AMSTransactionId > 0)
                {
                    DynamicParameters wrapePms = WrapeObjectUpdate(entity);

                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AggAMSTransactionUpdate.ToString(), wrapePms));
                }
                else
                {
                    DynamicParameters wrapePms = WrapeObjectInsert(entity);

                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AggAMSTransactionInsert.ToString(), wrapePms));
                }
            }
            return id;
        }
        /// <summary>
        /// The bool? IsSettled parameter hides the static name field, hence the literal names; null
        /// flags reach the procedure as database nulls.
        /// </summary>
        public static void UpdateAggAMSTransactionListByBatchId(long BatchID, bool? IsSettled, bool? IsSuspect)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@BatchID", BatchID);
            p.Add("@IsSettled", IsSettled);
            p.Add("@IsSuspect", IsSuspect);

            DataAccessDapper.ExecuteScalar(false, Procedures.solranex_UpdateAggAMSTransactionList.ToString(), p);
        }

        #region Private Function to wrape object

        /// <summary>
        /// TxnId, TransactionTypeId, Amount, CRDRType, CreateDateTime and MerchantRefID are not
        /// sent, so the entity's values for those never reach the update procedure.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(AggAMSTransaction objectModel)
        {
            DynamicParameters wrapePms = new DynamicParameters();

            wrapePms.Add(AMSTransactionId, objectModel.AMSTransactionId);
            wrapePms.Add(MDRCalcValue, objectModel.MDRCalcValue);
            wrapePms.Add(ConvFees, objectModel.ConvFees);
            wrapePms.Add(Tips, objectModel.Tips);
            wrapePms.Add(AcqFees, objectModel.AcqFees);
            wrapePms.Add(NetAmount, objectModel.NetAmount);
            wrapePms.Add(UpdateDateTime, objectModel.UpdateDateTime);
            wrapePms.Add(ConsumerAmount, objectModel.ConsumerAmount);
            wrapePms.Add(IsSettled, objectModel.IsSettled);
            wrapePms.Add(IsWithdrawal, objectModel.IsWithdrawal);
            wrapePms.Add(WithdrawalAMSId, objectModel.WithdrawalAMSId);
            return wrapePms;
        }

        /// <summary>
        /// Leaves out AMSTransactionId and WithdrawalAMSId, and adds the creation fields that the
        /// update set lacks.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(AggAMSTransaction objectModel)
        {
            DynamicParameters wrapePms = new DynamicParameters();

            wrapePms.Add(TxnId, objectModel.TxnId);
            wrapePms.Add(TransactionTypeId, objectModel.TransactionTypeId);
            wrapePms.Add(Amount, objectModel.Amount);
            wrapePms.Add(CRDRType, objectModel.CRDRType);
            wrapePms.Add(MDRCalcValue, objectModel.MDRCalcValue);
            wrapePms.Add(ConvFees, objectModel.ConvFees);
            wrapePms.Add(Tips, objectModel.Tips);
            wrapePms.Add(AcqFees, objectModel.AcqFees);
            wrapePms.Add(NetAmount, objectModel.NetAmount);
            wrapePms.Add(CreateDateTime, objectModel.CreateDateTime);
            wrapePms.Add(UpdateDateTime, objectModel.UpdateDateTime);
            wrapePms.Add(ConsumerAmount, objectModel.ConsumerAmount);
            wrapePms.Add(IsSettled, objectModel.IsSettled);
            wrapePms.Add(MerchantRefID, objectModel.MerchantRefID);
            wrapePms.Add(IsWithdrawal, objectModel.IsWithdrawal);

            return wrapePms;
        }

        #endregion
    }
}
