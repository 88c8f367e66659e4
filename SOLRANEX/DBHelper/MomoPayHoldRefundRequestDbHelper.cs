/*
 * Saves and reads hold refund request records through stored procedures.
 * SaveMomoPayHoldRefundRequest chooses insert or update from the entity's Id and builds its
 * parameters with the matching Wrape helper. GetByMerchantRefIdAndStatus lists the requests for
 * one merchant, optionally narrowed by status. The static fields hold the parameter names shared
 * by every method, so changing one here changes it in all calls.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class MomoPayHoldRefundRequestDbHelper
    {
        /// <summary>
        /// These are the names, including the @ prefix, under which each value is bound to the
        /// procedure's parameters.
        /// </summary>
        private static string Id = "@Id";
        private static string MerchantRefID = "@MerchantRefID";
        private static string TerminalNodeId = "@TerminalNodeId";
        private static string MasterTransactionId = "@MasterTransactionId";
        private static string RefundTransactionAmount = "@RefundTransactionAmount";
        private static string TransactionID = "@TransactionID";
        private static string Status = "@Status";

        public static long SaveMomoPayHoldRefundRequest(MomoPayHoldRefundRequest entity)
        {
            // Stays -1 when entity is null, and in that case no procedure runs.
            long id = -1;

            if (entity != null)
            {
                // An Id above 0 means an existing row to update, and an Id of 0 or less leads to
                // an insert. Either procedure's scalar result is converted to long with
                // Convert.ToInt64.
                if (entity.Id > 0)
                {
                    //update
                    var data = WrapeObjectUpdate(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayHoldRefundRequestUpdate.ToString(), data));
                }
                else
                {
                    //insert
                    var data = WrapeObjectInsert(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayHoldRefundRequestInsert.ToString(), data));
                }
            }
            return id;
        }

        public static List<MomoPayHoldRefundRequest> GetByMerchantRefIdAndStatus(long merchantRefId, RefundRequestStatus? status = null)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(MerchantRefID, merchantRefId);
            // A null status is still added, so the procedure receives a null Status parameter
            // rather than none.
            param.Add(Status, status);
            return DataAccessDapper.SelectList<MomoPayHoldRefundRequest>(true, Procedures.solranex_MomoPayGetHoldRefundByMerchantRefId, param);
        }
        
        #region Helper method
        private static DynamicParameters WrapeObjectUpdate(MomoPayHoldRefundRequest objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, objectModel.Id);
            param.Add(MerchantRefID, objectModel.MerchantRefID);
            param.Add(TerminalNodeId, objectModel.TerminalNodeId);
            param.Add(MasterTransactionId, objectModel.MasterTransactionId);
            param.Add(RefundTransactionAmount, objectModel.RefundTransactionAmount);
            param.Add(TransactionID, objectModel.TransactionID);
            param.Add(Status, objectModel.Status);
            return param;
        }
        /// <summary>
        /// These are the update parameters without Id, because the insert path is taken only when
        /// the Id is not positive.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(MomoPayHoldRefundRequest objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(MerchantRefID, objectModel.MerchantRefID);
            param.Add(TerminalNodeId, objectModel.TerminalNodeId);
            param.Add(MasterTransactionId, objectModel.MasterTransactionId);
            param.Add(RefundTransactionAmount, objectModel.RefundTransactionAmount);
            param.Add(TransactionID, objectModel.TransactionID);
            param.Add(Status, objectModel.Status);
            return param;
        }
        
        #endregion
    }
}
