/*
 * Reads, deletes and saves the parameter values stored for a configuration profile, using stored
 * procedures run by DataAccessDapper. A single value is looked up by profile id and parameter
 * name, and the full list by profile id alone. Saving picks update or insert by the entity's Id.
 * Both save paths build their Dapper parameters in private helpers that take their names from the
 * static fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using static Common.Constants.Procedures;

namespace SOLRANEX.DBHelper
{
    public class ConfigurationProfileParamtersDBHelper
    {
        /// <summary>
        /// The SQL names ColoumnID and RowID end in upper-case ID, while the model properties they
        /// carry are ColoumnId and RowId.
        /// </summary>
        static string Id = "@Id";
        static string ConfigurationProfileId = "@ConfigurationProfileId";
        static string ParameterId = "@ParameterId";
        static string ParamterValue = "@ParamterValue";
        static string ColoumnID = "@ColoumnID";
        static string RowID = "@RowID";

        /// <summary>
        /// The enum value is sent as its member name through ToString, so renaming an enum member
        /// changes the name the procedure is asked to match.
        /// </summary>
        public static ConfigurationProfileParamter GetConfigurationProfileParamter(int configurationProfileId, ConfigParametersEnum param)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add("@ConfigurationProfileId", configurationProfileId);
            databaseParameters.Add("@ParamName", param.ToString());
            return DataAccessDapper.SelectSingleObject<ConfigurationProfileParamter>(true, solranex_ConfProfileParamSelectByName.ToString(), databaseParameters);
        }

        public static List<ConfigurationProfileParamter> GetAllConfigurationProfileParamters(int configurationProfileId)
        {
            
            DynamicParameters databaseParameters = new DynamicParameters();
            // @Id is sent as null next to the profile id, so the same select procedure receives no
            // specific parameter id.
            databaseParameters.Add("@Id", null);
            databaseParameters.Add("@ConfigurationProfileId", configurationProfileId);
            return DataAccessDapper.SelectList<ConfigurationProfileParamter>(true, solranex_ConfigurationProfileParamtersSelect.ToString(), databaseParameters);
        }

        /// <summary>
        /// Unlike the save method, there is no null check here: a null entity throws when its Id is
        /// read. The bool result is whatever ExecuteNoneQuery reports.
        /// </summary>
        public static bool DeleteConfigurationProfileParamter(ConfigurationProfileParamter entity)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add("@Id", entity.Id);
            return DataAccessDapper.ExecuteNoneQuery(false, solranex_ConfigurationProfileParamtersDelete.ToString(), databaseParameters);
        }

        public static long SaveConfigurationProfileParamter(ConfigurationProfileParamter entity)
        {
            // -1 means the entity was null and nothing was run. An Id above zero updates, and an
            // Id of zero or below inserts. The scalar result is converted to a long, so a null
            // scalar becomes 0.
            long result = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters databaseParameters = WrapeObjectUpdate(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, solranex_ConfigurationProfileParamtersUpdate.ToString(), databaseParameters));
                }
                else
                {
                    DynamicParameters databaseParameters = WrapeObjectInsert(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, solranex_ConfigurationProfileParamtersInsert.ToString(), databaseParameters));
                }
            }
            return result;
        }

        /// <summary>
        /// The update carries Id together with every value field.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(ConfigurationProfileParamter objectModel)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add(Id, objectModel.Id);
            databaseParameters.Add(ConfigurationProfileId, objectModel.ConfigurationProfileId);
            databaseParameters.Add(ParameterId, objectModel.ParameterId);
            databaseParameters.Add(ParamterValue, objectModel.ParamterValue);
            databaseParameters.Add(ColoumnID, objectModel.ColoumnId);
            databaseParameters.Add(RowID, objectModel.RowId);
            return databaseParameters;
        }
        /// <summary>
        /// The insert sends the same value fields as the update, but without Id.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(ConfigurationProfileParamter objectModel)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add(ConfigurationProfileId, objectModel.ConfigurationProfileId);
            databaseParameters.Add(ParameterId, objectModel.ParameterId);
            databaseParameters.Add(ParamterValue, objectModel.ParamterValue);
            databaseParameters.Add(ColoumnID, objectModel.ColoumnId);
            databaseParameters.Add(RowID, objectModel.RowId);
            return databaseParameters;
        }
    }
}
