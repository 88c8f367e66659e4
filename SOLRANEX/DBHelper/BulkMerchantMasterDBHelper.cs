/*
 * Reads, searches and saves bulk merchant upload records through stored procedures. The read
 * methods pass an id or search filters as Dapper parameters. SaveBulkMerchantMaster picks update
 * or insert by the entity's Id and builds its parameters with WrapeObjectUpdate or
 * WrapeObjectInsert, using the names held in the static fields. Results come back either as typed
 * objects or as a scalar converted to long.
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
    public  class BulkMerchantMasterDBHelper
    {


        //object property
        private static string Id = "@Id";
        /// <summary>
        /// These are the parameter names, with the @ prefix, that the insert and update builders
        /// use. They must match the procedures' parameter names.
        /// </summary>
        private static string FileName = "@FileName";
        private static string FilePath = "@FilePath";
        private static string Status = "@Status";
        private static string CreateDate = "@CreateDate";
        private static string UpdateDate = "@UpdateDate";
        private static string UserId = "@UserId";
        private static string BankId = "@BankId";


        private static string DisplayLength = "@DisplayLength";
        private static string DisplayStart = "@DisplayStart";
        private static string SortCol = "@SortCol";
        private static string SortDir = "@SortDir";
        private static string MerchantCount = "@MerchantCount";

        public static BulkMerchantMaster GetBulkMerchantMaster(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);

            return DataAccessDapper.SelectSingleObject<BulkMerchantMaster>(true, Procedures.solranex_BulkMerchantMasterSelect.ToString(), p);
        }

        public static List<BulkMerchantMasterModel> SearchBulkMerchantMaster(SearchBulkMerchantMasterReq request)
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

            return DataAccessDapper.SelectList<BulkMerchantMasterModel>(true, Procedures.solranex_BulkMerchantMasterSearch.ToString(), p);
        }

        public static long SaveBulkMerchantMaster(BulkMerchantMaster entity)
        {
            // A null entity returns -1 because neither procedure runs.
            long result = -1;
            if (entity != null)
            {
                // An Id above 0 takes the update path, while 0 or a negative Id inserts. For
                // example, Id 42 runs the update procedure for that Id, and a new entity with Id 0
                // is inserted. In both cases the scalar is returned as a long.
                if (entity.Id > 0)
                {
                    DynamicParameters p = WrapeObjectUpdate(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkMerchantMasterUpdate.ToString(), p));
                }
                else {
                    DynamicParameters p = WrapeObjectInsert(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkMerchantMasterInsert.ToString(), p));
                }
            }
            return result;
        }
        
        /// <summary>
        /// The update sends only Id, Status and UpdateDate, so FileName, FilePath, MerchantCount
        /// and the other columns cannot be changed through this path.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(BulkMerchantMaster objectModel)
        {
            DynamicParameters w = new DynamicParameters();
            w.Add(Id, objectModel.Id);           
            w.Add(Status, objectModel.Status);
            w.Add(UpdateDate, objectModel.UpdateDate);
            return w;
        }


        /// <summary>
        /// The insert sends no Id. CreateDate and UserId are taken from the entity as they are
        /// rather than set here.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(BulkMerchantMaster objectModel)
        {
            DynamicParameters w = new DynamicParameters();
            w.Add(FileName, objectModel.FileName);
            w.Add(FilePath, objectModel.FilePath);
            w.Add(Status, objectModel.Status);
            w.Add(CreateDate, objectModel.CreateDate);         
            w.Add(UserId, objectModel.UserId);         
            w.Add(BankId, objectModel.BankId);
            w.Add(MerchantCount, objectModel.MerchantCount);
            return w;
        }


    }
}
