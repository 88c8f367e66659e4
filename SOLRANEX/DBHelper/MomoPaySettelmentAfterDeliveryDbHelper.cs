/*
 * Saves and fetches MomoPaySettelmentAfterDelivery records by calling stored procedures through
 * DataAccessDapper, each call binding values under the string constants below as Dapper parameter
 * names. Lookups filter by transaction id, by master transaction id with an optional merchant
 * reference, by row id, by original id, or by a set of delivery, commission and logistic-fee
 * original ids, and return one record or a list. SaveMomoPaySettelmentAfterDelivery chooses insert
 * or update from the entity's Id and fills parameters through the private wrap helpers, which send
 * the same fields apart from Id. Nothing is cached; every call goes to the database.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class MomoPaySettelmentAfterDeliveryDbHelper
    {
        #region Attr Names
        /// <summary>
        /// Parameter names for the stored procedures. Each must match the name the procedure
        /// declares, so renaming one here changes what the procedure receives. All are private
        /// except Source.
        /// </summary>
        private static string Id = "Id";
        private static string OriginalId = "OriginalId";
        private static string MasterTransactionId = "MasterTransactionId";
        private static string TransactionId = "TransactionId";
        private static string MerchantRefId = "MerchantRefId";
        private static string TerminalNodeId = "TerminalNodeId";
        private static string Amount = "Amount";
        private static string IsSettled = "IsSettled";
        private static string IsRefund = "IsRefund";
        private static string DeliveryOriginalId = "DeliveryOriginalId";
        private static string DeliveryAmount = "DeliveryAmount";
        private static string CommissionOriginalId = "CommissionOriginalId";
        private static string CommissionAmount = "CommissionAmount";
        private static string LogisticFeesOriginalId = "LogisticFeesOriginalId";
        private static string LogisticFeesAmount = "LogisticFeesAmount";
        private static string DiscountOriginalId = "DiscountOriginalId";
        private static string DiscountAmount = "DiscountAmount";
        /// <summary>
        /// Public, unlike the other names, and bound from the entity's lowercase source property in
        /// both wrap helpers.
        /// </summary>
        public static string Source = "Source";
        #endregion

        #region No Tran

        /// <summary>
        /// When no merchantRefId is given, the MerchantRefId parameter is still added with a null
        /// value, so the procedure always receives both filters.
        /// </summary>
        public static MomoPaySettelmentAfterDelivery GetByTxnIdAndMerchantRefId(long transactionId, long? merchantRefId = null)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(TransactionId, transactionId);
            p.Add(MerchantRefId, merchantRefId);
            // Reads at most one record; the procedure is passed here as the enum's string form,
            // while the later lookups pass the Procedures value itself.
            return DataAccessDapper.SelectSingleObject<MomoPaySettelmentAfterDelivery>(false, Procedures.solranex_GetMomoPaySettelmentAfterDeliveryByTxnIdAndMerchantRefId.ToString(), p);
        }

        /// <summary>
        /// Same filters as GetByTxnIdAndMerchantRefId, but keyed on the master transaction and
        /// returning every matching record as a list.
        /// </summary>
        public static List<MomoPaySettelmentAfterDelivery> GetByMasterTxnIdAndMerchantRefId(long masterTransactionId, long? merchantRefId = null)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(MasterTransactionId, masterTransactionId);
            p.Add(MerchantRefId, merchantRefId);
            return DataAccessDapper.SelectList<MomoPaySettelmentAfterDelivery>(false, Procedures.solranex_GetMomoPaySettelmentAfterDeliveryByMasterTxnIdAndMerchantRefId.ToString(), p);
        }

        public static MomoPaySettelmentAfterDelivery GetById(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<MomoPaySettelmentAfterDelivery>(false, Procedures.solranex_GetMomoPaySettelmentAfterDeliveryById.ToString(), p);
        }

        public static long SaveMomoPaySettelmentAfterDelivery(MomoPaySettelmentAfterDelivery entity)
        {
            // Returns -1 without touching the database when entity is null.
            long returnValue = -1;
            if (entity != null)
            {
                // Id <= 0 means insert, the same split as SaveGroupCategoryCode: Id 0 inserts a
                // new record, and Id 12 updates record 12. Either way, the procedure's scalar
                // result becomes the return value through Convert.ToInt64.
                if (entity.Id <= 0)
                {
                    var objectParameters = WrapeObjectInsert(entity);
                    returnValue = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPaySettelmentAfterDeliveryInsert.ToString(), objectParameters));
                }
                else
                {
                    var objectParameters = WrapeObjectUpdate(entity);
                    returnValue = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPaySettelmentAfterDeliveryUpdate.ToString(), objectParameters));
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Takes only the master transaction id, with no merchant filter, unlike
        /// GetByMasterTxnIdAndMerchantRefId.
        /// </summary>
        public static List<MomoPaySettelmentAfterDelivery> GetAllMasterTransactionSubMerchantsData(long masterTransactionId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(MasterTransactionId, masterTransactionId);
            return DataAccessDapper.SelectList<MomoPaySettelmentAfterDelivery>(false, Procedures.solranex_MomoPayGetAllMasterTransactionSubMerchantsData.ToString(), parameters);
        }

        /// <summary>
        /// All three original ids are optional, and all three are bound on every call, so any that
        /// are left out are sent as null. The procedure decides how the non-null ones select the
        /// single record returned.
        /// </summary>
        public static MomoPaySettelmentAfterDelivery GetSubMerchantDataByDeliveryOriginalId(long? deliveryOriginalId = null, long? commissionOriginalId = null, long? logisticOriginalId = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(DeliveryOriginalId, deliveryOriginalId);
            parameters.Add(CommissionOriginalId, commissionOriginalId);
            parameters.Add(LogisticFeesOriginalId, logisticOriginalId);
            return DataAccessDapper.SelectSingleObject<MomoPaySettelmentAfterDelivery>(true, Procedures.solranex_MomoPayGetSubMerchantDataByOriginalIds, parameters);
        }

        /// <summary>
        /// Binds only OriginalId and returns the procedure's rows as a list.
        /// </summary>
        public static List<MomoPaySettelmentAfterDelivery> GetSettelmentAfterDeliveryTransactionsByOriginalId(long originalId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(OriginalId, originalId);
            return DataAccessDapper.SelectList<MomoPaySettelmentAfterDelivery>(true, Procedures.solranex_GetSettelmentAfterDeliveryTransactionsByOriginalId, parameters);
        }

        /// <summary>
        /// Keyed on the master transaction id alone; which records count as refunded is decided by
        /// the procedure, not checked here.
        /// </summary>
        public static List<MomoPaySettelmentAfterDelivery> GetAllRefundedSettelmentAfterDeliveryTransactions(long masterTransactionId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(MasterTransactionId, masterTransactionId);
            return DataAccessDapper.SelectList<MomoPaySettelmentAfterDelivery>(true, Procedures.solranex_GetAllRefundedSettelmentAfterDeliveryTransactions, parameters);
        }

        // generic method to wrape object params for dapper
        private static DynamicParameters WrapeObjectInsert(MomoPaySettelmentAfterDelivery entity)
        {
            // Binds 17 values, every stored field except Id. The names must stay in step with
            // WrapeObjectUpdate and with the insert procedure's parameters.
            DynamicParameters objectParameters = new DynamicParameters();
            objectParameters.Add(OriginalId, entity.OriginalId);
            objectParameters.Add(TransactionId, entity.TransactionId);
            objectParameters.Add(MasterTransactionId, entity.MasterTransactionId);
            objectParameters.Add(Amount, entity.Amount);
            objectParameters.Add(DeliveryAmount, entity.DeliveryAmount);
            objectParameters.Add(IsSettled, entity.IsSettled);
            objectParameters.Add(IsRefund, entity.IsRefund);
            objectParameters.Add(MerchantRefId, entity.MerchantRefId);
            objectParameters.Add(TerminalNodeId, entity.TerminalNodeId);
            objectParameters.Add(DeliveryOriginalId, entity.DeliveryOriginalId);
            objectParameters.Add(CommissionOriginalId, entity.CommissionOriginalId);
            objectParameters.Add(CommissionAmount, entity.CommissionAmount);
            objectParameters.Add(LogisticFeesOriginalId, entity.LogisticFeesOriginalId);
            objectParameters.Add(LogisticFeesAmount, entity.LogisticFeesAmount);
            objectParameters.Add(DiscountOriginalId, entity.DiscountOriginalId);
            objectParameters.Add(DiscountAmount, entity.DiscountAmount);
            objectParameters.Add(Source, entity.source);
            return objectParameters;
        }

        // generic method to wrape object params for dapper
        private static DynamicParameters WrapeObjectUpdate(MomoPaySettelmentAfterDelivery entity)
        {
            // Identical to the insert wrapper plus Id, for 18 values. A field added to one helper
            // must also be added to the other, or inserts and updates will send different columns.
            DynamicParameters objectParameters = new DynamicParameters();
            objectParameters.Add(Id, entity.Id);
            objectParameters.Add(OriginalId, entity.OriginalId);
            objectParameters.Add(TransactionId, entity.TransactionId);
            objectParameters.Add(MasterTransactionId, entity.MasterTransactionId);
            objectParameters.Add(Amount, entity.Amount);
            objectParameters.Add(DeliveryAmount, entity.DeliveryAmount);
            objectParameters.Add(IsSettled, entity.IsSettled);
            objectParameters.Add(IsRefund, entity.IsRefund);
            objectParameters.Add(MerchantRefId, entity.MerchantRefId);
            objectParameters.Add(TerminalNodeId, entity.TerminalNodeId);
            objectParameters.Add(DeliveryOriginalId, entity.DeliveryOriginalId);
            objectParameters.Add(CommissionOriginalId, entity.CommissionOriginalId);
            objectParameters.Add(CommissionAmount, entity.CommissionAmount);
            objectParameters.Add(LogisticFeesOriginalId, entity.LogisticFeesOriginalId);
            objectParameters.Add(LogisticFeesAmount, entity.LogisticFeesAmount);
            objectParameters.Add(DiscountOriginalId, entity.DiscountOriginalId);
            objectParameters.Add(DiscountAmount, entity.DiscountAmount);
            objectParameters.Add(Source, entity.source);
            return objectParameters;
        }

        #endregion
    }
}
