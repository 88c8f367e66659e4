/*
 * Reads, searches and saves bulk approval master rows through DataAccessDapper and stored
 * procedures named by the Procedures enum. SaveBulkApprovalMaster chooses update or insert from
 * the entity's Id. A private wrapper fills the matching Dapper parameter set from the private name
 * fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.ApprovalPipelineMessages;
using Dapper;
using System;
using System.Collections.Generic;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class BulkApprovalMasterDBHelper
    {
        /// <summary>
        /// Private parameter names, including the @, used by the lookup and the two wrappers.
        /// </summary>
        static string Id = "@Id";
        static string Status = "@Status";
        static string CreateDate = "@CreateDate";
        static string UpdateDate = "@UpdateDate";
        static string UserId = "@UserId";
        static string ApprovalsCount = "@ApprovalsCount";
        static string ActionTypeId = "@ActionTypeId";
        /// <summary>
        /// Looks up one master by Id and returns what SelectSingleObject yields for it.
        /// </summary>
        public static BulkApprovalMaster GetBulkApprovalMaster(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<BulkApprovalMaster>(true, Procedures.solranex_BulkApprovalMasterSelect.ToString(), p);
        }
        public static List<BulkApprovalMasterModel> SearchBulkApprovalMaster(SearchBulkApprovalMasterReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@Id", request.Id);
            p.Add("@UserId", request.CurrentUserId);
            p.Add("@Status", request.Status);
            return DataAccessDapper.SelectList<BulkApprovalMasterModel>(true, Procedures.solranex_BulkApprovalMasterSearch.ToString(), p);
        }
        /// <summary>
        /// A null entity returns -1. An Id above 0, such as 8, updates, and 0 or a negative Id
        /// inserts. The procedure's scalar is converted to Int64, and a null scalar becomes 0.
        /// </summary>
        public static Int64 SaveBulkApprovalMaster(BulkApprovalMaster entity)
        {
            Int64 iReturn = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters p = WrapeObjectUpdate(entity);
                    iReturn = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkApprovalMasterUpdate.ToString(), p));
                }
                else
                {
                    DynamicParameters p = WrapeObjectInsert(entity);
                    iReturn = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkApprovalMasterInsert.ToString(), p));
                }
            }
            return iReturn;

        }
        /// <summary>
        /// Update changes only Status and UpdateDate for the given Id.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(BulkApprovalMaster objectModel)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, objectModel.Id);
            p.Add(Status, objectModel.Status);
            p.Add(UpdateDate, objectModel.UpdateDate);
            return p;
        }

        /// <summary>
        /// Insert sends the owner UserId, the ApprovalsCount and the ActionTypeId along with Status
        /// and CreateDate.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(BulkApprovalMaster objectModel)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Status, objectModel.Status);
            p.Add(CreateDate, objectModel.CreateDate);
            p.Add(UserId, objectModel.UserId);
            p.Add(ApprovalsCount, objectModel.ApprovalsCount);
            p.Add(ActionTypeId, objectModel.ActionTypeId);
            return p;
        }
    }
}
