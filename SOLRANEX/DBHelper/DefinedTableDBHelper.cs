/*
 * Reads and saves defined-table rows through named stored procedures, passing values to
 * DataAccessDapper in Dapper DynamicParameters objects. GetAllDefinedTables asks for the rows of
 * one table parameter. SaveDefinedTable sends an entity to the update or the insert procedure
 * depending on its Id, and a private wrapper builds the parameters for each case. The static
 * fields hold the parameter names that every method here shares, so changing one changes what each
 * call sends.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using System;
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class DefinedTableDBHelper
    {
        /// <summary>
        /// Each name includes its leading @ and is sent exactly as written, including the spelling
        /// of TableParamterId.
        /// </summary>
        private static string ID = "@ID";
        private static string TableParamterId = "@TableParamterId";
        private static string ColID = "@ColID";
        private static string Name = "@Name";
        private static string Label = "@Label";

        /// <summary>
       /// Get all defined tables of a table parameter
       /// </summary>
       /// <returns>DefinedTables</returns>
        public static List<DefinedTable> GetAllDefinedTables(int paramterId)
        {
            DynamicParameters param = new DynamicParameters();
            // The trailing nulls leave Dapper to infer the database type and to use its default
            // input direction. @ID is sent as null, so the request carries only the table
            // parameter id.
            param.Add(ID, null, null, null, null, null, null);
            param.Add(TableParamterId, paramterId, null, null, null, null, null);

            return DataAccessDapper.SelectList<DefinedTable>(true, Procedures.solranex_DefinedTableSelect.ToString(),
              param);
        }

        public static long SaveDefinedTable(DefinedTable entity)
        {
            // Stays -1 when entity is null, because no procedure is called in that case.
            long retId = -1;
            if (entity != null)
            {
                // An Id above zero counts as an existing row, so Id 12 goes to the update
                // procedure, while 0 or a negative Id goes to insert. Either scalar passes through
                // Convert.ToInt64, which turns a null result into 0.
                if (entity.Id > 0)
                {
                    DynamicParameters parUpdate = WrapeObjectUpdate(entity);
                    retId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_DefinedTableUpdate.ToString(),
                     parUpdate));
                }
                else
                {
                    DynamicParameters parInsert = WrapeObjectInsert(entity);

                    retId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_DefinedTableInsert.ToString(),
                      parInsert));
                }
            }
            return retId;
        }



        #region helpers
        private static DynamicParameters WrapeObjectUpdate(DefinedTable objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(ID, objectModel.Id, null, null, null, null, null);
            param.Add(TableParamterId, objectModel.TableParamterId, null, null, null, null, null);
            param.Add(ColID, objectModel.ColId, null, null, null, null, null);
            param.Add(Name, objectModel.Name, null, null, null, null, null);
            param.Add(Label, objectModel.Label, null, null, null, null, null);

            return param;
        }
        private static DynamicParameters WrapeObjectInsert(DefinedTable objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(TableParamterId, objectModel.TableParamterId, null, null, null, null, null);
            param.Add(ColID, objectModel.ColId, null, null, null, null, null);
            param.Add(Name, objectModel.Name, null, null, null, null, null);
            param.Add(Label, objectModel.Label, null, null, null, null, null);

            return param;
        }
        #endregion
    }
}
