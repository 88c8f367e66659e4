/*
 * Reads, searches and saves bulk order file records through the stored procedures named in
 * Procedures, passing values as Dapper DynamicParameters. Each public method builds its parameter
 * set and hands it to one DataAccessDapper call, returning that call's result. SaveBulkOrderFile
 * picks update or insert by the entity's Id and delegates parameter building to the two private
 * wrappers. Those wrappers and the select method share the parameter-name fields at the top of the
 * class.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.MerchantMessages.InvoiceCloudMessages;
using System;
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class BulkOrderFileDBHelper
    {
        /// <summary>
        /// Parameter names shared by the select method and both wrappers. Dapper binds by name, so
        /// each value must match the stored procedure's parameter name character for character.
        /// </summary>
        private static string Id = "@Id";
        private static string FileName = "@FileName";
        private static string FilePath = "@FilePath";
        private static string CreateionTime = "@CreateionTime";
        private static string MerchantRefID = "@MerchantRefID";
        private static string FileDescription = "@FileDescription";
        private static string Status = "@Status";
        private static string SuccessOrderCount = "@SuccessOrderCount";
        private static string FaildOrderCount = "@FaildOrderCount";
        private static string TotalNumberOfOrders = "@TotalNumberOfOrders";
        private static string ErrorFilePath = "@ErrorFilePath";

        /// <summary>
        /// Sends the merchant reference along with the id, so the select procedure receives both
        /// values. The method returns whatever single object DataAccessDapper.SelectSingleObject
        /// maps from the result.
        /// </summary>
        public static BulkOrderFile GetBulkOrderFile(int id, int MerchantRefId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, id);
            p.Add(MerchantRefID, MerchantRefId);
            return DataAccessDapper.SelectSingleObject<BulkOrderFile>(true, Procedures.solranex_BulkOrderFileSelect.ToString(), p);
        }

        /// <summary>
        /// Passes the paging, sorting and filter values from the request straight through; only
        /// Status is changed before it is sent.
        /// </summary>
        public static List<BulkOrdersUploadFileSearch> SearchBulkOrder(SearchBulkOrderUploadFileReq request)
        {
            // A null Status stays null rather than becoming a string, so the procedure gets a null
            // status. A set Status is sent as its ToString text.
            string statusParam = null;
            if (request.Status != null)
            {
                statusParam = request.Status.ToString();
            }
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@FileName", request.FileName);
            p.Add("@InsertionDateTimeFrom", request.InsertionDateTimeFrom);
            p.Add("@InsertionDateTimeTo", request.InsertionDateTimeTo);
            p.Add("@Status", statusParam);


            return DataAccessDapper.SelectList<BulkOrdersUploadFileSearch>(true, Procedures.solranex_BulkOrderFileSearch.ToString(), p);
        }

        /// <summary>
        /// Returns -1 when entity is null, without any database call. An Id above zero runs the
        /// update procedure, and an Id of zero or less runs the insert procedure: Id 0 goes to
        /// insert, Id 15 goes to update. The scalar result is converted to Int32, and a null scalar
        /// converts to 0.
        /// </summary>
        public static Int32 SaveBulkOrderFile(BulkOrderFile entity)
        {
            Int32 resultId = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters parameterList = WrapeObjectUpdate(entity);
                    resultId = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkOrderFileUpdate.ToString(), parameterList));
                }
                else
                {
                    DynamicParameters parameterList = WrapeObjectInsert(entity);
                    resultId = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BulkOrderFileInsert.ToString(), parameterList));
                }
            }
            return resultId;

        }

        /// <summary>
        /// Sends Id plus every other mapped field of the entity, so all eleven values reach the
        /// update procedure.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(BulkOrderFile objectModel)
        {

            DynamicParameters parameterList = new DynamicParameters();
            parameterList.Add(BulkOrderFileDBHelper.Id, objectModel.Id);
            parameterList.Add(BulkOrderFileDBHelper.FileName, objectModel.FileName);
            parameterList.Add(BulkOrderFileDBHelper.FilePath, objectModel.FilePath);
            parameterList.Add(BulkOrderFileDBHelper.CreateionTime, objectModel.CreateionTime);
            parameterList.Add(BulkOrderFileDBHelper.MerchantRefID, objectModel.MerchantRefID);
            parameterList.Add(BulkOrderFileDBHelper.FileDescription, objectModel.FileDescription);
            parameterList.Add(BulkOrderFileDBHelper.Status, objectModel.Status);
            parameterList.Add(BulkOrderFileDBHelper.SuccessOrderCount, objectModel.SuccessOrderCount);
            parameterList.Add(BulkOrderFileDBHelper.FaildOrderCount, objectModel.FaildOrderCount);
            parameterList.Add(BulkOrderFileDBHelper.TotalNumberOfOrders, objectModel.TotalNumberOfOrders);
            parameterList.Add(BulkOrderFileDBHelper.ErrorFilePath, objectModel.ErrorFilePath);
            return parameterList;
        }

        /// <summary>
        /// Sends the same set as the update wrapper minus Id, because a new record has no id yet. A
        /// field added to the entity must be added here and in the update wrapper before it reaches
        /// either procedure.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(BulkOrderFile objectModel)
        {

            DynamicParameters parameterList = new DynamicParameters();
            parameterList.Add(BulkOrderFileDBHelper.FileName, objectModel.FileName);
            parameterList.Add(BulkOrderFileDBHelper.FilePath, objectModel.FilePath);
            parameterList.Add(BulkOrderFileDBHelper.CreateionTime, objectModel.CreateionTime);
            parameterList.Add(BulkOrderFileDBHelper.MerchantRefID, objectModel.MerchantRefID);
            parameterList.Add(BulkOrderFileDBHelper.FileDescription, objectModel.FileDescription);
            parameterList.Add(BulkOrderFileDBHelper.Status, objectModel.Status);
            parameterList.Add(BulkOrderFileDBHelper.SuccessOrderCount, objectModel.SuccessOrderCount);
            parameterList.Add(BulkOrderFileDBHelper.FaildOrderCount, objectModel.FaildOrderCount);
            parameterList.Add(BulkOrderFileDBHelper.TotalNumberOfOrders, objectModel.TotalNumberOfOrders);
            parameterList.Add(BulkOrderFileDBHelper.ErrorFilePath, objectModel.ErrorFilePath);
            return parameterList;
        }
    }
}
