/*
 * Reads, searches and saves terminal templates through stored procedures called via Dapper and
 * DataAccessDapper. Two lookups share one select procedure, each filling either @Id or
 * @ConfProfileId and sending the other as null. Other procedures return a default template or
 * check an id and name pair. Two paged searches copy display, sort and filter values from request
 * objects, and saving picks update or insert by Id, with the private builders supplying the
 * parameters.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.TerminalMessages;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class TerminalTemplateDBHelper
    {
        static string Id = "@Id";
        static string TemplateName = "@TemplateName";
        static string ConfigurationProfile_Id = "@ConfigurationProfile_Id";
        static string IsDeleted = "@IsDeleted";
        static string BankId = "@BankId";
        static string TerminalType_Id = "@TerminalType_Id";
        public static TerminalTemplate GetTerminalTemplate(long id)
        {
            // This value is sent as null so only @Id carries a value, while
            // GetTerminalTemplateByCFP fills @ConfProfileId and leaves @Id null instead.
            int? configId = null;
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            param.Add("@ConfProfileId", configId);
            return DataAccessDapper.SelectSingleObject<TerminalTemplate>(true, Procedures.solranex_TerminalTemplateSelect.ToString(), param);
        }
        public static TerminalTemplate GetTerminalDefaultTemplate(long id)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<TerminalTemplate>(true, Procedures.solranex_TerminalDefaultTemplateSelect.ToString(), param);
        }

        /// <summary>
        /// Returns the single template that the check procedure yields for this id and name pair,
        /// with both values passed as given, including an id of 0.
        /// </summary>
        public static TerminalTemplate CheckTerminalTemplateName(long id, string templateName)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            param.Add("@TemplateName", templateName);
            return DataAccessDapper.SelectSingleObject<TerminalTemplate>(true, Procedures.solranex_TerminalTemplateCheckExists.ToString(), param);
        }

        public static TerminalTemplate GetTerminalTemplateByCFP(int configurationProfileId)
        {
            int? configId = null;
            DynamicParameters param = new DynamicParameters();
            // The variable named configId is the null sent as @Id here, while the real profile id
            // goes to @ConfProfileId.
            param.Add("@Id", configId);
            param.Add("@ConfProfileId", configurationProfileId);
            return DataAccessDapper.SelectSingleObject<TerminalTemplate>(true, Procedures.solranex_TerminalTemplateSelect.ToString(), param);
        }

        public static List<SearchTerminalTemplate> SearchTerminalTemplate(SearchTerminalTemplateReq request)
        {
            // Paging and sorting values pass unchanged from the request, and a null request throws
            // NullReferenceException at the first property read.
            DynamicParameters param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength);
            param.Add("@DisplayStart", request.DisplayStart);
            param.Add("@SortCol", request.SortCol);
            param.Add("@SortDir", request.SortDir);
            param.Add("@BankId", request.BankId);
            param.Add("@TerminalTypeId", request.TerminalTypeId);
            return DataAccessDapper.SelectList<SearchTerminalTemplate>(true, Procedures.solranex_TerminalTemplateSearch.ToString(), param);
        }
        /// <summary>
        /// Follows the same paging pattern as SearchTerminalTemplate but filters by template id and
        /// the IsUpdated flag instead of bank and terminal type.
        /// </summary>
        public static List<SearchUpdateTerminalState> SearchUpdateTerminalState(SearchUpdateTerminalStateReq request)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength);
            param.Add("@DisplayStart", request.DisplayStart);
            param.Add("@SortCol", request.SortCol);
            param.Add("@SortDir", request.SortDir);
            param.Add("@TerminalTemplateId", request.TerminalTemplateId);
            param.Add("@IsUpdated", request.IsUpdated);
            return DataAccessDapper.SelectList<SearchUpdateTerminalState>(true, Procedures.solranex_UpdateTerminalStateSearch.ToString(), param);
        }
        public static long SaveTerminalTemplate(TerminalTemplate entity)
        {
            // The result is -1 when entity is null. Otherwise it is the scalar from the update or
            // insert procedure, converted with Convert.ToInt64.
            long isSuccess = -1;
            if (entity != null)
            {
                // A positive Id updates and 0 or below inserts. For example, Id 12 runs the update
                // procedure with @Id set to 12, while Id 0 runs the insert with no @Id at all.
                if (entity.Id > 0)
                {
                    DynamicParameters param = WrapeObjectUpdate(entity);
                    isSuccess = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalTemplateUpdate.ToString(), param));
                }
                else
                {
                    DynamicParameters param = WrapeObjectInsert(entity);
                    isSuccess = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalTemplateInsert.ToString(), param));
                }
            }
            return isSuccess;
        }

        private static DynamicParameters WrapeObjectUpdate(TerminalTemplate objectModel)
        {
            DynamicParameters result = new DynamicParameters();
            result.Add(TerminalTemplateDBHelper.Id, objectModel.Id);
            result.Add(TerminalTemplateDBHelper.TemplateName, objectModel.TemplateName);
            result.Add(TerminalTemplateDBHelper.ConfigurationProfile_Id, objectModel.ConfigurationProfile_Id);
            result.Add(TerminalTemplateDBHelper.IsDeleted, objectModel.IsDeleted);
            result.Add(TerminalTemplateDBHelper.BankId, objectModel.BankId);
            result.Add(TerminalTemplateDBHelper.TerminalType_Id, objectModel.TerminalType_Id);
            return result;
        }

        private static DynamicParameters WrapeObjectInsert(TerminalTemplate objectModel)
        {
            DynamicParameters result = new DynamicParameters();
            result.Add(TerminalTemplateDBHelper.TemplateName, objectModel.TemplateName);
            result.Add(TerminalTemplateDBHelper.ConfigurationProfile_Id, objectModel.ConfigurationProfile_Id);
            result.Add(TerminalTemplateDBHelper.IsDeleted, objectModel.IsDeleted);
            result.Add(TerminalTemplateDBHelper.BankId, objectModel.BankId);
            result.Add(TerminalTemplateDBHelper.TerminalType_Id, objectModel.TerminalType_Id);
            return result;
        }
    }
}
