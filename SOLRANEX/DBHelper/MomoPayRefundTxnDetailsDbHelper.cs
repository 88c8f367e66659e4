/*
 * Saves and lists MomoPay refund transaction details through stored procedures.
 * SaveMomoPayRefundTxnDetails updates when the entity has a positive Id and inserts otherwise. Its
 * private wrappers send stage, status, reason, the merchant, terminal and transaction references,
 * the date and four amounts. GetAllMomoPayRefundTxnsDetails passes paging and filter values from
 * its model to a listing procedure.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using SOLRANEX.Data;
using Dapper;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public class MomoPayRefundTxnDetailsDbHelper
    {
        /// <summary>
        /// Parameter names shared by the list query and both wrappers, so a rename here changes the
        /// bound name everywhere in this class.
        /// </summary>
        private static string Id = "@Id";
        private static string Stage = "@Stage";
        private static string Status = "@Status";
        private static string Reason = "@Reason";
        private static string MerchantRefId = "@MerchantRefId";
        private static string TerminalNodeId = "@TerminalNodeId";
        private static string TransactionId = "@TransactionId";
        private static string MasterTransactionId = "@MasterTransactionId";
        /// <summary>
        /// Inside this class the name DateTime means this string and hides System.DateTime; a
        /// DateTime-typed variable here would need the full System.DateTime name.
        /// </summary>
        private static string DateTime = "@DateTime";
        /// <summary>
        /// Paging names, used only by the list query.
        /// </summary>
        private static string DisplayLength = "@DisplayLength";
        private static string DisplayStart = "@DisplayStart";
        private static string TransactionAmount = "@TransactionAmount";
        private static string TransactionDeliveryAmount = "@TransactionDeliveryAmount";
        private static string TransactionLogisticFees = "@TransactionLogisticFees";
        private static string TransactionCommissionAmount = "@TransactionCommissionAmount";

        /// <summary>
        /// Returns -1 for a null entity, otherwise the procedure's scalar as long. Id 3 updates row
        /// 3 with thirteen parameters; Id 0 inserts twelve and leaves Id out.
        /// </summary>
        public static long SaveMomoPayRefundTxnDetails(MomoPayRefundTxnDetails entity)
        {
            long returnId = -1;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters wrapper = WrapeObjectUpdate(entity);
                    returnId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayRefundTxnDetailsUpdate.ToString(), wrapper));
                }
                else
                {
                    DynamicParameters wrapper = WrapeObjectInsert(entity);
                    returnId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayRefundTxnDetailsInsert.ToString(), wrapper));
                }
            }

            return returnId;
        }

        /// <summary>
        /// A null model throws NullReferenceException at the first property read. Values are sent
        /// unchecked: for example, DisplayStart 20 and DisplayLength 10 go through as given, and
        /// any paging or filtering on them is up to the procedure.
        /// </summary>
        public static List<MomoPayRefundTxnDetails> GetAllMomoPayRefundTxnsDetails(GetAllMomoPayRefundTxnsDetailsModel model)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(DisplayLength, model.DisplayLength);
            param.Add(DisplayStart, model.DisplayStart);
            param.Add(MerchantRefId, model.MerchantRefId);
            param.Add(TerminalNodeId, model.TerminalNodeId);
            param.Add(TransactionId, model.TransactionId);
            param.Add(MasterTransactionId, model.MasterTransactionId);
            // No amounts are sent here; only paging, the references and the date reach the listing
            // procedure.
            param.Add(DateTime, model.DateTime);

            return DataAccessDapper.SelectList<MomoPayRefundTxnDetails>(true, Procedures.solranex_SelectAllMomoPayRefundTxnDetails.ToString(), param);
        }

        private static DynamicParameters WrapeObjectInsert(MomoPayRefundTxnDetails objectModel)
        {
            var wrapper = new DynamicParameters();
            wrapper.Add(Stage, objectModel.Stage);
            wrapper.Add(Status, objectModel.Status);
            wrapper.Add(Reason, objectModel.Reason);
            wrapper.Add(MerchantRefId, objectModel.MerchantRefId);
            wrapper.Add(TerminalNodeId, objectModel.TerminalNodeId);
            wrapper.Add(TransactionId, objectModel.TransactionId);
            wrapper.Add(MasterTransactionId, objectModel.MasterTransactionId);
            wrapper.Add(DateTime, objectModel.DateTime);
            // The four amounts follow the date; the update wrapper sends the same list after Id.
            wrapper.Add(TransactionAmount, objectModel.TransactionAmount);
            wrapper.Add(TransactionDeliveryAmount, objectModel.TransactionDeliveryAmount);
            wrapper.Add(TransactionLogisticFees, objectModel.TransactionLogisticFees);
            wrapper.Add(TransactionCommissionAmount, objectModel.TransactionCommissionAmount);
            return wrapper;
        }

        private static DynamicParameters WrapeObjectUpdate(MomoPayRefundTxnDetails objectModel)
        {
            var wrapper = new DynamicParameters();
            wrapper.Add(Id, objectModel.Id);
            wrapper.Add(Stage, objectModel.Stage);
            wrapper.Add(Status, objectModel.Status);
            wrapper.Add(Reason, objectModel.Reason);
            wrapper.Add(MerchantRefId, objectModel.MerchantRefId);
            wrapper.Add(TerminalNodeId, objectModel.TerminalNodeId);
            wrapper.Add(TransactionId, objectModel.TransactionId);
            wrapper.Add(MasterTransactionId, objectModel.MasterTransactionId);
            wrapper.Add(DateTime, objectModel.DateTime);
            wrapper.Add(TransactionAmount, objectModel.TransactionAmount);
            wrapper.Add(TransactionDeliveryAmount, objectModel.TransactionDeliveryAmount);
            wrapper.Add(TransactionLogisticFees, objectModel.TransactionLogisticFees);
            wrapper.Add(TransactionCommissionAmount, objectModel.TransactionCommissionAmount);
            return wrapper;
        }
    }
}
