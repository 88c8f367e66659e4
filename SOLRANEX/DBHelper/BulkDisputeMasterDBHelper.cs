/*
 * Reads and saves bulk dispute master records through stored procedures run by DataAccessDapper.
 * Each public method fills a Dapper DynamicParameters bag and passes it to one DataAccessDapper
 * call. SaveBulkDisputeMaster chooses insert or update from the entity's Id, and the two private
 * helpers build the parameters from the static name fields.
 */
using System;
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;
using Common.DbPropertyLayer;
using Common.Constants;
using Common.Message.TransactionMessages;

namespace SOLRANEX.DBHelper
{
    public class BulkDisputeMasterDBHelper
    {
        #region Fields
        
        /// <summary>
        /// These names keep the leading @. Dapper's DynamicParameters strips that prefix, so they
        /// bind the same way as the unprefixed names used in the other helpers.
        /// </summary>
        static string Id = "@Id";
        static string FileName = "@FileName";
        static string FilePath = "@FilePath";
        static string Status = "@Status";
        static string CreateDate = "@CreateDate";
        static string LastUpdateDate = "@LastUpdateDate";
        static string UserId = "@UserId";
        static string BankId = "@BankId";
        static string RecordsCount = "@RecordsCount";

        #endregion

        #region Methods

        public static BulkDisputeMaster GetBulkDisputeMaster(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<BulkDisputeMaster>(true, Procedures.solranex_BulkDisputeMasterSelect.ToString(), p);
        }

        /// <summary>
        /// DisplayStart, DisplayLength, SortCol and SortDir go to the procedure unchanged, along
        /// with the Id, BankId and Status filters. This method does no range checking or defaulting
        /// of its own.
        /// </summary>
        public static List<BulkDisputeMasterModel> SearchBulkDisputeMaster(SearchBulkDisputeMasterReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@Id", request.Id);
            p.Add("@BankId", request.BankId);
            p.Add("@Status", request.Status);
            return DataAccessDapper.SelectList<BulkDisputeMasterModel>(true, Procedures.solranex_BulkDisputeMasterSearch.ToString(), p);
        }

        /// <summary>
        /// A null entity returns -1 without touching the database. An Id above zero takes the
        /// update path, so Id 7 updates. Id 0 or any negative Id inserts instead.
        /// </summary>
        public static long SaveBulkDisputeMaster(BulkDisputeMaster entity)
        {
            long newId = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters parms = WrapeObjectUpdate(entity);
                    newId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkDisputeMasterUpdate.ToString(), parms));
                }
                else
                {
                    DynamicParameters parms = WrapeObjectInsert(entity);
                    newId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkDisputeMasterInsert.ToString(), parms));
                }
            }
            return newId;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Only Id, Status and LastUpdateDate are sent, so an update cannot change the file, user,
        /// bank or record count. The caller must set LastUpdateDate, because nothing here stamps
        /// it.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(BulkDisputeMaster objectModel)
        {
            DynamicParameters objectToSave = new DynamicParameters();
            objectToSave.Add(Id, objectModel.Id);
            objectToSave.Add(Status, objectModel.Status);
            objectToSave.Add(LastUpdateDate, objectModel.LastUpdateDate);
            return objectToSave;
        }

        /// <summary>
        /// No Id is sent on insert. CreateDate is taken from the entity as given rather than from
        /// the clock.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(BulkDisputeMaster objectModel)
        {
            DynamicParameters objectToSave = new DynamicParameters();
            objectToSave.Add(FileName, objectModel.FileName);
            objectToSave.Add(FilePath, objectModel.FilePath);
            objectToSave.Add(Status, objectModel.Status);
            objectToSave.Add(CreateDate, objectModel.CreateDate);
            objectToSave.Add(UserId, objectModel.UserId);
            objectToSave.Add(BankId, objectModel.BankId);
            objectToSave.Add(RecordsCount, objectModel.RecordsCount);
            return objectToSave;
        }

        #endregion

    }
}
