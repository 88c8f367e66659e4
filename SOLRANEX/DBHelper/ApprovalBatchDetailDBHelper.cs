/*
 * Maps approval batch detail records to stored procedure calls through Dapper and
 * DataAccessDapper. SaveApprovalBatchDetail picks the update or insert procedure from the entity's
 * Id and builds its parameters with one of two private wrappers, which share the parameter-name
 * fields. The bulk insert sends a whole id set as one table-valued parameter. The search and
 * status methods pass their parameters straight to SelectList and return its rows.
 */
using Dapper;
using System.Data;
using System.Collections.Generic;

using SOLRANEX.Data;
using CommonDbPropertyLayer = Common.DbPropertyLayer;
using Constants = Common.Constants;
using CommonMessages = Common.Message;
using Exceptions = Common.Exceptions;

namespace SOLRANEX.DBHelper
{
    public class ApprovalBatchDetailDBHelper
    {
        /// <summary>
        /// These names are shared by both wrappers and must match the names the stored procedures
        /// declare, so renaming one here breaks those calls.
        /// </summary>
        static string Id = "@Id";
        static string BatchId = "@BatchId";
        static string TxnId = "@TxnId";
        static string StatusId = "@StatusId";
        static string Message = "@Message";

        /// <summary>
        /// Returns -1 without calling the database when entity is null. Otherwise it returns the
        /// procedure's scalar converted to int, and Convert.ToInt32 turns a null scalar into 0.
        /// </summary>
        public static int SaveApprovalBatchDetail(CommonDbPropertyLayer.ApprovalBatchDetail entity)
        {
            var result = -1;

            if (entity != null)
            {
                // Any Id above zero counts as an existing row: Id 15 goes to the update procedure,
                // while Id 0 or a negative Id goes to insert.
                if (entity.Id > 0)
                {
                    var re = WrapeObjectUpdate(entity);
                    result = System.Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Constants.Procedures.solranex_ApprovalBatchDetailUpdate.ToString(), re));
                }
                else
                {
                    var re = WrapeObjectInsert(entity);
                    result = System.Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Constants.Procedures.solranex_ApprovalBatchDetailInsert.ToString(), re));
                }
            }

            return result;
        }

        /// <summary>
        /// IDs must be a DataTable whose columns fit the database table type dbo.MerchantIDList,
        /// because it is sent as a table-valued parameter. The procedure's scalar result is
        /// discarded.
        /// </summary>
        public static void SaveBulkApprovalBatchDetail(DataTable IDs, int? BatchId, int? StatusId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@IDs", IDs.AsTableValuedParameter("dbo.MerchantIDList"));
            parameters.Add("@BatchId", BatchId);
            parameters.Add("@StatusId", StatusId);
            DataAccessDapper.ExecuteScalar(false, Constants.Procedures.solranex_BulkApprovalBatchDetailInsert.ToString(), parameters);
        }

        /// <summary>
        /// Paging and sorting values are added first, then the filters. A null request throws
        /// NullReferenceException before any query runs.
        /// </summary>
        public static List<CommonDbPropertyLayer.SearchApprovalBatchDetail> SearchApprovalBatchDetail(CommonMessages.ApprovalPipelineMessages.SearchApprovalBatchDetailReq request)
        {
            var p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);

            p.Add("@BatchId", request.BatchId);
            p.Add("@TxnId", request.TxnId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@TerminalNodeId", request.TerminalNodeId);

            return DataAccessDapper.SelectList<CommonDbPropertyLayer.SearchApprovalBatchDetail>(true, Constants.Procedures.solranex_ApprovalBatchDetailSearch.ToString(), p);
        }

        public static List<CommonDbPropertyLayer.ApprovalBatchDetail> UpdateApprovalBatchDetailStatusId(int? BatchId)
        {
            var p = new DynamicParameters();
            p.Add("@BatchId", BatchId);

            return DataAccessDapper.SelectList<CommonDbPropertyLayer.ApprovalBatchDetail>(true, Constants.Procedures.solranex_UpdateApprovalBatchDetailStatusId.ToString(), p);
        }

        /// <summary>
        /// The update wrapper carries Id so the procedure can locate the row, and the insert
        /// wrapper leaves it out.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(CommonDbPropertyLayer.ApprovalBatchDetail objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(BatchId, objectModel.BatchId);
            parameters.Add(TxnId, objectModel.TxnId);
            parameters.Add(StatusId, objectModel.StatusId);
            parameters.Add(Message, objectModel.Message);
            return parameters;
        }

        static DynamicParameters WrapeObjectInsert(CommonDbPropertyLayer.ApprovalBatchDetail objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(BatchId, objectModel.BatchId);
            parameters.Add(TxnId, objectModel.TxnId);
            parameters.Add(StatusId, objectModel.StatusId);
            parameters.Add(Message, objectModel.Message);
            return parameters;
        }
    }
}
