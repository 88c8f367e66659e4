/*
 * Reads and saves terminal model rows through stored procedures called via Dapper. Each public
 * method builds a DynamicParameters set and passes it to DataAccessDapper with a procedure name
 * taken from the Procedures enum. Lookups return one mapped object or a list. Saving chooses
 * update or insert by Id and returns the procedure's scalar as a long, and the two private
 * builders take their parameter names from the static fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class TerminalModelDBHelper
    {
        /// <summary>
        /// These names are used only by the private builders, while the read methods spell the same
        /// names as literals, so a rename must change both places.
        /// </summary>
        static string Id = "@Id";
        static string ModelName = "@ModelName";
        static string TerminalTemplate_Id = "@TerminalTemplate_Id";
        static string TerminalTypeId = "@TerminalTypeId";
        public static TerminalModel GetTerminalModel(string modelName)
        {
            int? id = null;
            DynamicParameters param = new DynamicParameters();
            // @Id is sent as null so only @ModelName carries a value, while GetAllTerminalModels
            // calls the same procedure with both parameters null.
            param.Add("@Id", id);
            param.Add("@ModelName", modelName);
            return DataAccessDapper.SelectSingleObject<TerminalModel>(true, Procedures.solranex_TerminalModelSelect.ToString(), param);
        }

        public static List<TerminalModel> GetAllTerminalModels()
        {
            int? id = null;
            int? modelName = null;
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            param.Add("@ModelName", modelName);

            return DataAccessDapper.SelectList<TerminalModel>(true, Procedures.solranex_TerminalModelSelect.ToString(), param);
        }

        public static long SaveTerminalModel(TerminalModel entity)
        {
            // The result stays -1 when entity is null, and no database call is made. Otherwise it
            // holds the procedure's scalar converted with Convert.ToInt64, so a scalar of 7 yields
            // 7.
            long isSuccess = -1;
            if (entity != null)
            {
                // A positive Id takes the update path, while an Id of 0 or below inserts, so a new
                // entity must keep its Id at 0 or lower.
                if (entity.Id > 0)
                {
                    DynamicParameters param = WrapeObjectUpdate(entity);
                    isSuccess = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalModelUpdate.ToString(), param));
                }
                else
                {
                    DynamicParameters param = WrapeObjectInsert(entity);
                    isSuccess = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalModelInsert.ToString(), param));
                }
            }
            return isSuccess;
        }

        private static DynamicParameters WrapeObjectUpdate(TerminalModel objectModel)
        {
            DynamicParameters result = new DynamicParameters();
            result.Add(TerminalModelDBHelper.Id, objectModel.Id);
            result.Add(TerminalModelDBHelper.ModelName, objectModel.ModelName);
            result.Add(TerminalModelDBHelper.TerminalTemplate_Id, objectModel.TerminalTemplate_Id);
            result.Add(TerminalModelDBHelper.TerminalTypeId, objectModel.TerminalTypeId);
            return result;
        }

        private static DynamicParameters WrapeObjectInsert(TerminalModel objectModel)
        {
            DynamicParameters result = new DynamicParameters();
            result.Add(TerminalModelDBHelper.ModelName, objectModel.ModelName);
            result.Add(TerminalModelDBHelper.TerminalTemplate_Id, objectModel.TerminalTemplate_Id);
            result.Add(TerminalModelDBHelper.TerminalTypeId, objectModel.TerminalTypeId);
            return result;
        }
    }
}
