/*
 * Stores and queries the detail rows of a bulk dispute batch through Dapper stored procedures run
 * by DataAccessDapper. Rows can be read one at a time by Id, as a list for one master batch, or
 * through a paged, sorted and filtered search that returns BulkDisputeDetailsModel items.
 * SaveBulkDisputeDetails routes an entity to update or insert by its Id. Each path has its own
 * private wrapper that decides which columns are sent. The parameter-name fields are public, so
 * code outside this class can reuse the same names.
 */
using Dapper;
using System.Collections.Generic;

using CommonDbPropertyLayer = Common.DbPropertyLayer;
using CommonMessages = Common.Message;
using Constants = Common.Constants;
using Exceptions = Common.Exceptions;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class BulkDisputeDetailsDBHelper
    {
        /// <summary>
        /// Each name must match the stored procedure's parameter exactly. The search method writes
        /// three of these names as literals, so a rename must be made in both places.
        /// </summary>
        public static string Id = "@Id";
        public static string BulkDisputeMasterId = "@BulkDisputeMasterId";
        public static string MerchantId = "@MerchantId";
        public static string MerchantRefId = "@MerchantRefId";
        public static string Amount = "@Amount";
        public static string IsCredit = "@IsCredit";
        public static string Reason = "@Reason";
        public static string CreateDate = "@CreateDate";
        public static string LastUpdateDate = "@LastUpdateDate";
        public static string Status = "@Status";
        public static string ApprovalId = "@ApprovalId";
        public static string ValidationMessage = "@ValidationMessage";
        public static string InsertionMessage = "@InsertionMessage";
        public static string RowNum = "@RowNum";

        public static CommonDbPropertyLayer.BulkDisputeDetails GetBulkDisputeDetails(int id)
        {
            var p = new DynamicParameters();
            p.Add(Id, id);

            return DataAccessDapper.SelectSingleObject<CommonDbPropertyLayer.BulkDisputeDetails>(true, Constants.Procedures.solranex_BulkDisputeDetailsSelect.ToString(), p);
        }

        public static List<CommonDbPropertyLayer.BulkDisputeDetails> GetBulkDisputeDetailsByBulkDisputeMasterId(int bulkDisputeMasterId)
        {
            var p = new DynamicParameters();
            p.Add(BulkDisputeMasterId, bulkDisputeMasterId);

            return DataAccessDapper.SelectList<CommonDbPropertyLayer.BulkDisputeDetails>(true, Constants.Procedures.solranex_BulkDisputeDetailsSelectByBulkDisputeMasterId.ToString(), p);
        }
        /// <summary>
        /// DisplayStart and DisplayLength page the results, and SortCol with SortDir orders them.
        /// Status and ApprovedStatus are sent as separate filters. A null request throws
        /// NullReferenceException.
        /// </summary>
        public static List<CommonMessages.TransactionMessages.BulkDisputeDetailsModel> SearchBulkDisputeDetails(CommonMessages.TransactionMessages.SearchBulkDisputeDetailsReq request)
        {
            var p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BulkDisputeMasterId", request.BulkDisputeMasterId);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@Status", request.Status);
            p.Add("@ApprovedStatus", request.ApprovedStatus);

            return DataAccessDapper.SelectList<CommonMessages.TransactionMessages.BulkDisputeDetailsModel>(true, Constants.Procedures.solranex_BulkDisputeDetailsSearch.ToString(), p);
        }
        /// <summary>
        /// Uses long throughout: it returns -1L when entity is null, otherwise the scalar passed
        /// through Convert.ToInt64, so a null scalar gives 0. An Id above zero updates and an Id of
        /// 0 or below inserts.
        /// </summary>
        public static long SaveBulkDisputeDetails(CommonDbPropertyLayer.BulkDisputeDetails entity)
        {
            var result = -1L;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    var re = WrapeObjectUpdate(entity);
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Constants.Procedures.solranex_BulkDisputeDetailsUpdate.ToString(), re));
                }
                else
                {
                    var re = WrapeObjectInsert(entity);
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Constants.Procedures.solranex_BulkDisputeDetailsInsert.ToString(), re));
                }
            }

            return result;
        }
        /// <summary>
        /// The update wrapper sends only Id, InsertionMessage, Status, LastUpdateDate and
        /// ApprovalId. Amounts, merchant fields and the validation message set at insert cannot
        /// change through this path.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(CommonDbPropertyLayer.BulkDisputeDetails objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(InsertionMessage, objectModel.InsertionMessage);
            parameters.Add(Status, objectModel.Status);
            parameters.Add(LastUpdateDate, objectModel.LastUpdateDate);
            parameters.Add(ApprovalId, objectModel.ApprovalId);
            return parameters;
        }

        /// <summary>
        /// The insert wrapper sends the row's import data together with RowNum and
        /// ValidationMessage, but leaves out Id, InsertionMessage, LastUpdateDate and ApprovalId.
        /// Of those four, Id, InsertionMessage, LastUpdateDate and ApprovalId are sent only by the
        /// update wrapper.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(CommonDbPropertyLayer.BulkDisputeDetails objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(BulkDisputeMasterId, objectModel.BulkDisputeMasterId);
            parameters.Add(MerchantId, objectModel.MerchantId);
            parameters.Add(MerchantRefId, objectModel.MerchantRefId);
            parameters.Add(Amount, objectModel.Amount);
            parameters.Add(IsCredit, objectModel.IsCredit);
            parameters.Add(Reason, objectModel.Reason);
            parameters.Add(CreateDate, objectModel.CreateDate);
            parameters.Add(Status, objectModel.Status);
            parameters.Add(RowNum, objectModel.RowNum);
            parameters.Add(ValidationMessage, objectModel.ValidationMessage);
            return parameters;
        }
    }
}
