/*
 * Reads, searches, saves and updates configuration parameters by putting the inputs into Dapper
 * DynamicParameters and passing them with a Procedures name to DataAccessDapper. Lookups return
 * either one ConfParameter or a list. Search returns SearchConfParameter rows built from the
 * request's display, sort and filter fields. Saving picks the update or insert procedure from the
 * entity's Id. Two private builders share static parameter-name fields, so update and insert bind
 * identical names and differ only by @Id.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.ConfParamaterMessages;
using Dapper;
using System.Collections.Generic;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class ConfParamDBHelper
    {
        #region GetConfParameter
        public static ConfParameter GetConfParameter(long id)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<ConfParameter>(true, Procedures.solranex_ConfParameterSelect.ToString(), spParams);
        }

        public static ConfParameter GetConfParameterByParamKey(long id, string paramKey)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@id", id);
            spParams.Add("@paramKey", paramKey);
            return DataAccessDapper.SelectSingleObject<ConfParameter>(true, Procedures.solranex_ConfParameterSelectByparamKey.ToString(), spParams);
        }
        #endregion

        #region GetAllConfParameters
        public static List<ConfParameter> GetAllConfParameters()
        {
            long? id = null;
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@Id", id);
            return DataAccessDapper.SelectList<ConfParameter>(true, Procedures.solranex_ConfParameterSelect.ToString(), spParams);
        }
        #endregion

        #region SaveConfParameter
        public static long SaveConfParameter(ConfParameter entity)
        {
            long id = -1;
            if (!(entity is null))
            {
                if (entity.Id > 0)
                {
                    DynamicParameters spParams = WrapeObjectUpdate(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ConfParameterUpdate.ToString(), spParams));
                }
                else
                {
                    DynamicParameters spParams = WrapeObjectInsert(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ConfParameterInsert.ToString(), spParams));
                }
            }
            return id;
        }
        #endregion

        #region SearchConfParam
        /// <summary>
        /// Forwards the request's display length and start, sort column and direction, and filter
        /// fields unchanged. A null request throws NullReferenceException before the database is
        /// reached.
        /// </summary>
        public static List<SearchConfParameter> SearchConfParam(SearchConfParamReq request)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@DisplayLength",request.DisplayLength);
            spParams.Add("@DisplayStart",request.DisplayStart);
            spParams.Add("@SortCol",request.SortCol);
            spParams.Add("@SortDir",request.SortDir);
            spParams.Add("@ParamKey",request.ParamKey);
            spParams.Add("@ParamValue",request.ParamValue);
            spParams.Add("@SystemConfig",request.SystemConfig);
            spParams.Add("@BankId",request.BankId);
            return DataAccessDapper.SelectList<SearchConfParameter>(true, Procedures.solranex_ConfParameterSearch.ToString(), spParams);
        }
        #endregion

        #region UpdateMerchantIdsRange
        /// <summary>
        /// Takes only a bank id and returns the boolean from ExecuteNoneQuery; every other value
        /// the update needs is worked out inside the procedure.
        /// </summary>
        public static bool UpdateMerchantIdsRange(long bankId)
        {  
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add("@bankId", bankId);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_ConfParameterUpdate_MerchantIdsRange.ToString(), spParams);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// These parameter names are shared by both builders, so renaming one changes what both the
        /// update and the insert send.
        /// </summary>
        private static string Id = "@Id";
        private static string BankId = "@BankId";
        private static string ParamKey = "@ParamKey";
        private static string ParamValue = "@ParamValue";
        private static string IsSystem = "@IsSystem";
        private static string IsEncrypted = "@IsEncrypted";
        private static string Description = "@Description";

        private static DynamicParameters WrapeObjectUpdate(ConfParameter objectModel)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add(Id, objectModel.Id);
            spParams.Add(BankId, objectModel.BankId);
            spParams.Add(ParamKey, objectModel.ParamKey);
            spParams.Add(ParamValue, objectModel.ParamValue);
            spParams.Add(IsSystem, objectModel.IsSystem);
            spParams.Add(IsEncrypted, objectModel.IsEncrypted);
            spParams.Add(Description, objectModel.Description);
            return spParams;
        }

        private static DynamicParameters WrapeObjectInsert(ConfParameter objectModel)
        {
            DynamicParameters spParams = new DynamicParameters();
            spParams.Add(BankId, objectModel.BankId);
            spParams.Add(ParamKey, objectModel.ParamKey);
            spParams.Add(ParamValue, objectModel.ParamValue);
            spParams.Add(IsSystem, objectModel.IsSystem);
            spParams.Add(IsEncrypted, objectModel.IsEncrypted);
            spParams.Add(Description, objectModel.Description);
            return spParams;
        }
        #endregion
    }
}
