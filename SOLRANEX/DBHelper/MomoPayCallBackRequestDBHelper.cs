/*
 * Persists MomoPay call-back requests and reads them back by GUID, by merchant or as the pending
 * set. Before the row is written, saving fills in a missing GUID and timestamps on the entity
 * itself. Afterwards the caller's object holds the GUID, the dates and, after an insert, the new
 * Id.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class MomoPayCallBackRequestDBHelper
    {
        public static string IdGuid = "@IdGuid";
        public static string MerchantRefId = "@MerchantRefId";
        public static string CallBackType = "@CallBackType";
        public static string CallBackStatus = "@CallBackStatus";

        /// <summary>Inserts a new call-back request (Id 0) or updates it; returns its id.</summary>
        public static long SaveMomoPayCallBackRequest(MomoPayCallBackRequest entity)
        {
            if (entity == null)
            {
                return -1;
            }

            // An empty GUID is replaced before either path, so every saved row carries a non-empty
            // IdGuid, the key GetMomoPayCallBackRequest reads by.
            if (entity.IdGuid == Guid.Empty)
            {
                entity.IdGuid = Guid.NewGuid();
            }

            if (entity.Id > 0)
            {
                // The update stamps UpdateDateTime with local time, sends every property through
                // DynamicParameters(entity), and returns the Id unchanged without reading a
                // result.
                entity.UpdateDateTime = DateTime.Now;
                DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_MomoPayCallBackRequestUpdate.ToString(), new DynamicParameters(entity));
                return entity.Id;
            }

            // DateTime.MinValue is the default of an unset DateTime, so only a creation time the
            // caller left unset is filled in; the update path never touches it.
            if (entity.CreateDateTime == DateTime.MinValue)
            {
                entity.CreateDateTime = DateTime.Now;
            }

            // The insert's scalar is taken as the new Id and written onto the entity.
            entity.Id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayCallBackRequestInsert.ToString(), new DynamicParameters(entity)));
            return entity.Id;
        }

        public static MomoPayCallBackRequest GetMomoPayCallBackRequest(Guid idGuid)
        {
            var parameters = new DynamicParameters();
            parameters.Add(IdGuid, idGuid);
            return DataAccessDapper.SelectSingleObject<MomoPayCallBackRequest>(false, Procedures.solranex_MomoPayCallBackRequestSelectByIdGuid.ToString(), parameters);
        }

        /// <summary>The call-back requests of a merchant, optionally of one type and state.</summary>
        public static List<MomoPayCallBackRequest> GetCallBackRequestByMerchantRefId(long merchantRefId, int? callBackType = null, int? callBackStatus = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add(MerchantRefId, merchantRefId);
            // A null type or status is still sent, as a null parameter.
            parameters.Add(CallBackType, callBackType);
            parameters.Add(CallBackStatus, callBackStatus);
            return DataAccessDapper.SelectList<MomoPayCallBackRequest>(false, Procedures.solranex_MomoPayCallBackRequestSelectByMerchantRefId.ToString(), parameters);
        }

        /// <summary>The call-back requests whose status check has not ended (to be checked again after a restart).</summary>
        public static List<MomoPayCallBackRequest> GetPendingCallBackRequests()
        {
            return DataAccessDapper.SelectList<MomoPayCallBackRequest>(false, Procedures.solranex_MomoPayCallBackRequestSelectPending.ToString());
        }
    }
}
