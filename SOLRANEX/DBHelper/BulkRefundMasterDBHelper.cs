/*
 * Reads, searches and saves bulk refund master records through the stored procedures named in
 * Procedures, passing values as Dapper parameters. GetBulkRefundMaster returns one object by id,
 * and SearchBulkRefundMaster returns a list of BulkRefundMasterModel rows. SaveBulkRefundMaster
 * picks update or insert by Id and builds parameters with the private wrappers. Those wrappers
 * reuse the name fields declared at the top.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace SOLRANEX.DBHelper
{
    public class BulkRefundMasterDBHelper
    {
        /// <summary>
        /// Parameter names used by the wrappers. The query methods write the same names as
        /// literals, so both must change together.
        /// </summary>
        private static string Id = "@Id";
        private static string FileName = "@FileName";
        private static string FilePath = "@FilePath";
        private static string Status = "@Status";
        private static string CreateDate = "@CreateDate";
        private static string UpdateDate = "@UpdateDate";
        private static string UserId = "@UserId";
        private static string BankId = "@BankId";
        private static string Count = "@Count";
        /// <summary>
        /// Get Bulk Refund Master
        /// </summary>
        public static BulkRefundMaster GetBulkRefundMaster(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<BulkRefundMaster>(true, Procedures.solranex_BulkRefundMasterSelect.ToString(), p);
        }

        public static List<BulkRefundMasterModel> SearchBulkRefundMaster(SearchBulkRefundMasterReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@Id", request.Id);
            p.Add("@BankId", request.BankId);
            p.Add("@UserId", request.CurrentUserId);
            p.Add("@Status", request.Status);

            return DataAccessDapper.SelectList<BulkRefundMasterModel>(true, Procedures.solranex_BulkRefundMasterSearch.ToString(), p);
        }

        /// <summary>
        /// A null entity returns -1 with no database call. An Id of 0 or below runs the insert
        /// procedure and an Id above zero runs the update procedure; for example, Id 7 goes to
        /// update. The scalar result is converted to long, and a null scalar gives 0.
        /// </summary>
        public static long SaveBulkRefundMaster(BulkRefundMaster entity)
        {
            long resultId = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters parameterList = WrapeObjectUpdate(entity);
                    resultId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkRefundMasterUpdate.ToString(), parameterList));
                }
                else
                {
                    DynamicParameters parameterList = WrapeObjectInsert(entity);
                    resultId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkRefundMasterInsert.ToString(), parameterList));
                }
            }
            return resultId;

        }

        /// <summary>
        /// Sends only Id, Status and UpdateDate. File, user, bank and count values set on an
        /// existing entity are not passed to the update procedure.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(BulkRefundMaster objectModel)
        {

            DynamicParameters parameterList = new DynamicParameters();
            parameterList.Add(BulkRefundMasterDBHelper.Id, objectModel.Id);
            parameterList.Add(BulkRefundMasterDBHelper.Status, objectModel.Status);
            parameterList.Add(BulkRefundMasterDBHelper.UpdateDate, objectModel.UpdateDate);
            return parameterList;
        }

        /// <summary>
        /// Sends the file details, user, bank and Count for a new record, leaving out Id and
        /// UpdateDate.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(BulkRefundMaster objectModel)
        {

            DynamicParameters parameterList = new DynamicParameters();
            parameterList.Add(BulkRefundMasterDBHelper.FileName, objectModel.FileName);
            parameterList.Add(BulkRefundMasterDBHelper.FilePath, objectModel.FilePath);
            parameterList.Add(BulkRefundMasterDBHelper.Status, objectModel.Status);
            parameterList.Add(BulkRefundMasterDBHelper.CreateDate, objectModel.CreateDate);
            parameterList.Add(BulkRefundMasterDBHelper.UserId, objectModel.UserId);
            parameterList.Add(BulkRefundMasterDBHelper.BankId, objectModel.BankId);
            parameterList.Add(BulkRefundMasterDBHelper.Count, objectModel.Count);
             return parameterList;
        }
    }
}
