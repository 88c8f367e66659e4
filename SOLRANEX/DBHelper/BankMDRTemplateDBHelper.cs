/*
 * Loads, saves and searches BankMDRTemplate rows through stored procedures executed by
 * DataAccessDapper. The save path sets the entity's dates, and on insert its deleted flag, before
 * handing it to one of two parameter builders. The two builders send different column sets, so
 * some fields are sent only when a row is first inserted. Search passes the request's paging,
 * sorting and filter values straight to the search procedure.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.BankMessages;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class BankMDRTemplateDBHelper
    {

        #region Parameter Constants
        static string Id = "@Id";
        static string BankId = "@BankId";
        static string TemplateName = "@TemplateName";
        static string IsDeleted = "@IsDeleted";
        static string CreateDate = "@CreateDate";
        static string UpdateDate = "@UpdateDate";
        static string TerminalTypeId = "@TerminalTypeId";
        #endregion


        /// <summary>
        /// Sends both the template Id and the BankId to the select procedure and returns the single
        /// object DataAccessDapper maps from its result.
        /// </summary>
        public static BankMDRTemplate GetBankMDRTemplate(long id, long bankId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", id);
            parameters.Add("@BankId", bankId);
            return DataAccessDapper.SelectSingleObject<BankMDRTemplate>(true,
                 Procedures.solranex_BankMDRTemplateSelectById.ToString(), parameters);
        }

        /// <summary>
        /// Mutates the entity passed in. Update sets UpdateDate to local now. Insert sets
        /// CreateDate and UpdateDate and forces IsDeleted to false, overwriting whatever the caller
        /// set. A null entity returns -1 without a call. The scalar goes through Convert.ToInt32
        /// before it is widened to long, so it must fit in 32 bits.
        /// </summary>
        public static long SaveBankMDRTemplate(BankMDRTemplate entity)
        {
            long result = -1;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    entity.UpdateDate = DateTime.Now;
                    DynamicParameters objParam = WrapeObjectUpdate(entity);
                    result = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankMDRTemplateUpdate.ToString(), objParam));
                }
                else
                {
                    // DateTime.Now is read separately for each field, so CreateDate and UpdateDate
                    // can differ by a few ticks.
                    entity.CreateDate = DateTime.Now;
                    entity.UpdateDate = DateTime.Now;
                    entity.IsDeleted = false;
                    DynamicParameters objParam = WrapeObjectInsert(entity);
                    result = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankMDRTemplateInsert.ToString(), objParam));
                }
            }
            return result;
        }
        /// <summary>
        /// request must not be null, because its fields are read directly. All six values are
        /// passed through unchanged.
        /// </summary>
        public static List<SearchBankMDRTemplate> SearchBankMDRTemplate(SearchBankMDRTemplateReq request)
        {
            var parameters = new DynamicParameters();
            
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);

            parameters.Add("@BankId", request.BankId);
            parameters.Add("@TemplateName", request.TemplateName);
            
            return DataAccessDapper.SelectList<SearchBankMDRTemplate>(true,
                 Procedures.solranex_BankMDRTemplateSearch.ToString(), parameters);
        }

        private static DynamicParameters WrapeObjectInsert(BankMDRTemplate objectModel)
        {
            DynamicParameters objParam = new DynamicParameters();
            objParam.Add(BankId, objectModel.BankId);
            objParam.Add(TemplateName, objectModel.TemplateName);
            objParam.Add(IsDeleted, objectModel.IsDeleted);
            objParam.Add(CreateDate, objectModel.CreateDate);
            objParam.Add(UpdateDate, objectModel.UpdateDate);
            objParam.Add(TerminalTypeId, objectModel.TerminalTypeId);
            return objParam;
        }

        /// <summary>
        /// Update omits BankId, CreateDate and TerminalTypeId, so changes to those on an entity
        /// with Id &gt; 0 are not sent to the update procedure.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(BankMDRTemplate objectModel)
        {
            DynamicParameters objParam = new DynamicParameters();
            objParam.Add(Id, objectModel.Id);
            objParam.Add(TemplateName, objectModel.TemplateName);
            objParam.Add(IsDeleted, objectModel.IsDeleted);
            objParam.Add(UpdateDate, objectModel.UpdateDate);
            return objParam;
        }
    }

}
