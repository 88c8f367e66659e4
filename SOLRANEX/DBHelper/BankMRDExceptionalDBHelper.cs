/*
 * Reads and saves bank MDR exceptional rules through stored procedures, building a Dapper
 * DynamicParameters set for each call and handing it to DataAccessDapper with a procedure name
 * taken from the Procedures enum. The select methods return either one BankMDRExceptional or lists
 * of rules or view models mapped from the procedure's result columns. SaveBankMDRExceptional
 * chooses between the update and insert procedures by Id, and fills the parameters with
 * WrapeObjectUpdate or WrapeObjectInsert. The static name fields are shared by both wrappers and
 * by the single-id select, so those calls stay in step with the procedure signatures.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.BankMessages;
using Common.Message.MerchantMessages;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// All members are static, and each call creates its own DynamicParameters, so calls share
    /// nothing but the parameter-name fields.
    /// </summary>
    public class BankMDRExceptionalDBHelper
    {
        /// <summary>
        /// Parameter names exactly as the stored procedures declare them, including the @ prefix;
        /// the select methods other than the single-id one pass literal names instead.
        /// </summary>
        private static string Id = "@Id";
        private static string MDRTemplateId = "@MDRTemplateId";
        private static string BinFrom = "@BinFrom";
        private static string BinTo = "@BinTo";
        private static string DateFrom = "@DateFrom";
        private static string DateTo = "@DateTo";
        private static string AmountFrom = "@AmountFrom";
        private static string AmountTo = "@AmountTo";
        private static string MerchantId = "@MerchantId";
        private static string MerchantCatCodeId = "@MerchantCatCodeId";
        private static string MDRValue = "@MDRValue";
        private static string MaxMDRLimits = "@MaxMDRLimits";
        private static string MinMDRLimits = "@MinMDRLimits";
        private static string IsDeleted = "@IsDeleted";
        private static string CreateDate = "@CreateDate";
        private static string MDRFlat = "@MDRFlat";
        private static string TahweelScheme = "@TahweelScheme";
        private static string InstallmentMonths = "@InstallmentMonths";

        #region Select
        /// <summary>
        /// This method will get BankMDRExceptional Based on the Id provided
        /// </summary>
        /// <param name="id">Required Parameter</param>
        /// <returns>BankMDRExceptional</returns>
        public static BankMDRExceptional GetBankMDRExceptional(long id)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            // The id goes through unchecked, so a zero or negative value still reaches the
            // procedure.
            dynamicParameters.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<BankMDRExceptional>(true, Procedures.Solranex_BankMDRExceptionalSelect.ToString(), dynamicParameters);
        }

        /// <summary>
        /// This method will get BankMDRExceptional list Based on the rule type and MDR template provided
        /// </summary>
        /// <param name="ruleTypeId">Required Parameter</param>
        /// <param name="mDRTemplateId">Required Parameter</param>
        /// <returns>List of BankMDRExceptional</returns>
        public static List<BankMDRExceptional> GetBankMDRExceptional(MDRExpRules ruleTypeId, long mDRTemplateId)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            // Dapper sends an enum parameter as its underlying integer value, so the procedure
            // receives the numeric rule type.
            dynamicParameters.Add("@RuleTypeId", ruleTypeId);
            // This literal matches the MDRTemplateId field's value, so either spelling binds the
            // same procedure parameter.
            dynamicParameters.Add("@MDRTemplateId", mDRTemplateId);
            return DataAccessDapper.SelectList<BankMDRExceptional>(true, Procedures.Solranex_BankMDRExceptionalSelectByRule.ToString(), dynamicParameters);
        }

        /// <summary>
        /// This method will get BankMDRExceptional by BankMDRTemplateId,BankId
        /// </summary>
        /// <param name="bankMDRTemplateId">Required Parameter</param>
        /// <param name="bankId">Required Parameter</param>
        /// <returns>List of BankMDRExceptionalVM</returns>
        public static List<BankMDRExceptionalVM> GetBankMDRExceptionalByBankMDRTemplateId(long bankMDRTemplateId, long bankId)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            // The extra parentheses have no effect; the two ids go through as plain long values.
            dynamicParameters.Add("@BankMDRTemplateId", (bankMDRTemplateId));
            dynamicParameters.Add("@BankId", (bankId));
            return DataAccessDapper.SelectList<BankMDRExceptionalVM>(true, Procedures.Solranex_BankMDRExceptionalSelectByBankMDRTemplateId.ToString(), dynamicParameters);
        }


        /// <summary>
        /// This method will get MerchantMDRExceptional by BankMDRTemplateId
        /// </summary>
        /// <param name="bankMDRTemplateId">Required Parameter</param>
        /// <returns>List of MerchantMDRExceptionalVM</returns>
        public static List<MerchantMDRExceptionalVM> GetMerchantMDRExceptionalByBankMDRTemplateId(long bankMDRTemplateId)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            // Only the template id is sent; unlike the bank variant above, no bank id narrows the
            // merchant rows.
            dynamicParameters.Add("@BankMDRTemplateId", (bankMDRTemplateId));
            return DataAccessDapper.SelectList<MerchantMDRExceptionalVM>(true, Procedures.Solranex_MerchantMDRExceptionalSelectByBankMDRTemplateId.ToString(), dynamicParameters);
        }

        #endregion

        #region Save       

        /// <summary>
        /// This method is used to save BankMDRExceptional data
        /// </summary>
        /// <param name="entity">Required Parameter</param>
        /// <returns>id long</returns>
        public static long SaveBankMDRExceptional(BankMDRExceptional entity)
        {
            // -1 stays the result when entity is null, so callers can tell "nothing saved" apart
            // from any positive id.
            long id = -1;
            if (entity != null)
            {
                // Id decides the path: for example Id 15 takes the update branch, while Id 0 or
                // any negative value is treated as a new row and inserted.
                if (entity.Id > 0)
                {
                    DynamicParameters dynamicParameters = WrapeObjectUpdate(entity);
                    // The scalar from the update procedure is converted to int and widened to
                    // long; a value outside the Int32 range makes Convert.ToInt32 throw
                    // OverflowException.
                    id = (Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankMDRExceptionalUpdate.ToString(), dynamicParameters)));

                }
                else
                {
                    // The caller's entity is changed here, so after the save it carries the local
                    // server time that was sent to the insert.
                    entity.CreateDate = DateTime.Now;
                    // New rows are forced to not-deleted, whatever the caller had set on the
                    // entity.
                    entity.IsDeleted = false;
                    DynamicParameters dynamicParameters = WrapeObjectInsert(entity);
                    // The insert procedure's scalar becomes the returned id, converted through int
                    // just like the update path.
                    id = (Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankMDRExceptionalInsert.ToString(), dynamicParameters)));
                }

            }
            // On the update path this is whatever the procedure returned, not necessarily
            // entity.Id.
            return id;
        }

        /// <summary>
        /// This method is used to wrape the BankMDRExceptionalInsert by object
        /// </summary>
        /// <param name="objectModel">Required Parameter</param>
        /// <returns>DynamicParameters</returns>
        private static DynamicParameters WrapeObjectInsert(BankMDRExceptional objectModel)
        {
            // The insert set has no Id parameter but does send CreateDate, which
            // SaveBankMDRExceptional has just stamped.
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(MDRTemplateId, objectModel.MDRTemplateId);
            parameters.Add(AmountFrom, objectModel.AmountFrom);
            parameters.Add(AmountTo, objectModel.AmountTo);
            parameters.Add(BinFrom, objectModel.BinFrom);
            parameters.Add(BinTo, objectModel.BinTo);
            parameters.Add(DateFrom, objectModel.DateFrom);
            parameters.Add(DateTo, objectModel.DateTo);
            parameters.Add(IsDeleted, objectModel.IsDeleted);
            parameters.Add(MaxMDRLimits, objectModel.MaxMDRLimits);
            parameters.Add(MDRValue, objectModel.MDRValue);
            parameters.Add(MerchantCatCodeId, objectModel.MerchantCatCodeId);
            parameters.Add(MerchantId, objectModel.MerchantId);
            parameters.Add(MinMDRLimits, objectModel.MinMDRLimits);
            parameters.Add(CreateDate, objectModel.CreateDate);
            parameters.Add(MDRFlat, objectModel.MDRFlat);
            parameters.Add(TahweelScheme, objectModel.TahweelScheme);
            // The parameter order here has no effect on binding, because Dapper matches stored
            // procedure parameters by name.
            parameters.Add(InstallmentMonths, objectModel.InstallmentMonths);
            return parameters;
        }

        /// <summary>
        /// This method is used to wrape the BankMDRExceptionalUpdate by object
        /// </summary>
        /// <param name="objectModel">Required Parameter</param>
        /// <returns>DynamicParameters</returns>
        private static DynamicParameters WrapeObjectUpdate(BankMDRExceptional objectModel)
        {
            // The update set sends Id but no CreateDate, so the update procedure never receives a
            // creation time from here.
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(MDRTemplateId, objectModel.MDRTemplateId);
            parameters.Add(AmountFrom, objectModel.AmountFrom);
            parameters.Add(AmountTo, objectModel.AmountTo);
            parameters.Add(BinFrom, objectModel.BinFrom);
            parameters.Add(BinTo, objectModel.BinTo);
            parameters.Add(DateFrom, objectModel.DateFrom);
            parameters.Add(DateTo, objectModel.DateTo);
            // IsDeleted is taken from the entity, so an update can set or clear the deleted flag,
            // unlike the insert path, which always sends false.
            parameters.Add(IsDeleted, objectModel.IsDeleted);
            parameters.Add(MaxMDRLimits, objectModel.MaxMDRLimits);
            parameters.Add(MDRValue, objectModel.MDRValue);
            parameters.Add(MerchantCatCodeId, objectModel.MerchantCatCodeId);
            parameters.Add(MerchantId, objectModel.MerchantId);
            parameters.Add(MinMDRLimits, objectModel.MinMDRLimits);
            parameters.Add(MDRFlat, objectModel.MDRFlat);
            parameters.Add(TahweelScheme, objectModel.TahweelScheme);
            parameters.Add(InstallmentMonths, objectModel.InstallmentMonths);
            return parameters;
        }
        #endregion
    }
}
