using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using Common.Message.MerchantMessages;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Batches of the merchants on the terminals.
    /// </summary>
    public class TerminalMerchantBatchDBHelper
    {
        static string MerchantRefId = "@MerchantRefId";
        static string NodeId = "@NodeId";
        static string BatchId = "@BatchId";
        static string Status = "@Status";
        static string OpenDate = "@OpenDate";
        static string CloseDate = "@CloseDate";

        /// <summary>The last (current) batch of the merchant on the terminal, or null when it has none.</summary>
        public static TerminalMerchantBatch GetTerminalMerchantBatch(int merchantRefId, int nodeId)
        {
            // Without a batch number, the procedure picks the current batch.
            DynamicParameters param = new DynamicParameters();
            param.Add(MerchantRefId, merchantRefId);
            param.Add(NodeId, nodeId);
            return DataAccessDapper.SelectSingleObject<TerminalMerchantBatch>(false, Procedures.solranex_TerminalMerchantBatchSelectCurrent, param);
        }

        /// <summary>The batch of the given number of the merchant on the terminal, or null.</summary>
        public static TerminalMerchantBatch GetTerminalMerchantBatch(int merchantRefId, int nodeId, int batchId)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(MerchantRefId, merchantRefId);
            param.Add(NodeId, nodeId);
            param.Add(BatchId, batchId);
            return DataAccessDapper.SelectSingleObject<TerminalMerchantBatch>(false, Procedures.solranex_TerminalMerchantBatchSelect, param);
        }

        /// <summary>Inserts the batch, or updates it when the merchant already has a batch of that number on the terminal.</summary>
        public static long SaveTerminalMerchantBatch(TerminalMerchantBatch entity)
        {
            // Stays -1 when entity is null. The single save procedure decides whether to insert or
            // update.
            long isSuccess = -1;
            if (entity != null)
            {
                DynamicParameters param = new DynamicParameters();
                param.Add(MerchantRefId, entity.MerchantRefId);
                param.Add(NodeId, entity.NodeId);
                param.Add(BatchId, entity.BatchId);
                param.Add(Status, entity.Status);
                param.Add(OpenDate, entity.OpenDate);
                param.Add(CloseDate, entity.CloseDate);
                // The procedure's scalar is returned as a long; a null scalar becomes 0.
                isSuccess = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalMerchantBatchSave, param));
            }
            return isSuccess;
        }
        /// <summary>A batch by its id, or null.</summary>
        public static TerminalMerchantBatch GetTerminalMerchantBatch(long id)
        {
            // A call with one argument always reaches this overload, even when the argument is an
            // int, because the other overloads take two or three.
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<TerminalMerchantBatch>(true, Procedures.solranex_TerminalMerchantBatchSelectById, param);
        }

        /// <summary>A page of the merchant's batches (on one terminal, of one number, of one bank when given).</summary>
        public static List<SearchMerchantBatch> SearchTerminalMerchantBatches(SearchMerchantBatchsReq request)
        {
            // The bank, merchant, terminal and batch filters are passed as given, nulls included,
            // together with paging and sort.
            DynamicParameters param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength);
            param.Add("@DisplayStart", request.DisplayStart);
            param.Add("@SortCol", request.SortCol);
            param.Add("@SortDir", request.SortDir);
            param.Add("@BankId", request.BankId);
            param.Add(MerchantRefId, request.MerchantRefId);
            param.Add(NodeId, request.NodeId);
            param.Add(BatchId, request.BatchId);
            return DataAccessDapper.SelectList<SearchMerchantBatch>(true, Procedures.solranex_TerminalMerchantBatchSearch, param);
        }
    }
}
