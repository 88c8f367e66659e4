/*
 * Reads, searches and saves bulk terminal upload master rows. Each method fills a Dapper
 * DynamicParameters set from the private name fields and passes it to DataAccessDapper with a
 * procedure name from the Procedures enum. SaveBulkTerminalMaster uses the entity's Id to choose
 * the update or the insert wrapper. Insert sends the file, owner, bank and count details, and
 * update changes only Status and UpdateDate.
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
    public class BulkTerminalMasterDBHelper
    {
        /// <summary>
        /// Private parameter names, including the @, used by every method here, including the
        /// paging names used by the search.
        /// </summary>
        static string Id = "@Id";
        static string FileName = "@FileName";
        static string FilePath = "@FilePath";
        static string Status = "@Status";
        static string CreateDate = "@CreateDate";
        static string UpdateDate = "@UpdateDate";
        static string UserId = "@UserId";
        static string BankId = "@BankId";
        static string DisplayLength = "@DisplayLength";
        static string DisplayStart = "@DisplayStart";
        static string SortCol = "@SortCol";
        static string SortDir = "@SortDir";
        static string TerminalCount = "@TerminalCount";
        /// <summary>
        /// Looks up one master by Id and returns what SelectSingleObject yields for it.
        /// </summary>
        public static BulkTerminalMaster GetBulkTerminalMaster(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<BulkTerminalMaster>(true, Procedures.solranex_BulkTerminalMasterSelect.ToString(), p);
        }
        public static List<BulkTerminalMasterModel> SearchBulkTerminalMaster(SearchBulkTerminalMasterReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(DisplayLength, request.DisplayLength);
            p.Add(DisplayStart, request.DisplayStart);
            p.Add(SortCol, request.SortCol);
            p.Add(SortDir, request.SortDir);
            p.Add(Id, request.Id);
            p.Add(BankId, request.BankId);
            p.Add(UserId, request.CurrentUserId);
            p.Add(Status, request.Status);
            return DataAccessDapper.SelectList<BulkTerminalMasterModel>(true, Procedures.solranex_BulkTerminalMasterSearch.ToString(), p);
        }
        /// <summary>
        /// A null entity returns -1 with no database call. An Id above 0, such as 5, updates, and 0
        /// or a negative Id inserts. The procedure's scalar is converted to Int64, and a null
        /// scalar becomes 0.
        /// </summary>
        public static Int64 SaveBulkTerminalMaster(BulkTerminalMaster entity)
        {
            Int64 iReturn = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters p = WrapeObjectUpdate(entity);
                    iReturn = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkTerminalMasterUpdate.ToString(), p));
                }
                else
                {
                    DynamicParameters p = WrapeObjectInsert(entity);
                    iReturn = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkTerminalMasterInsert.ToString(), p));
                }
            }
            return iReturn;

        }
        /// <summary>
        /// Update sends only Id, Status and UpdateDate.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(BulkTerminalMaster objectModel)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, objectModel.Id);
            p.Add(Status, objectModel.Status);
            p.Add(UpdateDate, objectModel.UpdateDate);
            return p;
        }

        /// <summary>
        /// Insert sends the uploaded file's name and path, the owner UserId, BankId and
        /// TerminalCount, with Status and CreateDate, and sends no Id.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(BulkTerminalMaster objectModel)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(FileName, objectModel.FileName);
            p.Add(FilePath, objectModel.FilePath);
            p.Add(Status, objectModel.Status);
            p.Add(CreateDate, objectModel.CreateDate);
            p.Add(UserId, objectModel.UserId);
            p.Add(BankId, objectModel.BankId);
            p.Add(TerminalCount, objectModel.TerminalCount);
            return p;
        }
    }
}
