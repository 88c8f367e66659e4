/*
 * Reads, searches and saves bulk refund detail records, which are linked to a master by
 * BulkRefundMasterId. It calls the stored procedures named in Procedures with Dapper parameters.
 * Lookups and searches return lists from DataAccessDapper.SelectList. SaveBulkRefundDetails picks
 * update or insert by Id and uses the private wrappers, which build parameters from the public
 * name fields. The update sends a much smaller field set than the insert.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using Dapper;

namespace SOLRANEX.DBHelper
{
    public class BulkRefundDetailsDBHelper
    {
        /// <summary>
        /// Parameter-name fields used by the wrappers. The query methods below write the same names
        /// as literals, so a rename has to be made in both places.
        /// </summary>
        public static string Id = "@Id";
        public static string SystemReference = "@SystemReference";
        public static string BulkRefundMasterId = "@BulkRefundMasterId";
        public static string TransactionAmount = "@TransactionAmount";
        public static string RefundReason = "@RefundReason";
        public static string MerchantId = "@MerchantId";
        public static string TerminalId = "@TerminalId";
        public static string Message = "@Message";
        public static string Status = "@Status";
        public static string UpdateDate = "@UpdateDate";
        public static string CreateDate = "@CreateDate";
        public static string RowNum = "@RowNum";
        public static string ExternalTxnId = "@ExternalTxnId";

        /// <summary>
        /// Get Bulk Refund Details
        /// </summary>
        public static List<BulkRefundDetails> GetBulkRefundDetails(long? id, long? bulkRefundMasterId)
        {
            // Both ids are nullable and are passed as given, null included; the select procedure
            // decides what a null filter selects. A list comes back even when a single Id is
            // given.
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);
            p.Add("@BulkRefundMasterId", bulkRefundMasterId);
            return DataAccessDapper.SelectList<BulkRefundDetails>(true, Procedures.solranex_BulkRefundDetailsSelect.ToString(), p);
        }

        /// <summary>
        /// Passes the paging, sorting and filter values from the request directly. Status is sent
        /// without conversion, unlike in the bulk order file search.
        /// </summary>
        public static List<BulkRefundDetails> SearchBulkRefundDetails(SearchBulkRefundDetailsReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BulkRefundMasterId", request.BulkRefundMasterId);
            // The request's CurrentUserId is sent under the parameter name @UserId.
            p.Add("@UserId", request.CurrentUserId);
            p.Add("@SystemReference", request.SystemReference);
            p.Add("@Status", request.Status);

            return DataAccessDapper.SelectList<BulkRefundDetails>(true, Procedures.solranex_BulkRefundDetailsSearch.ToString(), p);
        }

        /// <summary>
        /// Returns -1 for a null entity without calling the database. An Id above zero runs the
        /// update procedure, and zero or less runs the insert procedure. The scalar result is
        /// converted to long, and a null scalar becomes 0.
        /// </summary>
        public static long SaveBulkRefundDetails(BulkRefundDetails entity)
        {
            long resultId = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters parameterList = WrapeObjectUpdate(entity);
                    resultId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkRefundDetailsUpdate.ToString(), parameterList));
                }
                else
                {
                    DynamicParameters parameterList = WrapeObjectInsert(entity);
                    resultId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkRefundDetailsInsert.ToString(), parameterList));
                }
            }
            return resultId;

        }

        /// <summary>
        /// Sends only Id, Message, Status, UpdateDate and ExternalTxnId. Amount, reason, reference
        /// and other fields changed on an existing record are not passed to the update procedure.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(BulkRefundDetails objectModel)
        {

            DynamicParameters parameterList = new DynamicParameters();
            parameterList.Add(BulkRefundDetailsDBHelper.Id, objectModel.Id);
            parameterList.Add(BulkRefundDetailsDBHelper.Message, objectModel.Message);
            parameterList.Add(BulkRefundDetailsDBHelper.Status, objectModel.Status);
            parameterList.Add(BulkRefundDetailsDBHelper.UpdateDate, objectModel.UpdateDate);
            parameterList.Add(BulkRefundDetailsDBHelper.ExternalTxnId, objectModel.ExternalTxnId);
            return parameterList;
        }

        /// <summary>
        /// Sends the creation fields and RowNum and leaves out Id for a new record. ExternalTxnId
        /// and UpdateDate are sent only on the update path.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(BulkRefundDetails objectModel)
        {

            DynamicParameters parameterList = new DynamicParameters();
            parameterList.Add(BulkRefundDetailsDBHelper.BulkRefundMasterId, objectModel.BulkRefundMasterId);
            parameterList.Add(BulkRefundDetailsDBHelper.SystemReference, objectModel.SystemReference);
            parameterList.Add(BulkRefundDetailsDBHelper.TransactionAmount, objectModel.TransactionAmount);
            parameterList.Add(BulkRefundDetailsDBHelper.RefundReason, objectModel.RefundReason);
            parameterList.Add(BulkRefundDetailsDBHelper.Status, objectModel.Status);
            parameterList.Add(BulkRefundDetailsDBHelper.CreateDate, objectModel.CreateDate);
            parameterList.Add(BulkRefundDetailsDBHelper.Message, objectModel.Message);
            parameterList.Add(BulkRefundDetailsDBHelper.RowNum, objectModel.RowNum);
            return parameterList;
        }
    }
}
