/*
 * Loads and saves merchant MDR settings through named stored procedures, with Dapper mapping rows
 * to MerchantMDR objects. Rows can be listed by merchant settlement id, optionally narrowed by
 * terminal type, or by aggregator id. Saving chooses an update or an insert from the entity's Id.
 * Each path builds its parameters from the shared name fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class MerchantMDRDBHelper
    {
        /// <summary>
        /// Every member is static, so an instance is never needed to use the class.
        /// </summary>
        public MerchantMDRDBHelper() { }
        #region Private

        private static string Id = "@Id";
        private static string MDRType = "@MDRType";
        private static string MDRValue = "@MDRValue";
        private static string MaxMDRLimits = "@MaxMDRLimits";
        private static string MinMDRLimits = "@MinMDRLimits";
        private static string MerchantSettlement_Id = "@MerchantSettlement_Id";
        private static string MDRFlat = "@MDRFlat";
        private static string TerminalTypeId = "@TerminalTypeId";
        #endregion Private

        /// <summary>
        /// A null terminalTypeId is still passed, as a database null, alongside the settlement id.
        /// </summary>
        public static List<Common.DbPropertyLayer.MerchantMDR> GetMerchantMDRByMerchantSettlementId(int id, int? terminalTypeId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", id);
            parameters.Add("@TerminalTypeId", terminalTypeId);

            return DataAccessDapper.SelectList<Common.DbPropertyLayer.MerchantMDR>(true, Procedures.SOLRANEX_MerchantMDRByMerchantSettlementId.ToString(), parameters);
        }

        public static List<Common.DbPropertyLayer.MerchantMDR> GetMerchantMDRByAggregatorId(int id)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", id);
            return DataAccessDapper.SelectList<Common.DbPropertyLayer.MerchantMDR>(true, Procedures.SOLRANEX_MerchantMDRByAggregatorId.ToString(), parameters);
        }

        /// <summary>
        /// Returns -1 for a null entity, otherwise the scalar from the update or insert procedure
        /// as an int.
        /// </summary>
        public static int SaveMerchantSettlementData(Common.DbPropertyLayer.MerchantMDR entity)
        {
            int retValue = -1;
            if (entity == null)
            {
                return retValue;
            }
            // An Id above zero means an existing row; zero or negative means a new one.
            if (entity.Id > 0)
            {
                var updateParameters = WrapeObjectUpdate(entity);
                // Convert.ToInt32 throws OverflowException if the procedure returns a value beyond
                // the int range.
                retValue = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantMDRUpdate.ToString(), updateParameters));
            }
            else
            {
                var insertParameters = WrapeObjectInsert(entity);
                retValue = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantMDRInsert.ToString(), insertParameters));
            }
            return retValue;
        }

        /// <summary>
        /// Carries all the same values as the insert plus Id, so settlement id and terminal type
        /// can be changed on update.
        /// </summary>
        private static Dapper.DynamicParameters WrapeObjectUpdate(Common.DbPropertyLayer.MerchantMDR objectModel)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(MDRType, objectModel.MDRType);
            parameters.Add(MDRValue, objectModel.MDRValue);
            parameters.Add(MaxMDRLimits, objectModel.MaxMDRLimits);
            parameters.Add(MinMDRLimits, objectModel.MinMDRLimits);
            parameters.Add(MerchantSettlement_Id, objectModel.MerchantSettlement_Id);
            parameters.Add(MDRFlat, objectModel.MDRFlat);
            parameters.Add(TerminalTypeId, objectModel.TerminalTypeId);
            return parameters;
        }

        /// <summary>
        /// Omits Id so the procedure assigns the key; otherwise matches the update parameter set.
        /// </summary>
        private static Dapper.DynamicParameters WrapeObjectInsert(Common.DbPropertyLayer.MerchantMDR objectModel)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(MDRType, objectModel.MDRType);
            parameters.Add(MDRValue, objectModel.MDRValue);
            parameters.Add(MaxMDRLimits, objectModel.MaxMDRLimits);
            parameters.Add(MinMDRLimits, objectModel.MinMDRLimits);
            parameters.Add(MerchantSettlement_Id, objectModel.MerchantSettlement_Id);
            parameters.Add(MDRFlat, objectModel.MDRFlat);
            parameters.Add(TerminalTypeId, objectModel.TerminalTypeId);
            return parameters;
        }
    }
}
