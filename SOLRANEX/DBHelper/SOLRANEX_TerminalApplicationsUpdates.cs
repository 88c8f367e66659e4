/*
 * Saves terminal application update records through stored procedures, choosing between an update
 * call and an insert call by the entity's Id. SaveTerminalApplicationsUpdate is the only public
 * entry point. It has one of the two private builders turn the entity into Dapper parameters, runs
 * the matching procedure and converts the scalar it returns to a long. The static fields hold the
 * parameter names that both builders share.
 */
using System;
using Dapper;
using Common.DbPropertyLayer;
using SOLRANEX.Data;
using System.Data.Sql;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class TerminalApplicationsUpdatesDBHelper
    {
        /// <summary>
        /// Parameter names carry the '@' prefix and are shared by both builders, so renaming one
        /// here changes what both procedures receive.
        /// </summary>
        static string Id = "@Id";
        static string NodeId = "@NodeId";
        static string ApplicationVersionId = "@ApplicationVersionId";
        static string UpdateDate = "@UpdateDate";
        static string IsExecuted = "@IsExecuted";


        public static long SaveTerminalApplicationsUpdate(TerminalApplicationsUpdate entity)
        {
            // -1 is returned untouched when entity is null, so a caller can tell that no procedure
            // ran.
            long result = -1;
            if (entity != null)
            {
                // Any positive Id, for example 7, is treated as an existing row and goes to the
                // update procedure. An Id of 0 or below goes to the insert procedure.
                if (entity.Id > 0)
                {
                    DynamicParameters dynamicParameters = WrapeObjectUpdate(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalApplicationsUpdatesUpdate.ToString(), dynamicParameters));
                }
                else
                {
                    DynamicParameters dynamicParameters = WrapeObjectInsert(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalApplicationsUpdatesInsert.ToString(), dynamicParameters));
                }
            }
            return result;
        }
        private static DynamicParameters WrapeObjectUpdate(TerminalApplicationsUpdate objectModel)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add(Id, objectModel.Id);
            dynamicParameters.Add(NodeId, objectModel.NodeId);
            dynamicParameters.Add(ApplicationVersionId, objectModel.ApplicationVersionId);
            dynamicParameters.Add(UpdateDate, objectModel.UpdateDate);
            dynamicParameters.Add(IsExecuted, objectModel.IsExecuted);
            return dynamicParameters;
        }
        /// <summary>
        /// Holds the same parameters as the update builder but without Id, so the insert procedure
        /// gets only the four data values.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(TerminalApplicationsUpdate objectModel)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add(NodeId, objectModel.NodeId);
            dynamicParameters.Add(ApplicationVersionId, objectModel.ApplicationVersionId);
            dynamicParameters.Add(UpdateDate, objectModel.UpdateDate);
            dynamicParameters.Add(IsExecuted, objectModel.IsExecuted);
            return dynamicParameters;
        }
    }
}
