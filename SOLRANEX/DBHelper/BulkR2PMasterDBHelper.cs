/*
 * Reads, pages and saves the master records of bulk request-to-pay uploads, one record per
 * uploaded file. The single save method shares @Status between insert and update and chooses the
 * branch from Id.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class BulkR2PMasterDBHelper
    {
        /// <summary>
        /// Returns one master by its id, as the single object SelectSingleObject yields.
        /// </summary>
        public static BulkR2PMaster GetBulkR2PMaster(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<BulkR2PMaster>(true, Procedures.solranex_BulkR2PMasterSelect.ToString(), p);
        }

        /// <summary>
        /// Returns a page of masters filtered by id, merchant and status, windowed by DisplayStart
        /// and DisplayLength and ordered by SortCol and SortDir.
        /// </summary>
        public static List<BulkR2PMasterModel> SearchBulkR2PMaster(SearchBulkR2PMasterReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@Id", request.Id);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@Status", request.Status);
            return DataAccessDapper.SelectList<BulkR2PMasterModel>(true, Procedures.solranex_BulkR2PMasterSearch.ToString(), p);
        }

        /// <summary>
        /// Id above zero updates only the status, update date and ExecutionTime, then returns at
        /// once. Otherwise the insert records the file name and path, the uploading user, the
        /// merchant and R2PCount. Both branches return the procedure's scalar as a long, and entity
        /// must not be null.
        /// </summary>
        public static long SaveBulkR2PMaster(BulkR2PMaster entity)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@Status", entity.Status);
            if (entity.Id > 0)
            {
                p.Add("@Id", entity.Id);
                p.Add("@UpdateDate", entity.UpdateDate);
                p.Add("@ExecutionTime", entity.ExecutionTime);
                return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkR2PMasterUpdate.ToString(), p));
            }
            p.Add("@FileName", entity.FileName);
            p.Add("@FilePath", entity.FilePath);
            p.Add("@CreateDate", entity.CreateDate);
            p.Add("@UserId", entity.UserId);
            p.Add("@MerchantRefId", entity.MerchantRefId);
            p.Add("@R2PCount", entity.R2PCount);
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkR2PMasterInsert.ToString(), p));
        }
    }
}
