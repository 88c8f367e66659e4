/*
 * Reads, saves, searches and aggregates payment transactions through stored procedures. Each
 * method builds a DynamicParameters from named constants or request fields and hands it to
 * DataAccessDapper. Saving alone builds its parameters by reflection: TransactionParameters turns
 * every property of Transaction into a parameter. SaveTransaction sends that set to the update
 * procedure for a positive ID, or otherwise to the insert procedure and writes the new ID back.
 * The five dashboard queries share DashboardList, which always sends the same six parameters and
 * fills the unused ones with null.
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
    public class TransactionDBHelper
    {
        /// <summary>
        /// Parameter names shared by the methods below; each must match the name its procedure
        /// declares, and BatchNo also carries the batch id in GetLastStanForTransaction.
        /// </summary>
        public static string ID = "@ID";
        public static string MerchantRefId = "@MerchantRefId";
        public static string MerchantId = "@MerchantId";
        public static string NodeId = "@NodeId";
        public static string TerminalId = "@TerminalId";
        public static string BatchNo = "@BatchNo";
        public static string STAN = "@STAN";
        public static string RRN = "@RRN";
        public static string AuthCode = "@AuthCode";
        public static string ExternalReceiptNo = "@ExternalReceiptNo";
        public static string TerminalTypeId = "@TerminalTypeId";
        public static string StartDate = "@StartDate";
        public static string EndDate = "@EndDate";
        public static string BankId = "@BankId";
        public static string DisplayStart = "@DisplayStart";
        public static string DisplayLength = "@DisplayLength";

        /// <summary>A transaction with its currency code.</summary>
        public static TransactionData GetTransaction(long id)
        {
            // Only @ID is sent; the row comes back as TransactionData, not Transaction.
            var parameters = new DynamicParameters();
            parameters.Add(ID, id);
            return DataAccessDapper.SelectSingleObject<TransactionData>(false, Procedures.solranex_TransactionSelect.ToString(), parameters);
        }

        /// <summary>Inserts a transaction (ID 0) or updates it; returns its id.</summary>
        public static long SaveTransaction(Transaction transaction)
        {
            // An update ignores the procedure's result and returns the ID already on the
            // transaction.
            if (transaction.ID > 0)
            {
                DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TransactionUpdate.ToString(), TransactionParameters(transaction));
                return transaction.ID;
            }

            // The insert's scalar becomes transaction.ID, so the caller's object is updated.
            // Example: a new transaction with ID 0 comes here, the insert returns 57, and both
            // transaction.ID and the return value become 57.
            transaction.ID = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionInsert.ToString(), TransactionParameters(transaction)));
            return transaction.ID;
        }

        /// <summary>The STAN of the last transaction of a terminal's batch (null when the batch has none).</summary>
        public static string GetLastStanForTransaction(int merchantRefId, int nodeId, int batchId, int? terminalTypeId = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add(MerchantRefId, merchantRefId);
            parameters.Add(NodeId, nodeId);
            parameters.Add(BatchNo, batchId);
            parameters.Add(TerminalTypeId, terminalTypeId);
            // The STAN is read as a single scalar rather than a row; batchId is sent under
            // @BatchNo, and a null terminalTypeId is sent as a null parameter.
            var stan = DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionSelectLastStan.ToString(), parameters);
            // A missing value (null) and a database NULL (DBNull) both give null; anything else is
            // turned into its string form, so a numeric STAN of 123 comes back as "123".
            return stan == null || stan is DBNull ? null : Convert.ToString(stan);
        }

        /// <summary>A transaction by its retrieval reference number (optionally of one terminal and merchant).</summary>
        public static TransactionData GetTransactionByRRN(string rrn, decimal? terminalId, decimal? merchantId = null)
        {
            // The RRN is a string here but a decimal in GetTransactionForUpdateSignature; terminal
            // and merchant ids go as null when not given.
            var parameters = new DynamicParameters();
            parameters.Add(RRN, rrn);
            parameters.Add(TerminalId, terminalId);
            parameters.Add(MerchantId, merchantId);
            return DataAccessDapper.SelectSingleObject<TransactionData>(false, Procedures.solranex_TransactionSelectByRRN.ToString(), parameters);
        }

        /// <summary>
        /// Sends the receipt number and the terminal id, null included, and returns the single row
        /// the procedure yields.
        /// </summary>
        public static TransactionData GetTransactionByExternalReceiptNumberAndTerminal(string externalReceiptNo, decimal? terminalId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(ExternalReceiptNo, externalReceiptNo);
            parameters.Add(TerminalId, terminalId);
            return DataAccessDapper.SelectSingleObject<TransactionData>(false, Procedures.solranex_TransactionSelectByExternalReceiptNo.ToString(), parameters);
        }

        /// <summary>The last transaction (QR payments included) of a merchant's terminal.</summary>
        public static TransactionData GetLastTransactionIncludeQR(int merchantRefId, int nodeId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(MerchantRefId, merchantRefId);
            parameters.Add(NodeId, nodeId);
            return DataAccessDapper.SelectSingleObject<TransactionData>(false, Procedures.solranex_TransactionSelectLastIncludeQR.ToString(), parameters);
        }

        /// <summary>
        /// Unlike GetLastTransactionIncludeQR, this is keyed on the decimal merchant id rather than
        /// the reference id, and the terminal id is passed even when null.
        /// </summary>
        public static TransactionData GetLastTransactionByMerchId(decimal merchantId, decimal? terminalId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(MerchantId, merchantId);
            parameters.Add(TerminalId, terminalId);
            return DataAccessDapper.SelectSingleObject<TransactionData>(false, Procedures.solranex_TransactionSelectLastByMerchantId.ToString(), parameters);
        }

        public static List<SearchTransactionByDate> SearchTransactionsByDate(SearchTransactionByDateReq request)
        {
            var parameters = new DynamicParameters();
            parameters.Add(StartDate, request.startDate);
            parameters.Add(EndDate, request.endDate);
            parameters.Add(MerchantRefId, request.MerchantRefID);
            parameters.Add(BankId, request.BankId);
            parameters.Add(TerminalId, request.TerminalID);
            parameters.Add(DisplayStart, request.DisplayStart);
            parameters.Add(DisplayLength, request.DisplayLength);
            return DataAccessDapper.SelectList<SearchTransactionByDate>(false, Procedures.solranex_TransactionSearchByDate.ToString(), parameters);
        }

        /// <summary>The transaction a terminal uploads a signature for.</summary>
        public static Transaction GetTransactionForUpdateSignature(string stan, decimal merchantId, decimal terminalId, int batchNo, string authCode, decimal rrn)
        {
            // All six identifiers go to the procedure as given; the row comes back as Transaction,
            // the same type SaveTransaction accepts, so it can be changed and saved back.
            var parameters = new DynamicParameters();
            parameters.Add(STAN, stan);
            parameters.Add(MerchantId, merchantId);
            parameters.Add(TerminalId, terminalId);
            parameters.Add(BatchNo, batchNo);
            parameters.Add(AuthCode, authCode);
            parameters.Add(RRN, rrn);
            return DataAccessDapper.SelectSingleObject<Transaction>(false, Procedures.solranex_TransactionSelectForUpdateSignature.ToString(), parameters);
        }

        /// <summary>
        /// Further parameter names, used by the dashboard and search queries below.
        /// </summary>
        public static string ApprovedOnly = "@ApprovedOnly";
        public static string MerchantBranchId = "@MerchantBranchId";
        public static string ResponseCode = "@ResponseCode";

        /// <summary>Count and amount of the transactions of the period by day (approved or declined), for a bank or all banks.</summary>
        public static List<FetchDashboardVM> FetchDashboard(DateTime dateFrom, DateTime dateTo, bool approvedOnly, long? bankId)
        {
            // This method and the four after it differ only in procedure and filters, all calling
            // DashboardList; here merchant and branch are null.
            return DashboardList(Procedures.solranex_TransactionDashboard, dateFrom, dateTo, approvedOnly, bankId, null, null);
        }

        /// <summary>Count and amount of the transactions of the period by day and terminal type.</summary>
        public static List<FetchDashboardVM> FetchDashboardTerm(DateTime dateFrom, DateTime dateTo, bool approvedOnly, long? bankId)
        {
            return DashboardList(Procedures.solranex_TransactionDashboardByTerminalType, dateFrom, dateTo, approvedOnly, bankId, null, null);
        }

        /// <summary>Count and amount of the transactions of the period by day and merchant.</summary>
        public static List<FetchDashboardVM> FetchDashboardMerhcantTerm(DateTime dateFrom, DateTime dateTo, bool approvedOnly, long? bankId)
        {
            return DashboardList(Procedures.solranex_TransactionDashboardByMerchant, dateFrom, dateTo, approvedOnly, bankId, null, null);
        }

        /// <summary>Count and amount of a merchant's (or branch's) transactions of the period by day.</summary>
        public static List<FetchDashboardVM> FetchDashboardForMerchant(DateTime dateFrom, DateTime dateTo, int? merchantRefId, int? merchantBranchId, bool approvedOnly)
        {
            return DashboardList(Procedures.solranex_TransactionDashboardForMerchant, dateFrom, dateTo, approvedOnly, null, merchantRefId, merchantBranchId);
        }

        /// <summary>Count and amount of a merchant's approved transactions of the period by day and terminal.</summary>
        public static List<FetchDashboardVM> FetchDashboardForMerchantTerminal(DateTime dateFrom, DateTime dateTo, int? merchantRefId, int? merchantBranchId)
        {
            // Fixed to approved transactions by passing true, with no bank filter.
            return DashboardList(Procedures.solranex_TransactionDashboardForMerchantTerminal, dateFrom, dateTo, true, null, merchantRefId, merchantBranchId);
        }

        /// <summary>Count and amount of the approved transactions of each terminal of a bank in the period.</summary>
        public static List<FetchDashboardActiveTerm> DashboardFetchActiveTerm(long? bankId, DateTime dateFrom, DateTime dateTo)
        {
            // Builds its own three parameters instead of using DashboardList, sending no approved
            // flag and no merchant filters.
            var parameters = new DynamicParameters();
            parameters.Add(BankId, bankId);
            parameters.Add(StartDate, dateFrom);
            parameters.Add(EndDate, dateTo);
            return DataAccessDapper.SelectList<FetchDashboardActiveTerm>(false, Procedures.solranex_TransactionDashboardActiveTerminals.ToString(), parameters);
        }

        /// <summary>The transactions of a bank in the period (approved, declined or all when approved is null).</summary>
        public static List<Transaction> GetTransactionByBankId(long? requestBankId, DateTime? dateFrom, DateTime? dateTo, bool? approved)
        {
            var parameters = new DynamicParameters();
            parameters.Add(BankId, requestBankId);
            parameters.Add(StartDate, dateFrom);
            parameters.Add(EndDate, dateTo);
            // A nullable flag, unlike the bool that DashboardList takes, so null can be sent to
            // the procedure.
            parameters.Add(ApprovedOnly, approved);
            return DataAccessDapper.SelectList<Transaction>(false, Procedures.solranex_TransactionSelectByBankId.ToString(), parameters);
        }

        public static List<SearchTransactionForDashBoard> SearchTransactionsForDashBoard(SearchTransactionForDashBoardReq request)
        {
            var parameters = new DynamicParameters();
            parameters.Add(StartDate, request.startDate);
            parameters.Add(EndDate, request.endDate);
            // The response code, merchant, branch and bank filters go as given beside the two
            // dates; no paging is sent, unlike SearchTransactions.
            parameters.Add(ResponseCode, request.ResponseCode);
            parameters.Add(MerchantRefId, request.MerchantRefID);
            parameters.Add(MerchantBranchId, request.MerchantBranchId);
            parameters.Add(BankId, request.BankId);
            return DataAccessDapper.SelectList<SearchTransactionForDashBoard>(false, Procedures.solranex_TransactionSearchForDashBoard.ToString(), parameters);
        }

        /// <summary>A page of the transactions of the Portal's search, each row carrying the count and amount of all of them.</summary>
        public static List<SearchTransactionGrid> SearchTransactions(SearchTransactionReq request)
        {
            var parameters = new DynamicParameters();
            parameters.Add(DisplayLength, request.DisplayLength);
            parameters.Add(DisplayStart, request.DisplayStart);
            parameters.Add(BankId, request.BankId);
            parameters.Add(MerchantRefId, request.MerchantRefID);
            // Besides the caller's own merchant reference id, the selected merchant, parent and
            // aggregator ids are sent as separate parameters.
            parameters.Add("@SelectedMerchantRefId", request.SelectedMerchantRefId);
            parameters.Add("@ParentId", request.ParentId);
            parameters.Add("@AggregatorId", request.AggregatorId);
            parameters.Add(MerchantBranchId, request.MerchantBranchId);
            parameters.Add(TerminalId, request.TerminalID);
            parameters.Add(StartDate, request.startDate);
            // An unset end date (DateTime.MinValue, the default) is sent as null instead of as the
            // year-1 date; the start date gets no such mapping.
            parameters.Add(EndDate, request.endDate == DateTime.MinValue ? (DateTime?)null : request.endDate);
            parameters.Add(ResponseCode, request.ResponseCode);
            parameters.Add("@TransactionTypeId", request.TransactionTypeId);
            parameters.Add("@CardNumber", request.CardNumber);
            parameters.Add(STAN, request.STAN);
            parameters.Add("@TransId", request.TransId);
            parameters.Add("@MinAmount", request.minAmount);
            parameters.Add("@MaxAmount", request.maxAmount);
            parameters.Add("@MerchantName", request.MerchantName);
            parameters.Add("@BatchNumber", request.BatchNumber);
            return DataAccessDapper.SelectList<SearchTransactionGrid>(false, Procedures.solranex_TransactionSearch, parameters);
        }

        /// <summary>
        /// The names the details of a transaction show beside it (bank, merchant, branch, host and its message format,
        /// terminal type, response, type), in the response that carries them.
        /// </summary>
        public static FetchTransactionRes GetTransactionDetails(long id)
        {
            // One row keyed by @ID, read straight into the response type.
            var parameters = new DynamicParameters();
            parameters.Add(ID, id);
            return DataAccessDapper.SelectSingleObject<FetchTransactionRes>(false, Procedures.solranex_TransactionDetailsSelect, parameters);
        }

        /// <summary>A transaction as its receipt prints it.</summary>
        public static TransactionReceipt GetTransactionReceipt(long id)
        {
            // The same @ID lookup as GetTransaction, but through the receipt procedure and into
            // TransactionReceipt.
            var parameters = new DynamicParameters();
            parameters.Add(ID, id);
            return DataAccessDapper.SelectSingleObject<TransactionReceipt>(false, Procedures.solranex_TransactionReceiptSelect, parameters);
        }

        private static List<FetchDashboardVM> DashboardList(string procedure, DateTime dateFrom, DateTime dateTo, bool approvedOnly, long? bankId, int? merchantRefId, int? merchantBranchId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(StartDate, dateFrom);
            parameters.Add(EndDate, dateTo);
            parameters.Add(ApprovedOnly, approvedOnly);
            parameters.Add(BankId, bankId);
            parameters.Add(MerchantRefId, merchantRefId);
            parameters.Add(MerchantBranchId, merchantBranchId);
            return DataAccessDapper.SelectList<FetchDashboardVM>(false, procedure, parameters);
        }

        /// <summary>
        /// Builds the save parameters by reflection, so the insert and update procedures both
        /// receive one parameter per property of Transaction, ID included; adding a property to
        /// Transaction adds a parameter to both calls.
        /// </summary>
        private static DynamicParameters TransactionParameters(Transaction transaction)
        {
            var parameters = new DynamicParameters();
            // typeof(Transaction) is used, not the object's runtime type, so properties that only
            // a derived type declares are not sent.
            foreach (var property in typeof(Transaction).GetProperties())
            {
                // Indexers are skipped, because GetValue without index arguments cannot read them.
                if (property.GetIndexParameters().Length == 0)
                {
                    // Each name is "@" plus the property's name, so ID becomes @ID; a null value
                    // is added as null.
                    parameters.Add("@" + property.Name, property.GetValue(transaction));
                }
            }

            return parameters;
        }
    }
}
