/*
 * Reads the parameter rows of one configuration profile through a stored procedure.
 */
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;
using static Common.Constants.Procedures;

namespace SOLRANEX.DBHelper
{
    public class ParametersDBHelper
    {
        public static List<Parameter> GetAllParameters(int configurationProfileId)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add("@ConfigurationProfileId", configurationProfileId);
            // The procedure name resolves through the static import of Procedures.
            return DataAccessDapper.SelectList<Parameter>(true, solranex_ParametersSelect.ToString(), databaseParameters);
        }
    }
}
