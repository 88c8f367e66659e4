/*
 * Reads, pages and saves the rows of a bulk request-to-pay upload, each tied to its master record
 * by BulkR2PMasterId. One save method handles both insert and update. @RecordStatus is added
 * before the branch, so both procedures receive it, and the Id decides which other columns follow.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class BulkR2PDetailsDBHelper
    {
        /// <summary>
        /// Returns all rows of one master, in the order the select procedure returns them.
        /// </summary>
        public static List<BulkR2PDetails> GetBulkR2PDetails(long bulkR2PMasterId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BulkR2PMasterId", bulkR2PMasterId);
            return DataAccessDapper.SelectList<BulkR2PDetails>(true, Procedures.solranex_BulkR2PDetailsSelect.ToString(), p);
        }

        /// <summary>
        /// Uses the same paging and sorting parameters as the other bulk searches, filtered by
        /// master, merchant, receiver, status and ValidRecord.
        /// </summary>
        public static List<BulkR2PDetailsSearch> SearchBulkR2PDetails(SearchBulkR2PDetailsReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BulkR2PMasterId", request.BulkR2PMasterId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@ReceiverId", request.ReceiverId);
            p.Add("@Status", request.Status);
            p.Add("@ValidRecord", request.ValidRecord);
            return DataAccessDapper.SelectList<BulkR2PDetailsSearch>(true, Procedures.solranex_BulkR2PDetailsSearch.ToString(), p);
        }

        /// <summary>
        /// entity must not be null, since its RecordStatus is read before any check. With Id above
        /// zero, the update sends the processing outcome (InsertionMessage, TransactionId,
        /// UpdateDate) and returns early. Otherwise the insert sends the uploaded row (receiver,
        /// amount, RowNum) together with its ValidationMessage.
        /// </summary>
        public static long SaveBulkR2PDetails(BulkR2PDetails entity)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@RecordStatus", entity.RecordStatus);
            if (entity.Id > 0)
            {
                p.Add("@Id", entity.Id);
                p.Add("@InsertionMessage", entity.InsertionMessage);
                p.Add("@TransactionId", entity.TransactionId);
                p.Add("@UpdateDate", entity.UpdateDate);
                return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkR2PDetailsUpdate.ToString(), p));
            }
            p.Add("@BulkR2PMasterId", entity.BulkR2PMasterId);
            p.Add("@ReceiverId", entity.ReceiverId);
            p.Add("@TransactionAmount", entity.TransactionAmount);
            p.Add("@ValidationMessage", entity.ValidationMessage);
            p.Add("@RowNum", entity.RowNum);
            p.Add("@CreateDate", entity.CreateDate);
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkR2PDetailsInsert.ToString(), p));
        }
    }
}
