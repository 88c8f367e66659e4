/*
 * Reads and saves MDRTemplate rows linked by BankMDRTemplateId. Each row carries a ChanelId, the
 * Is...Rule flags, RuleOrder and IsInstallment. One reader filters by bank template id and bank id
 * and maps to MDRTemplate, while the other takes only the bank template id and maps to
 * MerchantMDRExpTemplate. Saving uses the same Id-based insert-or-update split as the other
 * helpers, and its two parameter builders differ only in whether Id is sent.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class MDRTemplateDBHelper
    {

        #region Parameter Constants
        static string Id = "@Id";
        static string BankMDRTemplateId = "@BankMDRTemplateId";
        static string ChanelId = "@ChanelId";
        static string IsBinRule = "@IsBinRule";
        static string IsSeasonalRule = "@IsSeasonalRule";
        static string IsAmountRule = "@IsAmountRule";
        static string IsMIDRule = "@IsMIDRule";
        static string IsMCCRule = "@IsMCCRule";
        static string RuleOrder = "@RuleOrder";
        static string IsInstallment = "@IsInstallment";
        #endregion

       
        public static List<MDRTemplate> GetMDRTemplateSelectByBankMDRTemplateId(long bankMDRTemplateId, long bankId)
        {
            var parameters = new DynamicParameters();

            parameters.Add("@BankMDRTemplateId", bankMDRTemplateId);
            parameters.Add("@BankId", bankId);
            return DataAccessDapper.SelectList<MDRTemplate>(true,
                 Procedures.Solranex_MDRTemplateSelectByBankMDRTemplateId.ToString(), parameters);
        }

        /// <summary>
        /// Takes only the bank template id, with no bank id, and maps the rows to
        /// MerchantMDRExpTemplate instead of MDRTemplate.
        /// </summary>
        public static List<MerchantMDRExpTemplate> GetMerchantMDRTemplateByBankMDRTemplateId(long bankMDRTemplateId)
        {
            var parameters = new DynamicParameters();

            parameters.Add("@BankMDRTemplateId", bankMDRTemplateId);
            return DataAccessDapper.SelectList<MerchantMDRExpTemplate>(true,
                 Procedures.Solranex_BankMDRTemplateSelectByBankMDRTemplateId.ToString(), parameters);
        }

        /// <summary>
        /// Id &gt; 0 updates and anything else inserts; a null entity returns -1 without a call.
        /// Unlike the bank template save, no timestamps or flags are set here, so every value comes
        /// from the caller. The scalar goes through Convert.ToInt32, so it must fit in an int
        /// before it is widened to long.
        /// </summary>
        public static long SaveMDRTemplate(MDRTemplate entity)
        {
            long result = -1;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters objParam = WrapeObjectUpdate(entity);
                    result = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.Solranex_MDRTemplateUpdate.ToString(), objParam));
                }
                else
                {
                    DynamicParameters objParam = WrapeObjectInsert(entity);
                    result = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.Solranex_MDRTemplateInsert.ToString(), objParam));
                }
            }
            return result;
        }

        /// <summary>
        /// Sends every listed field except Id, nine parameters in all. The update builder sends the
        /// same nine plus Id as a tenth.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(MDRTemplate objectModel)
        {
            DynamicParameters objParam = new DynamicParameters();
            objParam.Add(BankMDRTemplateId, objectModel.BankMDRTemplateId);
            objParam.Add(ChanelId, objectModel.ChanelId);
            objParam.Add(IsBinRule, objectModel.IsBinRule);
            objParam.Add(IsSeasonalRule, objectModel.IsSeasonalRule);
            objParam.Add(IsAmountRule, objectModel.IsAmountRule);
            objParam.Add(IsMIDRule, objectModel.IsMIDRule);
            objParam.Add(IsMCCRule, objectModel.IsMCCRule);
            objParam.Add(RuleOrder, objectModel.RuleOrder);
            objParam.Add(IsInstallment, objectModel.IsInstallment);
            return objParam;
        }

        /// <summary>
        /// Keep this list in step with the insert builder: a field added to only one of them is
        /// saved on only one path.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(MDRTemplate objectModel)
        {
            DynamicParameters objParam = new DynamicParameters();
            objParam.Add(Id, objectModel.Id);
            objParam.Add(BankMDRTemplateId, objectModel.BankMDRTemplateId);
            objParam.Add(ChanelId, objectModel.ChanelId);
            objParam.Add(IsBinRule, objectModel.IsBinRule);
            objParam.Add(IsSeasonalRule, objectModel.IsSeasonalRule);
            objParam.Add(IsAmountRule, objectModel.IsAmountRule);
            objParam.Add(IsMIDRule, objectModel.IsMIDRule);
            objParam.Add(IsMCCRule, objectModel.IsMCCRule);
            objParam.Add(RuleOrder, objectModel.RuleOrder);
            objParam.Add(IsInstallment, objectModel.IsInstallment);
            return objParam;
        }
    }

}
