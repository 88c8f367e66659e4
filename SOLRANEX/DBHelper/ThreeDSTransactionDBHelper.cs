/*
 * Stores a waiting 3-D Secure payment under its GUID, reads it back by that GUID, and later sets
 * its status by its numeric id. DA is an alias for SOLRANEX.Data.DataAccessDapper, the class every
 * call here goes through.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using DA = SOLRANEX.Data.DataAccessDapper;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// The pay-page card payments that wait for their card holder's 3-D Secure authentication (table ThreeDSTransaction).
    /// </summary>
    public class ThreeDSTransactionDBHelper
    {
        public static ThreeDSTransaction GetThreeDSTransaction(Guid txnGuid)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@TxnGuid", txnGuid);
            return DA.SelectSingleObject<ThreeDSTransaction>(true, Procedures.solranex_ThreeDSTransactionSelectByGuid, p);
        }

        /// <summary>
        /// Eleven named fields are sent, with no status parameter, and the insert's scalar is
        /// returned as the new id; a null entity throws before any call.
        /// </summary>
        public static long SaveThreeDSTransaction(ThreeDSTransaction entity)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@TxnGuid", entity.TxnGuid);
            p.Add("@MerchantRefId", entity.MerchantRefId);
            p.Add("@TerminalId", entity.TerminalId);
            p.Add("@GatewayType", entity.GatewayType);
            p.Add("@ThreeDSId", entity.ThreeDSId);
            p.Add("@ThreeDSXID", entity.ThreeDSXID);
            p.Add("@ThreeDSEnrolled", entity.ThreeDSEnrolled);
            p.Add("@PaymentServerURL", entity.PaymentServerURL);
            p.Add("@Command", entity.Command);
            p.Add("@ResponseURL", entity.ResponseURL);
            p.Add("@PaymentRequest", entity.PaymentRequest);
            return Convert.ToInt64(DA.ExecuteScalar(false, Procedures.solranex_ThreeDSTransactionInsert, p));
        }

        /// <summary>Sets the status of a waiting payment (once: answers false when it no longer waits).</summary>
        public static bool CompleteThreeDSTransaction(long txnId, int txnStatus)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@TxnId", txnId);
            p.Add("@TxnStatus", txnStatus);
            // The scalar is read as a count: a value above 0 gives true, while 0, or a null
            // scalar, which Convert.ToInt32 turns into 0, gives false.
            return Convert.ToInt32(DA.ExecuteScalar(false, Procedures.solranex_ThreeDSTransactionUpdateStatus, p)) > 0;
        }
    }
}
