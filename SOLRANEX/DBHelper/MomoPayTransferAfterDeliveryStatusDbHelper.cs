/*
 * Saves and queries records of mobile-money transfers that are settled after delivery, using
 * stored procedures called through DataAccessDapper. The save method chooses update or insert by
 * Id, and each path builds its parameters with its own wrapper method. The update set carries Id
 * plus everything the insert set carries. The query methods look records up by transaction id, by
 * id, by merchant, or by merchant with optional settlement and hold filters, and one pages the
 * portal search. Each query binds its parameters into a Dapper DynamicParameters set and returns
 * one object or a list of rows.
 */
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.Message.TransactionMessages;

namespace SOLRANEX.DBHelper
{
    public class MomoPayTransferAfterDeliveryStatusDbHelper
    {
        /// <summary>
        /// Each field holds its own name through nameof and serves as a stored-procedure parameter
        /// name. HoldReason through RetryId have no access modifier, so they are private to this
        /// class, while the rest are public and assignable.
        /// </summary>
        public static string Id = nameof(Id);
        public static string TransactionId = nameof(TransactionId);
        public static string TransferDateTime = nameof(TransferDateTime);
        public static string Status = nameof(Status);
        public static string CallBackRequestURL = nameof(CallBackRequestURL);
        public static string CurrencyId = nameof(CurrencyId);
        public static string MerchantRefId = nameof(MerchantRefId);
        public static string BankId = nameof(BankId);
        public static string IsSettled = nameof(IsSettled);
        public static string NetAmount = nameof(NetAmount);
        public static string RefundAmount = nameof(RefundAmount);
        public static string RefundDeliveryAmount = nameof(RefundDeliveryAmount);
        public static string SettelmentDateTime = nameof(SettelmentDateTime);
        static string HoldReason = nameof(HoldReason);
        static string SettlementTransactionId = nameof(SettlementTransactionId);
        static string HoldRequestRefID = nameof(HoldRequestRefID);
        static string RefundedLogisticFees = nameof(RefundedLogisticFees);
        static string RetryId = nameof(RetryId);
        public static string Source = nameof(Source);
        public static string RefundedCommissionAmount = nameof(RefundedCommissionAmount);
        public static string RefundedDiscountAmount = nameof(RefundedDiscountAmount);


        /// <summary>
        /// Returns -1 for a null entity, and otherwise returns the scalar produced by whichever
        /// procedure runs.
        /// </summary>
        public static long SaveMomoPayTransfetAfterDeliveryStatus(MomoPayTransferAfterDeliveryStatus entity)
        {

            long Result = -1;
            if (entity != null)
            {
                // An Id above zero sends the record, with its Id, to the update procedure. An Id
                // of 0 or below goes to the insert procedure without an Id. For example, Id 15
                // updates and Id 0 inserts.
                if (entity.Id > 0)
                {
                    DynamicParameters _params = WrapeObjectUpdate(entity);

                    // A null scalar from the procedure converts to 0.
                    Result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayTransferAfterDeliveryStatusUpdate.ToString(), _params));
                }
                else
                {
                    DynamicParameters _params = WrapeObjectInsert(entity);

                    Result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayTransferAfterDeliveryStatusInsert.ToString(), _params));
                }
            }
            return Result;
        }

        /// <summary>
        /// Builds the insert parameters. Id is left out, so the insert procedure receives every
        /// other field but no Id.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(MomoPayTransferAfterDeliveryStatus entity)
        {
            DynamicParameters _params = new DynamicParameters();

            _params.Add(TransactionId, entity.TransactionId);
            _params.Add(TransferDateTime, entity.TransferDateTime);
            _params.Add(Status, entity.Status);
            _params.Add(CallBackRequestURL, entity.CallBackRequestURL);
            _params.Add(CurrencyId, entity.CurrencyId);
            _params.Add(MerchantRefId, entity.MerchantRefId);
            _params.Add(BankId, entity.BankId);
            _params.Add(IsSettled, entity.IsSettled);
            _params.Add(NetAmount, entity.NetAmount);
            _params.Add(RefundAmount, entity.RefundAmount);
            _params.Add(RefundDeliveryAmount, entity.RefundDeliveryAmount);
            _params.Add(Status, entity.Status);
            _params.Add(SettelmentDateTime, entity.SettelmentDateTime);
            _params.Add(HoldReason, entity.HoldReason);
            _params.Add(SettlementTransactionId, entity.SettlementTransactionId);
            // The entity property HoldRequestRefId is bound under the field's spelling,
            // HoldRequestRefID.
            _params.Add(HoldRequestRefID, entity.HoldRequestRefId);
            _params.Add(RefundedLogisticFees, entity.RefundedLogisticFees);
            _params.Add(RetryId, entity.RetryId);
            _params.Add(Source, entity.Source);
            _params.Add(RefundedCommissionAmount, entity.RefundedCommissionAmount);
            _params.Add(RefundedDiscountAmount, entity.RefundedDiscountAmount);

            return _params;
        }

        /// <summary>
        /// Builds the update parameters. Id is bound first so the update procedure can find the
        /// row, followed by the same fields as the insert set.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(MomoPayTransferAfterDeliveryStatus entity)
        {
            DynamicParameters _params = new DynamicParameters();
            _params.Add(Id, entity.Id);
            _params.Add(TransactionId, entity.TransactionId);
            _params.Add(TransferDateTime, entity.TransferDateTime);
            _params.Add(Status, entity.Status);
            _params.Add(CallBackRequestURL, entity.CallBackRequestURL);
            _params.Add(CurrencyId, entity.CurrencyId);
            _params.Add(MerchantRefId, entity.MerchantRefId);
            _params.Add(BankId, entity.BankId);
            _params.Add(IsSettled, entity.IsSettled);
            _params.Add(NetAmount, entity.NetAmount);
            _params.Add(RefundAmount, entity.RefundAmount);
            _params.Add(RefundDeliveryAmount, entity.RefundDeliveryAmount);
            _params.Add(Status, entity.Status);
            _params.Add(SettelmentDateTime, entity.SettelmentDateTime);
            _params.Add(HoldReason, entity.HoldReason);
            _params.Add(SettlementTransactionId, entity.SettlementTransactionId);
            _params.Add(HoldRequestRefID, entity.HoldRequestRefId);
            _params.Add(RefundedLogisticFees, entity.RefundedLogisticFees);
            _params.Add(RetryId, entity.RetryId);
            _params.Add(Source, entity.Source);
            _params.Add(RefundedCommissionAmount, entity.RefundedCommissionAmount);
            _params.Add(RefundedDiscountAmount, entity.RefundedDiscountAmount);
            return _params;
        }

        /// <summary>
        /// Sends an empty parameter set, so any selection happens inside the procedure.
        /// </summary>
        public static List<MomoPayTransferAfterDeliveryStatus> GetMomoPayTransferAfterDeliveryStatusInitialNonSettledRequests()
        {
            DynamicParameters _params = new DynamicParameters();

            return DataAccessDapper.SelectList<MomoPayTransferAfterDeliveryStatus>(
                 false,
                  Procedures.solranex_MomoPayTransferAfterDeliveryStatusInitialNonSettledRequests.ToString(),
                 _params);

        }

        /// <summary>
        /// A null transactionId is still bound, with a null value. The result is read as a single
        /// object.
        /// </summary>
        public static MomoPayTransferAfterDeliveryStatus GetByTxnId(long? transactionId)
        {
            DynamicParameters _params = new DynamicParameters();
            _params.Add(TransactionId, transactionId);
            return DataAccessDapper.SelectSingleObject<MomoPayTransferAfterDeliveryStatus>(
                false,
                Procedures.solranex_MomoPayTransferAfterDeliveryStatusGetByTransactionId.ToString(),
                _params);
        }

        /// <summary>
        /// Although the lookup is by id, the rows are returned as a list.
        /// </summary>
        public static List<MomoPayTransferAfterDeliveryStatus> GetById(long id)
        {
            DynamicParameters _params = new DynamicParameters();
            _params.Add(Id, id);
            return DataAccessDapper.SelectList<MomoPayTransferAfterDeliveryStatus>(
                false,
                Procedures.solranex_MomoPayTransferAfterDeliveryStatusGetById.ToString(),
                _params);
        }

        public static List<MomoPayTransferAfterDeliveryStatus> GetMerchantInitialNotSettleTransactions(long merchantRefId)
        {
            DynamicParameters _params = new DynamicParameters();
            _params.Add(MerchantRefId, merchantRefId);
            return DataAccessDapper.SelectList<MomoPayTransferAfterDeliveryStatus>(
                false,
                Procedures.solranex_MomoPayGetMerchantInitialNotSettleTransactions.ToString(),
                _params);
        }

        /// <summary>
        /// Each of the four parameters is always bound. Filters the caller omits go in as null, so
        /// the procedure receives all four names on every call.
        /// </summary>
        public static List<MomoPayTransferAfterDeliveryStatus> solranex_GetTransferRequests(
            long merchantRefId,
            bool? isSettled = null,
            Guid? holdRequestRefID = null,
            int? holdReason = null)
        {
            DynamicParameters _params = new DynamicParameters();
            _params.Add(MerchantRefId, merchantRefId);
            _params.Add(IsSettled, isSettled);
            _params.Add(HoldRequestRefID, holdRequestRefID);
            _params.Add(HoldReason, holdReason);


            return DataAccessDapper.SelectList<MomoPayTransferAfterDeliveryStatus>(
                false,
                Procedures.solranex_MomoPayGetTransferRequets.ToString(),
                _params);
        }

        /// <summary>A page of the transfers after delivery of the Portal's search, each row carrying the count of all of them.</summary>
        public static List<TransferAfterDeliveryTransaction> SearchTransferAfterDeliveryTransaction(SearchTransferAfterDeliveryTransactionReq request)
        {
            // A null request throws a NullReferenceException on the first Add. The paging and
            // filter values are passed through as given, with no range check here.
            var parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@BankId", request.BankId);
            parameters.Add("@StartDate", request.startDate);
            parameters.Add("@EndDate", request.endDate);
            parameters.Add("@URN", request.URN);
            parameters.Add("@MobileNumber", request.MobileNumber);
            // The procedure is passed as the Procedures value itself rather than through ToString,
            // unlike the other calls in this class.
            return DataAccessDapper.SelectList<TransferAfterDeliveryTransaction>(false, Procedures.solranex_MomoPayTransferAfterDeliverySearch, parameters);
        }
    }
}
