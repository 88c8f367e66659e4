/*
 * Records an approval pipeline's error message, with its request date and checker, through a
 * single insert procedure and returns the new row's id.
 */
using Dapper;
using SOLRANEX.Data;
using System;
using Common.DbPropertyLayer;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class ApprovalPipelineErrorsDBHelper
    {
        #region Parameter Constants
        static string PipelineId = "@PipelineId";
        static string MessageError = "@MessageError";
        static string RequestDate = "@RequestDate";
        static string CheckerId = "@CheckerId";
        #endregion

        public static long SaveApprovalPipelineError(ApprovalPipelineErrors entity)
        {
            // The result stays -1 when the entity is null, and nothing is written.
            long result = -1;
            if (entity != null)
            {
                var parameters = new DynamicParameters();
                parameters.Add(PipelineId, entity.PipelineId);
                parameters.Add(MessageError, entity.MessageError);
                parameters.Add(RequestDate, entity.RequestDate);
                parameters.Add(CheckerId, entity.CheckerId);
                // The insert procedure's scalar result is converted to long and returned as the
                // id.
                result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ApprovalPipelineErrorsInsert.ToString(), parameters));
            }
            return result;
        }
    }
}
