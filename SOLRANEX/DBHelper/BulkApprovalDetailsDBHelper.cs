/*
 * Reads, searches and saves bulk approval detail rows. Each method builds a Dapper
 * DynamicParameters set and passes it, with a procedure name taken from the Procedures enum, to
 * DataAccessDapper. SaveBulkApprovalDetails uses the entity's Id to choose update or insert, and a
 * private wrapper builds that procedure's parameters.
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
    public class BulkApprovalDetailsDBHelper
    {
        /// <summary>
        /// Parameter names, including the leading @, used by the wrappers and by
        /// GetBulkApprovalDetails.
        /// </summary>
        public static string Id = "@Id";
        public static string BulkApprovalMasterId = "@BulkApprovalMasterId";
        public static string ValidationMessage = "@ValidationMessage";
        public static string InsertionMessage = "@InsertionMessage";
        public static string RecordStatus = "@RecordStatus";
        public static string CreateDate = "@CreateDate";
        public static string UpdateDate = "@UpdateDate";
        public static string RowNum = "@RowNum";
        public static string ApprovalID = "@ApprovalID";
        /// <summary>
        /// Either argument may be null and is sent as given. The method parameter
        /// BulkApprovalMasterId hides the static field of the same name, so that parameter name is
        /// written out as a literal below.
        /// </summary>
        public static List<BulkApprovalDetails> GetBulkApprovalDetails(long? id, long? BulkApprovalMasterId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, id);
            p.Add("@BulkApprovalMasterId", BulkApprovalMasterId);
            return DataAccessDapper.SelectList<BulkApprovalDetails>(true, Procedures.solranex_BulkApprovalDetailsSelect.ToString(), p);
        }
        public static List<BulkApprovalDetailsModel> SearchBulkApprovalDetails(SearchBulkApprovalDetailsReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BulkApprovalMasterId", request.BulkApprovalMasterId);
            p.Add("@UserId", request.CurrentUserId);
            p.Add("@Status", request.Status);
            p.Add("@ValidRecord", request.ValidRecord);
            return DataAccessDapper.SelectList<BulkApprovalDetailsModel>(true, Procedures.solranex_BulkApprovalDetailsSearch.ToString(), p);
        }
        /// <summary>
        /// A null entity returns -1 without calling the database. Otherwise an Id of 15 goes to the
        /// update procedure, while an Id of 0 or any negative Id goes to insert. The procedure's
        /// scalar is converted to Int64, and a null scalar becomes 0.
        /// </summary>
        public static Int64 SaveBulkApprovalDetails(BulkApprovalDetails entity)
        {
            Int64 iReturn = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters p = WrapeObjectUpdate(entity);
                    iReturn = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkApprovalDetailsUpdate.ToString(), p));
                }
                else
                {
                    DynamicParameters p = WrapeObjectInsert(entity);
                    iReturn = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkApprovalDetailsInsert.ToString(), p));
                }
            }
            return iReturn;
        }
        /// <summary>
        /// Update sends only Id, InsertionMessage, RecordStatus and UpdateDate, so no other entity
        /// property is written on this path.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(BulkApprovalDetails objectModel)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, objectModel.Id);
            p.Add(InsertionMessage, objectModel.InsertionMessage);
            p.Add(RecordStatus, objectModel.RecordStatus);
            p.Add(UpdateDate, objectModel.UpdateDate);
            return p;
        }

        static DynamicParameters WrapeObjectInsert(BulkApprovalDetails objectModel)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(BulkApprovalMasterId, objectModel.BulkApprovalMasterId);
            p.Add(RecordStatus, objectModel.RecordStatus);
            p.Add(CreateDate, objectModel.CreateDate);
            p.Add(ApprovalID, objectModel.ApprovalId);
            return p;
        }
    }
}
