/*
 * Reads and writes bulk action records through Dapper stored procedure calls in DataAccessDapper.
 * Three readers fetch lists by status or by queue type, or one record by any of its keys.
 * SaveBulkActions chooses update or insert from the entity's Id and builds parameters with a
 * private wrapper for each path. Both wrappers share the static parameter-name fields, so each
 * name has to match what the procedures declare.
 */
using CommonDbPropertyLayer = Common.DbPropertyLayer;
using Constants = Common.Constants;
using Exceptions = Common.Exceptions;
using Dapper;
using System.Collections.Generic;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class BulkActionsDBHelper
    {
        static string Id = "@Id";
        static string BulkMerchantMasterId = "@BulkMerchantMasterId";
        static string BulkTerminalMasterId = "@BulkTerminalMasterId";
        static string BulkApprovalMasterId = "@BulkApprovalMasterId";
        static string CreationDate = "@CreationDate";
        static string UpdatedDate = "@UpdatedDate";
        static string StatusId = "@StatusId";
        static string OnSpot = "@OnSpot";

        /// <summary>
        /// Both values are sent on every call. How status and the OnSpot flag combine is decided
        /// inside the procedure, not here.
        /// </summary>
        public static List<CommonDbPropertyLayer.BulkActions> GetBulkActionsByStatusId(int statusId, bool onSpot)
        {
            var p = new DynamicParameters();
            p.Add("@StatusId", statusId);
            p.Add("@OnSpot", onSpot);

            return DataAccessDapper.SelectList<CommonDbPropertyLayer.BulkActions>(true, Constants.Procedures.solranex_SelectBulkActionsByStatusId.ToString(), p);
        }

        public static List<CommonDbPropertyLayer.BulkActions> GetInQueuedBulkActions(bool onSpot, int typeId)
        {
            var p = new DynamicParameters();
            p.Add("@TypeId", typeId);
            p.Add("@OnSpot", onSpot);

            return DataAccessDapper.SelectList<CommonDbPropertyLayer.BulkActions>(true, Constants.Procedures.solranex_SelectInQueuedBulkActions.ToString(), p);
        }

        /// <summary>
        /// All four keys are nullable and are passed even when null. A caller can look up by Id
        /// alone or by one master id alone, for example id null and bulkApprovalMasterId 42, and a
        /// single object comes back.
        /// </summary>
        public static CommonDbPropertyLayer.BulkActions GetBulkActions(int? id, long? bulkMerchantMasterId, long? bulkTerminalMasterId, long? bulkApprovalMasterId)
        {
            var p = new DynamicParameters();
            p.Add(Id, id);
            p.Add(BulkMerchantMasterId, bulkMerchantMasterId);
            p.Add(BulkTerminalMasterId, bulkTerminalMasterId);
            p.Add(BulkApprovalMasterId, bulkApprovalMasterId);

            return DataAccessDapper.SelectSingleObject<CommonDbPropertyLayer.BulkActions>(true, Constants.Procedures.solranex_BulkActionsSelect.ToString(), p);
        }

        /// <summary>
        /// Returns -1 for a null entity, otherwise the procedure's scalar as an int. An Id above
        /// zero updates and an Id of 0 or below inserts.
        /// </summary>
        public static int SaveBulkActions(CommonDbPropertyLayer.BulkActions entity)
        {
            var result = -1;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    var re = WrapeObjectUpdate(entity);
                    result = System.Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Constants.Procedures.solranex_BulkActionsUpdate.ToString(), re));
                }
                else
                {
                    var re = WrapeObjectInsert(entity);
                    result = System.Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Constants.Procedures.solranex_BulkActionsInsert.ToString(), re));
                }
            }

            return result;
        }

        /// <summary>
        /// Only Id, UpdatedDate and StatusId reach the update procedure, so no other column can be
        /// changed through this path.
        /// </summary>
        static DynamicParameters WrapeObjectUpdate(CommonDbPropertyLayer.BulkActions objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(UpdatedDate, objectModel.UpdatedDate);
            parameters.Add(StatusId, objectModel.StatusId);
            return parameters;
        }

        /// <summary>
        /// The insert wrapper sends the three master ids, the creation date, the status and the
        /// OnSpot flag, but no Id.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(CommonDbPropertyLayer.BulkActions objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(BulkMerchantMasterId, objectModel.BulkMerchantMasterId);
            parameters.Add(BulkTerminalMasterId, objectModel.BulkTerminalMasterId);
            parameters.Add(BulkApprovalMasterId, objectModel.BulkApprovalMasterId);
            parameters.Add(CreationDate, objectModel.CreationDate);
            parameters.Add(StatusId, objectModel.StatusId);
            parameters.Add(OnSpot, objectModel.OnSpot);
            return parameters;
        }
    }
}
