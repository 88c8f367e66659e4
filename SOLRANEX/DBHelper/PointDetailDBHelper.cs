/*
 * Builds Dapper parameter sets for PointDetail rows and runs stored procedures through
 * DataAccessDapper. There is one lookup, keyed by a point transaction id and a card transaction
 * id, and one insert. SavePointDetail passes the entity to WrapeObjectInsert and converts the
 * procedure's scalar result to a long. The procedure name comes from the matching Procedures
 * member's ToString().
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
    #region PointDetail Helper
    public class PointDetailDBHelper
    {
        /// <summary>
        /// Parameter names shared by the lookup and the insert. Each string must match a parameter
        /// name declared by the stored procedure.
        /// </summary>
        private const string PointTransactionId = "@PointTransactionId";
        private const string CardTransactionId = "@CardTransactionId";
        private const string RedeemedTouchPoints = "@RedeemedTouchPoints";
        private const string TotalAmountByPoint = "@TotalAmountByPoint";
        private const string TotalAmountByCard = "@TotalAmountByCard";

        public static PointDetail GetPointDetail(long? pointTransactionId, long? cardTransactionId)
        {
                // Both ids are nullable and are added even when null, in which case Dapper sends a
                // database null. How the procedure treats a missing id is decided there.
                var p = new DynamicParameters();
                p.Add(PointTransactionId, pointTransactionId);
                p.Add(CardTransactionId, cardTransactionId);
                return DataAccessDapper.SelectSingleObject<PointDetail>(true, Procedures.solranex_PointDetailSelect.ToString(), p);
        }

        /// <summary>
        /// Method for inserting new PointDetail
        /// </summary>
        /// <param name="entity">Current PointDetail entity</param>
        public static long SavePointDetail(PointDetail entity)
        {
            // Stays -1 for a null entity, so callers can tell that no insert ran.
            long returnVal = -1;
            if (entity != null)
            {
                var spParams=WrapeObjectInsert(entity);
                returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_PointDetailInsert.ToString(), spParams));
            }

            return returnVal;
        }

        /// <summary>
        /// Protected rather than private, so a derived helper can reuse the same insert parameter
        /// set.
        /// </summary>
        protected static DynamicParameters WrapeObjectInsert(PointDetail objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(PointTransactionId, objectModel.PointTransactionId);
            parameters.Add(CardTransactionId, objectModel.CardTransactionId);
            parameters.Add(RedeemedTouchPoints, objectModel.RedeemedTouchPoints);
            parameters.Add(TotalAmountByCard, objectModel.TotalAmountByCard);
            parameters.Add(TotalAmountByPoint, objectModel.TotalAmountByPoint);
            return parameters;
        }
    }
    #endregion
}
