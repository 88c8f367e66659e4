/*
 * Reads, searches and saves the per-row detail records of a bulk terminal upload. Dapper parameter
 * sets built from the public name fields go to stored procedures named by the Procedures enum.
 * SaveBulkTerminalDetails chooses update or insert from the entity's Id. The two private wrappers
 * send different columns, so a detail row gets its terminal object and row number when it is
 * inserted. Its validation outcome and TerminalID can be set on a later update.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.TerminalMessages;
using Dapper;
using System;
using System.Collections.Generic;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class BulkTerminalDetailsDBHelper
    {
        /// <summary>
        /// Parameter names, including the @, used by the wrappers and by GetBulkTerminalDetails.
        /// </summary>
        public static string Id = "@Id";
        public static string BulkTerminalMasterId = "@BulkTerminalMasterId";
        public static string TerminalObj = "@TerminalObj";
        public static string ValidationMessage = "@ValidationMessage";
        public static string InsertionMessage = "@InsertionMessage";
        public static string RecordStatus = "@RecordStatus";
        public static string CreateDate = "@CreateDate";
        public static string UpdateDate = "@UpdateDate";
        public static string RowNum = "@RowNum";
        public static string TerminalID = "@TerminalID";
        /// <summary>
        /// Both filters may be null and are sent as given. The method parameter
        /// BulkTerminalMasterId hides the static field, so that name is written as a literal.
        /// </summary>
        public static List<BulkTerminalDetails> GetBulkTerminalDetails(long? id, long? BulkTerminalMasterId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, id);
            p.Add("@BulkTerminalMasterId", BulkTerminalMasterId);
            return DataAccessDapper.SelectList<BulkTerminalDetails>(true, Procedures.solranex_BulkTerminalDetailsSelect.ToString(), p);
        }
        public static List<BulkTerminalDetailsModel> SearchBulkTerminalDetails(SearchBulkTerminalDetailsReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BulkTerminalMasterId", request.BulkTerminalMasterId);
            p.Add("@BankId", request.BankId);
            p.Add("@TerminalName", request.TerminalName);
            p.Add("@UserId", request.CurrentUserId);
            p.Add("@Status", request.Status);
            p.Add("@ValidRecord", request.ValidRecord);
            return DataAccessDapper.SelectList<BulkTerminalDetailsModel>(true, Procedures.solranex_BulkTerminalDetailsSearch.ToString(), p);
        }
        /// <summary>
        /// A null entity returns -1. An Id of 12 updates, and 0 or a negative Id inserts. The
        /// procedure's scalar is converted to Int64, and a null scalar becomes 0.
        /// </summary>
        public static Int64 SaveBulkTerminalDetails(BulkTerminalDetails entity)
        {
            Int64 iReturn = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters p = WrapeObjectUpdate(entity);
                    iReturn = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkTerminalDetailsUpdate.ToString(), p));
                }
                else
                {
                    DynamicParameters p = WrapeObjectInsert(entity);
                    iReturn = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkTerminalDetailsInsert.ToString(), p));
                }
            }
            return iReturn;

        }
        /// <summary>
        /// Update sends the validation and insertion messages, RecordStatus, UpdateDate and
        /// TerminalID for the given Id. The stored TerminalObj and RowNum are not sent again.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(BulkTerminalDetails objectModel)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, objectModel.Id);
            p.Add(ValidationMessage, objectModel.ValidationMessage);
            p.Add(InsertionMessage, objectModel.InsertionMessage);
            p.Add(RecordStatus, objectModel.RecordStatus);
            p.Add(UpdateDate, objectModel.UpdateDate);
            p.Add(TerminalID, objectModel.TerminalID);
            return p;
        }

        /// <summary>
        /// Insert sends the raw TerminalObj with its RowNum and ValidationMessage under its master.
        /// It sends no Id, InsertionMessage or TerminalID.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(BulkTerminalDetails objectModel)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(BulkTerminalMasterId, objectModel.BulkTerminalMasterId);
            p.Add(TerminalObj, objectModel.TerminalObj);
            p.Add(ValidationMessage, objectModel.ValidationMessage);
            p.Add(RecordStatus, objectModel.RecordStatus);
            p.Add(CreateDate, objectModel.CreateDate);
            p.Add(RowNum, objectModel.RowNum);
            return p;
        }
    }
}
