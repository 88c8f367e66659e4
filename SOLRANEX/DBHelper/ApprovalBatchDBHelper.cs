/*
 * Wraps the approval batch stored procedures. Each public method packs its arguments into a Dapper
 * DynamicParameters set and passes it, with a procedure name, to DataAccessDapper. It returns the
 * mapped rows, a scalar, a flag or an execution result. Both searches take the same paging, sort
 * and filter fields from SearchApprovalBatchReq, and the multi-batch calls take a DataTable sent
 * as a table-valued parameter. SaveApprovalBatch picks insert or update by ID and builds its
 * parameters through the private wrapper methods, which read the static parameter-name fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.ApprovalPipelineMessages;
using Common.Exceptions;
using Dapper;
using SOLRANEX.Data;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using Common.Message;


namespace SOLRANEX.DBHelper
{
  public class ApprovalBatchDBHelper
  {
    private static string Id = "@ID";
    private static string Status = "@Status";
    private static string CreateDate = "@CreateDate";
    private static string UpdateDate = "@UpdateDate";
    private static string MakerId = "@MakerId";
    private static string CheckerId = "@CheckerId";
    private static string Count = "@Count";
    private static string BatchNo = "@BatchNo";
    private static string IsSettle = "@IsSettle";
    private static string RejectReason = "@RejectReason";
    private static string ParentId = "@ParentId";
    private static string AMSId = "@AMSId";

    public static List<SearchApprovalBatch> SearchApprovalBatch(SearchApprovalBatchReq request)
    {
      var p = new DynamicParameters();
      p.Add("@DisplayLength", request.DisplayLength);
      p.Add("@DisplayStart", request.DisplayStart);
      p.Add("@SortCol", request.SortCol);
      p.Add("@SortDir", request.SortDir);
      p.Add("@BatchId", request.BatchId);
      p.Add("@BatchNo", request.BatchNo);
      p.Add("@TransactionId", request.TransactionId);
      p.Add("@startDate", request.startDate);
      p.Add("@endDate", request.endDate);
      p.Add("@MakerUserId", request.MakerUserId);
      p.Add("@CheckerUserId", request.CheckerUserId);
      p.Add("@StatusId", request.StatusId);
      return DataAccessDapper.SelectList<SearchApprovalBatch>(true, Procedures.solranex_ApprovalBatchSearch.ToString(), p);
    }

    /// <summary>
    /// Sends exactly the same parameters as SearchApprovalBatch. Only the procedure and the row
    /// type it maps to differ, so a new filter has to be added to both methods.
    /// </summary>
    public static List<SearchApprovalBatchId> SearchApprovalBatchIds(SearchApprovalBatchReq request)
    {
      var p = new DynamicParameters();
      p.Add("@DisplayLength", request.DisplayLength);
      p.Add("@DisplayStart", request.DisplayStart);
      p.Add("@SortCol", request.SortCol);
      p.Add("@SortDir", request.SortDir);
      p.Add("@BatchId", request.BatchId);
      p.Add("@BatchNo", request.BatchNo);
      p.Add("@TransactionId", request.TransactionId);
      p.Add("@startDate", request.startDate);
      p.Add("@endDate", request.endDate);
      p.Add("@MakerUserId", request.MakerUserId);
      p.Add("@CheckerUserId", request.CheckerUserId);
      p.Add("@StatusId", request.StatusId);
      return DataAccessDapper.SelectList<SearchApprovalBatchId>(true, Procedures.solranex_ApprovalBatchIdsSearch.ToString(), p);
    }

    /// <summary>
    /// گرفتن اطلاعات انتخاب دسته به وسیله ای دی
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static ApprovalBatch GetApprovalBatch(int id)
    {
      DynamicParameters p = new DynamicParameters();
      p.Add("@ID", id);
      return DataAccessDapper.SelectSingleObject<ApprovalBatch>(true, Procedures.solranex_ApprovalBatchSelect.ToString(),
                                                                            p);
    }

    /// <summary>
    /// گرفتن اطلاعات انتخاب دسته به وسیله ای دی
    /// </summary>
    /// <param name="IDs"></param>
    /// <returns></returns>
    public static List<BulkBatchDetailsModel> GetApprovalBatchByIds(DataTable IDs)
    {
      DynamicParameters p = new DynamicParameters();
      // The DataTable goes as a table-valued parameter of type dbo.MerchantIDList, so its columns
      // must match that type's definition in the database.
      p.Add("@IDs", IDs.AsTableValuedParameter("dbo.MerchantIDList"));
      return DataAccessDapper.SelectList<BulkBatchDetailsModel>(true, Procedures.solranex_ApprovalBatchSelectByIds.ToString(),
                                                                            p);
    }

    public static bool IsBatchValidToSuspect(DataTable IDs,int? BatchId = null)
    {
      DynamicParameters p = new DynamicParameters();
      p.Add("@IDs", IDs.AsTableValuedParameter("dbo.MerchantIDList"));
      // When BatchId is left at its default, null is sent as the batch value.
      p.Add("@BatchId", BatchId);
      return DataAccessDapper.CheckExists(true, Procedures.solranex_IsBatchValidToSuspect.ToString(),
                                                                            p);
    }
    
    public static bool UpdateApprovalBatchTotalNetAmount(DataTable IDs,int? BatchId)
    {
      var p = new DynamicParameters();
      p.Add("@IDs", IDs.AsTableValuedParameter("dbo.MerchantIDList"));
      p.Add("@BatchId", BatchId);
      // Returns ExecuteNoneQuery's result directly. It uses the same table-valued parameter type
      // as the lookups above.
      return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_UpdateApprovalBatchTotalNetAmount.ToString(), p);
    }

    /// <summary>
    /// بروزرسانی و یا اضافه کردن اطلاعات به جدول
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public static int SaveApprovalBatch(ApprovalBatch entity)
    {
      // -1 stays the result when entity is null, and no procedure is called.
      int result = -1;
      if (entity != null)
      {
        // A positive ID goes to update and anything else goes to insert. For example, ID 15 is
        // updated, while 0 or -3 is inserted.
        if (entity.ID > 0)
        {
          DynamicParameters w = WrapeObjectUpdate(entity);
          // The procedure's scalar is converted to int, and a null scalar becomes 0 through
          // Convert.ToInt32.
          result = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ApprovalBatchUpdate.ToString(), w));
        }
        else
        {
          DynamicParameters w = WrapeObjectInsert(entity);
          result = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ApprovalBatchInsert.ToString(), w));
        }
      }

      return result;
    }
    
    public static decimal GetTotalAMSAmountByBatchID(int id)
    {
      DynamicParameters p = new DynamicParameters();
      p.Add("@BatchID", id);
      // Convert.ToDecimal turns a null scalar into 0m, so callers see 0 rather than an exception
      // in that case.
      return Convert.ToDecimal(DataAccessDapper.ExecuteScalar(true, Procedures.solranex_GetTotalAMSAmountByBatchID.ToString(),
                                                                            p));
    }

    #region Entity

    /// <summary>
    /// Update sends only ID, status, checker, update date, reject reason and AMS id. Create date,
    /// maker, count, batch number, settle flag and parent are not passed, so changing any of them
    /// means extending both this list and the update procedure.
    /// </summary>
    private static DynamicParameters WrapeObjectUpdate(ApprovalBatch objectModel)
    {
      DynamicParameters w = new DynamicParameters();


      w.Add(Id, objectModel.ID);
      w.Add(Status, objectModel.Status);
      w.Add(CheckerId, objectModel.CheckerId);
      w.Add(UpdateDate, objectModel.UpdateDate);
      w.Add(RejectReason, objectModel.RejectReason);
      w.Add(AMSId, objectModel.AMSId);
      return w;
    }

    /// <summary>
    /// Insert sends no ID, checker, update date, reject reason or AMS id. The scalar the insert
    /// procedure returns is what SaveApprovalBatch hands back.
    /// </summary>
    private static DynamicParameters WrapeObjectInsert(ApprovalBatch objectModel)
    {
      DynamicParameters w = new DynamicParameters();


      w.Add(Status, objectModel.Status);
      w.Add(CreateDate, objectModel.CreateDate);
      w.Add(MakerId, objectModel.MakerId);
      w.Add(Count, objectModel.Count);
      w.Add(BatchNo, objectModel.BatchNo);
      w.Add(IsSettle, objectModel.IsSettle);
      w.Add(ParentId, objectModel.ParentId);

      return w;
    }

    #endregion
  }
}
