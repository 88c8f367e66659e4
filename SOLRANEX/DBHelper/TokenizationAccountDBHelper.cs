/*
 * Inserts, updates and reads tokenization account records through stored procedures via
 * DataAccessDapper. SaveTokenizationAccount decides between update and insert from the entity's Id
 * and builds the parameters with the matching private wrapper. It returns the procedure's scalar
 * as a long. GetTokenizationAccount looks a record up by Id.
 */
#region Using Directives

using System;
using Common.DbPropertyLayer;
using Common.Exceptions;
using SOLRANEX.Data;
using Dapper;
using Common.Constants;
#endregion
namespace SOLRANEX.DBHelper
{
    #region TokenizationAccount Helper
    public class TokenizationAccountDBHelper
    {
        /// <summary>
        /// Parameter names shared by the save and lookup procedures, including the ones that carry
        /// the entity's SecretKey and ApiKey values.
        /// </summary>
        static string Id = "@Id";
        static string OperatorId = "@OperatorId";
        static string SecretKey = "@SecretKey";
        static string ApiKey = "@ApiKey";
        static string TokenizationType = "@TokenizationType";
        static string TokenId = "@TokenId";
        /// <param name="entity">Current TokenizationAccount entity</param>
        public static long SaveTokenizationAccount(TokenizationAccount entity)
        {
            // Returned as -1 when entity is null, before any database call.
            long returnVal = -1;
            if (entity != null)
            {
                // A positive Id means update, so Id = 3 goes to the update procedure; Id 0 or
                // below goes to insert.
                if (entity.Id > 0)
                {
                    var spParams=WrapeObjectUpdate(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TokenizationAccountUpdate.ToString(), spParams));
                }
                else
                {
                    var spParams=WrapeObjectInsert(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TokenizationAccountInsert.ToString(), spParams));
                }

            }

            return returnVal;
        }
        public static TokenizationAccount GetTokenizationAccount(long tokenizationAccountId)
        {
                var p = new DynamicParameters();
                // The account id is sent under the shared @Id name. What comes back for an unknown
                // id is decided by SelectSingleObject.
                p.Add(Id, tokenizationAccountId);
                return DataAccessDapper.SelectSingleObject<TokenizationAccount>(true, Procedures.solranex_TokenizationAccountSelect.ToString(), p);
        }
        /// <summary>
        /// Insert and update carry the same five fields, and update adds Id in front. Values are
        /// passed as held in the entity.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(TokenizationAccount objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(OperatorId, objectModel.OperatorId);
            parameters.Add(SecretKey, objectModel.SecretKey);
            parameters.Add(ApiKey, objectModel.ApiKey);
            parameters.Add(TokenizationType, objectModel.TokenizationType);
            parameters.Add(TokenId, objectModel.TokenId);
            return parameters;
        }
        private static DynamicParameters WrapeObjectUpdate(TokenizationAccount objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(OperatorId, objectModel.OperatorId);
            parameters.Add(SecretKey, objectModel.SecretKey);
            parameters.Add(ApiKey, objectModel.ApiKey);
            parameters.Add(TokenizationType, objectModel.TokenizationType);
            parameters.Add(TokenId, objectModel.TokenId);
            return parameters;
        }
    }
    #endregion
}
