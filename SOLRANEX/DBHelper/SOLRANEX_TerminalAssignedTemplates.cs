/*
 * Reads, deletes and saves the links between terminal nodes and templates through stored
 * procedures. Both lookups call the same select procedure with all three filter parameters. Each
 * sets only the value it searches by and sends the other two as null. SaveTerminalAssignedTemplate
 * picks the update or insert procedure by Id and uses one of the two private parameter builders.
 * Delete sends only the Id.
 */
using System;
using System.Collections.Generic;
using Dapper;
using Common.DbPropertyLayer;
using SOLRANEX.Data;
using System.Data.Sql;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class TerminalAssignedTemplatesDBHelper
    {
        /// <summary>
        /// Named parameters used by the save builders. The lookup and delete methods spell the same
        /// names as literals instead.
        /// </summary>
        static string Id = "@Id";
        static string TerminalNodeId = "@TerminalNodeId";
        static string TerminalTemplateId = "@TerminalTemplateId";

        public static List<TerminalAssignedTemplate> GetTemplateAssignedTerminals(int terminalTemplateId)
        {
            // These are typed as int? so the unused filters go to the procedure as null values
            // instead of being left out of the call.
            int? id = null;
            int? terminalNodeId = null;
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@Id", id);
            parameters.Add("@TerminalTemplateId", terminalTemplateId);
            parameters.Add("@TerminalNodeId", terminalNodeId);
            // Lists the assignments that match this template. GetTerminalAssignedTemplates below
            // does the mirror search by terminal node with the same procedure.
            return DataAccessDapper.SelectList<TerminalAssignedTemplate>(true, Procedures.solranex_TerminalAssignedTemplatesSelect.ToString(), parameters);
        }

        public static List<TerminalAssignedTemplate> GetTerminalAssignedTemplates(int terminalNodeId)
        {
            int? id = null;
            int? terminalTemplateId = null;
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@Id", id);
            parameters.Add("@TerminalTemplateId", terminalTemplateId);
            parameters.Add("@TerminalNodeId", terminalNodeId);
            return DataAccessDapper.SelectList<TerminalAssignedTemplate>(true, Procedures.solranex_TerminalAssignedTemplatesSelect.ToString(), parameters);
        }

        public static bool Delete(TerminalAssignedTemplate entity)
        {
            DynamicParameters parameters = new DynamicParameters();
            // Only Id is sent, so entity must be non-null and have its Id set. The returned bool
            // is whatever ExecuteNoneQuery reports.
            parameters.Add("@Id", entity.Id);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TerminalAssignedTemplatesDelete.ToString(), parameters);
        }

        public static long SaveTerminalAssignedTemplate(TerminalAssignedTemplate entity)
        {
            long result = -1;
            if (entity != null)
            {
                // Id 12 updates row 12. Id 0 inserts a new link, and the scalar the procedure
                // returns becomes the result. A null entity skips both calls and returns -1.
                if (entity.Id > 0)
                {
                    DynamicParameters dynamicParameters = WrapeObjectUpdate(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalAssignedTemplatesUpdate.ToString(), dynamicParameters));
                }
                else
                {
                    DynamicParameters dynamicParameters = WrapeObjectInsert(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalAssignedTemplatesInsert.ToString(), dynamicParameters));
                }
            }
            return result;
        }
        private static DynamicParameters WrapeObjectUpdate(TerminalAssignedTemplate objectModel)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add(Id, objectModel.Id);
            dynamicParameters.Add(TerminalNodeId, objectModel.TerminalNodeId);
            dynamicParameters.Add(TerminalTemplateId, objectModel.TerminalTemplateId);
            return dynamicParameters;
        }
        private static DynamicParameters WrapeObjectInsert(TerminalAssignedTemplate objectModel)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add(TerminalNodeId, objectModel.TerminalNodeId);
            dynamicParameters.Add(TerminalTemplateId, objectModel.TerminalTemplateId);
            return dynamicParameters;
        }
    }
}
