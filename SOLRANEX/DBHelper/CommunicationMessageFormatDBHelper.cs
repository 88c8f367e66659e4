/*
 * Fetches one communication message format record by its id through a stored procedure. Also
 * declares SQL parameter names for a format's id, name, label and message type.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Dapper;
using SOLRANEX.Data;
using static Common.Constants.Procedures;

namespace SOLRANEX.DBHelper
{
    public class CommunicationMessageFormatDBHelper
    {
        static string Id = "@Id";
        static string Name = "@Name";
        static string Label = "@Label";
        static string MessageTypeId = "@MessageTypeId";

        public static CommunicationMessageFormat GetCommunicationMessageFormat(int id)
        {
            DynamicParameters databaseParameters = new DynamicParameters();
            databaseParameters.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<CommunicationMessageFormat>(true, solranex_CommunicationMessageFormatSelect.ToString(), databaseParameters);
        }
    }
}
