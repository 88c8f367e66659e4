/*
 * Reads, pages and saves the per-row records of a bulk merchant upload through stored procedures.
 * Each call builds a Dapper DynamicParameters set and hands it to DataAccessDapper. The parameter
 * names are kept in static fields that the search, insert and update builders share, so renaming
 * one changes every call that uses it. Saving picks insert or update from the entity's Id, and the
 * two branches send different sets of columns.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class BulkMerchantDetailsDBHelper
    {
        /// <summary>
        /// The @-prefixed strings must match the stored procedures' parameter names exactly,
        /// because Dapper binds by name.
        /// </summary>
        private static string Id = "@Id";
        private static string BulkMerchantMasterId = "@BulkMerchantMasterId";
        private static string MerchantObj = "@MerchantObj";
        private static string MerchantName = "@MerchantName";
        private static string ValidationMessage = "@ValidationMessage";
        private static string InsertionMessage = "@InsertionMessage";
        private static string RecordStatus = "@RecordStatus";
        private static string CreateDate = "@CreateDate";
        private static string UpdateDate = "@UpdateDate";
        private static string RowNum = "@RowNum";
        private static string MerchantRefId = "@MerchantRefId";

        /// <summary>
        /// Either filter may be null. Dapper sends a null value as a database null rather than
        /// dropping the parameter, so both parameters always reach the procedure.
        /// </summary>
        public static List<BulkMerchantDetails> GetBulkMerchantDetails(long? id, long? bulkMerchantMasterId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, id);
            p.Add(BulkMerchantMasterId, bulkMerchantMasterId);
            return DataAccessDapper.SelectList<BulkMerchantDetails>(true, Procedures.solranex_BulkMerchantDetailsSelect.ToString(), p);
        }

        public static List<BulkMerchantDetailsModel> SearchBulkMerchantDetails(SearchBulkMerchantDetailsReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add(BulkMerchantMasterId, request.BulkMerchantMasterId);
            p.Add("@BankId", request.BankId);
            p.Add(MerchantName, request.MerchantName);
            p.Add("@UserId", request.CurrentUserId);
            p.Add("@Status", request.Status);
            p.Add("@ValidRecord", request.ValidRecord);
            return DataAccessDapper.SelectList<BulkMerchantDetailsModel>(true, Procedures.solranex_BulkMerchantDetailsSearch.ToString(), p);
        }

        /// <summary>
        /// A null entity returns -1 without touching the database; otherwise the result is the
        /// procedure's scalar converted to long. An Id above zero means update and zero or below
        /// means insert: Id 0 inserts a new row, while Id 15 updates row 15.
        /// </summary>
        public static long SaveBulkMerchantDetails(BulkMerchantDetails entity)
        {
            long result = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters p = WrapeObjectUpdate(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkMerchantDetailsUpdate.ToString(), p));
                }
                else
                {
                    DynamicParameters p = WrapeObjectInsert(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkMerchantDetailsInsert.ToString(), p));
                }
            }
            return result;
        }

        /// <summary>
        /// The update sends only the row's outcome: both messages, the status, the update date and
        /// the resulting merchant reference. MerchantObj, MerchantName, the master id and RowNum
        /// are not sent, so an update cannot change them.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(BulkMerchantDetails objectModel)
        {
            DynamicParameters w = new DynamicParameters();
            w.Add(Id, objectModel.Id);
            w.Add(ValidationMessage, objectModel.ValidationMessage);
            w.Add(InsertionMessage, objectModel.InsertionMessage);
            w.Add(RecordStatus, objectModel.RecordStatus);
            w.Add(UpdateDate, objectModel.UpdateDate);
            w.Add(MerchantRefId, objectModel.MerchantRefId);
            return w;
        }

        /// <summary>
        /// The insert carries the uploaded row itself (MerchantObj and MerchantName), its master
        /// and position (RowNum), and its validation result. InsertionMessage, UpdateDate and
        /// MerchantRefId are not sent here; only the update sends them.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(BulkMerchantDetails objectModel)
        {
            DynamicParameters w = new DynamicParameters();
            w.Add(BulkMerchantMasterId, objectModel.BulkMerchantMasterId);
            w.Add(MerchantObj, objectModel.MerchantObj);
            w.Add(MerchantName, objectModel.MerchantName);
            w.Add(ValidationMessage, objectModel.ValidationMessage);
            w.Add(RecordStatus, objectModel.RecordStatus);
            w.Add(CreateDate, objectModel.CreateDate);
            w.Add(RowNum, objectModel.RowNum);
            return w;
        }
    }
}
