/*
 * Reads, counts, saves and searches approval pipeline records, each method filling a Dapper
 * DynamicParameters set and running one stored procedure through DataAccessDapper, with the
 * procedure name taken from a Procedures enum value. Parameter names come from the constants below
 * or from string literals. SaveApprovalPipeline picks between the update and insert parameter
 * builders by the entity's Id. The three search methods send the same request fields and differ
 * only in procedure and result type. No state is kept between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;

namespace SOLRANEX.DBHelper
{
    public class ApprovalPipelineDBHelper
    {
        #region Parameters

        private const string Id = "@Id";
        private const string MakerId = "@MakerId";
        private const string CheckerId = "@CheckerId";
        private const string CreationDate = "@CreationDate";
        private const string CheckingDate = "@CheckingDate";
        private const string BankId = "@BankId";
        private const string Status = "@Status";
        private const string ActionType = "@ActionType";
        private const string OperationType = "@OperationType";
        private const string RejectReason = "@RejectReason";
        private const string SerializedRequest = "@SerializedRequest";
        private const string OldDataUpdateSerialized = "@OldDataUpdateSerialized";
        private const string ParentId = "@ParentId";
        private const string MagicField = "@MagicField";
        #endregion

        /// <summary>
        /// Fetches one pipeline by its id together with the bank id, mapped onto ApprovalPipeline
        /// by SelectSingleObject.
        /// </summary>
        public static ApprovalPipeline GetApprovalPipeline(long id, long bankId)
        {
            var p = new DynamicParameters();
            p.Add(Id, id);
            p.Add("@BankID", bankId);
            // Every call except SaveApprovalPipeline passes true as the first argument to
            // DataAccessDapper; the save passes false.
            return SOLRANEX.Data.DataAccessDapper.SelectSingleObject<ApprovalPipeline>(true, Procedures.solranex_ApprovalPipelineSelect.ToString(), p);
        }


        /// <summary>
        /// Returns the scalar from the count procedure, converted with Convert.ToInt32, for one
        /// bank, action type, status and date.
        /// </summary>
        public static int GetApprovalPipelineCount(long bankId, int actionType, int status, DateTime date)
        {
            var p = new DynamicParameters();
            p.Add("@BankID", bankId);
            p.Add(ActionType, actionType);
            p.Add(Status, status);
            p.Add("@Date", date);
            return Convert.ToInt32(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(true, Procedures.solranex_ApprovalPipelineSelectCount.ToString(), p));
        }

        public static long? GetChildId(long id)
        {
            var p = new DynamicParameters();
            p.Add(ParentId, id);
            // A null scalar becomes 0 through Convert.ToInt64, so it takes the null branch below.
            var result = Convert.ToInt64(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(true, Procedures.solranex_ApprovalPipelineChildId.ToString(), p));

            // Any result of zero or less maps to null; for example, a scalar of 0 gives null and a
            // scalar of 42 gives 42.
            return result <= 0 ? null : (long?)result;
        }

        /// <summary>
        /// Finds one pipeline by magic field, bank and operation type; the parameter names here are
        /// lowercase literals, not the class constants.
        /// </summary>
        public static ApprovalPipeline GetApprovalPipelineByMagicField(string magicField, long bankId, int operationType)
        {
            var p = new DynamicParameters();
            p.Add("@magicField", magicField);
            p.Add("@bankId", bankId);
            p.Add("@operationType", operationType);

            return SOLRANEX.Data.DataAccessDapper.SelectSingleObject<ApprovalPipeline>(true, Procedures.solranex_ApprovalPipelineSelectByMagicField.ToString(), p);
        }

        /// <summary>
        /// Sets one status on every pipeline whose id is in the table; the DataTable's columns must
        /// match the dbo.MerchantIDList table type.
        /// </summary>
        public static void UpdateApprovalPipelineStatus(DataTable IDs, int Status)
        {
            var p = new DynamicParameters();
            p.Add("@IDs", IDs.AsTableValuedParameter("dbo.MerchantIDList"));
            // The method parameter named Status hides the constant of the same name, so the
            // constant is reached through the class name; an unqualified Status here would be the
            // int value, not "@Status".
            p.Add(ApprovalPipelineDBHelper.Status, Status);
            // ExecuteScalar is used only to run the procedure; its result is discarded.
            SOLRANEX.Data.DataAccessDapper.ExecuteScalar(true, Procedures.solranex_UpdateApprovalPipelineStatus.ToString(), p);
        }

        /// <summary>
        /// Sends the id table as the same dbo.MerchantIDList type as the status update and returns
        /// true when the procedure's scalar is greater than zero.
        /// </summary>
        public static bool IsApprovalPipelineNotWaiting(DataTable IDs)
        {
            var p = new DynamicParameters();
            p.Add("@IDs", IDs.AsTableValuedParameter("dbo.MerchantIDList"));
            // The scalar is turned into text and parsed as a long, so its text must be a whole
            // number.
            var result = long.Parse(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(true, Procedures.solranex_IsApprovalPipelineNotWaiting.ToString(), p).ToString());

            return result > 0;
        }

        /// <summary>
        /// Updates when entity.Id is positive and inserts otherwise; a null entity runs nothing and
        /// returns -1.
        /// </summary>
        public static long SaveApprovalPipeline(ApprovalPipeline entity)
        {
            long res = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    var p1 = WrapeObjectUpdate(entity);
                    // The update procedure's scalar is returned, converted to long.
                    res = Convert.ToInt64(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ApprovalPipelineUpdate.ToString(), p1));
                }
                else
                {
                    // An Id of zero or below goes to insert, whose parameter set has no @Id.
                    var p1 = WrapeObjectInsert(entity);
                    res = Convert.ToInt64(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ApprovalPipelineInsert.ToString(), p1));
                }
            }
            return res;
        }

        /// <summary>
        /// Runs the search procedure with the request's paging, sorting and filter fields and
        /// returns SearchApprovalPipeline rows.
        /// </summary>
        public static List<SearchApprovalPipeline> SearchApprovalPipelines(ApprovalPipelineMessages.SearchApprovalPipelineReq request)
        {
            var p = new DynamicParameters();

            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BankId", request.BankId);
            p.Add("@PipelineId", request.PipelineId);
            // The procedure's @UserId is filled from CurrentUserId; @MakerUserId and
            // @CheckerUserId are separate filters.
            p.Add("@UserId", request.CurrentUserId);
            p.Add("@MakerUserId", request.MakerUserId);
            p.Add("@CheckerUserId", request.CheckerUserId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@ModuleId", request.ModuleId);            
            p.Add("@CreationDateFrom", request.CreationDateFrom);            
            p.Add("@CreationDateTo", request.CreationDateTo);
            p.Add("@StatusId", request.StatusId);
            p.Add("@MagicField", request.MagicField);
            p.Add("@OperationType", request.OperationType);
            p.Add("@ActionType", request.ActionType);
            p.Add("@IsAggregatorRequest", request.IsAggregatorRequest);
            // The list fields are handed to Dapper as they are; how they are expanded depends on
            // their type in the request message.
            p.Add("@ActionTypeList", request.ActionTypeList);
            p.Add("@OperationTypeList", request.OperationTypeList);
            p.Add("@BulkBatchID", request.BulkBatchID);

            return DataAccessDapper.SelectList<SearchApprovalPipeline>(true, Procedures.solranex_ApprovalPipelineSearch.ToString(), p);

        }

        /// <summary>
        /// Sends the same 21 parameters as SearchApprovalPipelines but runs the grid search
        /// procedure; a field added to one search must be added to the others by hand.
        /// </summary>
        public static List<SearchApprovalPipeline> SearchApprovalPipelinesGrid(ApprovalPipelineMessages.SearchApprovalPipelineReq request)
        {
            var p = new DynamicParameters();

            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BankId", request.BankId);
            p.Add("@PipelineId", request.PipelineId);
            p.Add("@UserId", request.CurrentUserId);
            p.Add("@MakerUserId", request.MakerUserId);
            p.Add("@CheckerUserId", request.CheckerUserId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@ModuleId", request.ModuleId);
            p.Add("@CreationDateFrom", request.CreationDateFrom);
            p.Add("@CreationDateTo", request.CreationDateTo);
            p.Add("@StatusId", request.StatusId);
            p.Add("@MagicField", request.MagicField);
            p.Add("@OperationType", request.OperationType);
            p.Add("@ActionType", request.ActionType);
            p.Add("@IsAggregatorRequest", request.IsAggregatorRequest);
            p.Add("@ActionTypeList", request.ActionTypeList);
            p.Add("@OperationTypeList", request.OperationTypeList);
            p.Add("@BulkBatchID", request.BulkBatchID);

            return DataAccessDapper.SelectList<SearchApprovalPipeline>(true, Procedures.solranex_ApprovalPipelineSearchGrid.ToString(), p);

        }

        /// <summary>
        /// Same parameter set again, against the ids search procedure, mapped onto
        /// SearchApprovalPipelineId rows.
        /// </summary>
        public static List<SearchApprovalPipelineId> SearchApprovalPipelinesIds(ApprovalPipelineMessages.SearchApprovalPipelineReq request)
        {
            var p = new DynamicParameters();

            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BankId", request.BankId);
            p.Add("@PipelineId", request.PipelineId);
            p.Add("@UserId", request.CurrentUserId);
            p.Add("@MakerUserId", request.MakerUserId);
            p.Add("@CheckerUserId", request.CheckerUserId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@ModuleId", request.ModuleId);
            p.Add("@CreationDateFrom", request.CreationDateFrom);
            p.Add("@CreationDateTo", request.CreationDateTo);
            p.Add("@StatusId", request.StatusId);
            p.Add("@MagicField", request.MagicField);
            p.Add("@OperationType", request.OperationType);
            p.Add("@ActionType", request.ActionType);
            p.Add("@IsAggregatorRequest", request.IsAggregatorRequest);
            p.Add("@ActionTypeList", request.ActionTypeList);
            p.Add("@OperationTypeList", request.OperationTypeList);
            p.Add("@BulkBatchID", request.BulkBatchID);

            return DataAccessDapper.SelectList<SearchApprovalPipelineId>(true, Procedures.solranex_ApprovalPipelineIdsSearch.ToString(), p);

        }

        #region Helpers

        protected static DynamicParameters WrapeObjectUpdate(ApprovalPipeline objectModel)
        {
            var res = new DynamicParameters();
            res.Add(Id, objectModel.Id);
            res.Add(MakerId, objectModel.MakerId);
            res.Add(CheckerId, objectModel.CheckerId);
            res.Add(CreationDate, objectModel.CreationDate);
            res.Add(CheckingDate, objectModel.CheckingDate);
            res.Add(BankId, objectModel.BankId);
            res.Add(ActionType, objectModel.ActionType);
            res.Add(Status, objectModel.Status);
            res.Add(OperationType, objectModel.OperationType);
            res.Add(RejectReason, objectModel.RejectReason);
            res.Add(SerializedRequest, objectModel.SerializedRequest);
            res.Add(OldDataUpdateSerialized, objectModel.OldDataUpdateSerialized);
            res.Add(ParentId, objectModel.ParentId);
            res.Add(MagicField, objectModel.MagicField);
            return res;
        }

        protected static DynamicParameters WrapeObjectInsert(ApprovalPipeline objectModel)
        {
            var res = new DynamicParameters();
            res.Add(MakerId, objectModel.MakerId);
            res.Add(CheckerId, objectModel.CheckerId);
            res.Add(CreationDate, objectModel.CreationDate);
            res.Add(CheckingDate, objectModel.CheckingDate);
            res.Add(BankId, objectModel.BankId);
            res.Add(ActionType, objectModel.ActionType);
            res.Add(Status, objectModel.Status);
            res.Add(OperationType, objectModel.OperationType);
            res.Add(RejectReason, objectModel.RejectReason);
            res.Add(SerializedRequest, objectModel.SerializedRequest);
            res.Add(OldDataUpdateSerialized, objectModel.OldDataUpdateSerialized);
            res.Add(ParentId, objectModel.ParentId);
            res.Add(MagicField, objectModel.MagicField);
            return res;
        }

        #endregion

    }
}
