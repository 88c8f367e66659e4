/*
 * Polls the MoMoPay host for the outcome of a queued delivery-amount transfer and, when it
 * succeeded, books the settlement in the AMS ledger. ExecuteOperation acts only when the stored
 * callback row for the reference is of the delivery-status type and is ReadyToRun. It then sends a
 * GetTransferStatus request to the host that owns that callback. On success it marks the delivery
 * record and its AMS transaction settled and adds a negating withdrawal entry, then settles the
 * master transaction once no counted sibling record is unsettled. Failures either close the
 * callback or requeue it, and each handled reply writes a communication log built by
 * FillCommunicationLogObj.
 */
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Framework.Interfaces;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.DBHelper;
using System;
using Newtonsoft.Json;
using System.Linq;
using Common.Constants;
using System.Net;

namespace Framework.Core
{
    /// <summary>
    /// Non-generic entry point that fixes the MoMoPay check-transfer-delivery request and response
    /// types.
    /// </summary>
    public class ChkTransferDeliveryAmountStatus : ChkTransferDeliveryAmountStatus<MomoPayCheckTransferDeliveryAmountStatusReq, MomoPayCheckTransferDeliveryAmountStatusRes>
    {
        
    }

    /// <summary>
    /// R must have a parameterless constructor because the result is created with new R() and
    /// returned without any property being set.
    /// </summary>
    public class ChkTransferDeliveryAmountStatus<T, R> : SOLRANEXOperationBase<T, R>
           where T : MomoPayCheckTransferDeliveryAmountStatusReq, new()
    where R : MomoPayCheckTransferDeliveryAmountStatusRes, new()
    {
        /// <summary>
        /// Receives the id produced by SaveCommunicationLogsAndExceptionLogs, and each later log
        /// call in the same run overwrites it.
        /// </summary>
        public long currCommunicationLogId;
        public override R ExecuteOperation(T requestParameter)
        {
            // No path fills this object, so callers always get a default R, and its serialized
            // form is what is logged as InternalResponse.
            var res = new R();
            try
            {
                var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
                // If the row is missing, has another callback type or is not ReadyToRun, the
                // method returns the empty response with no host call and no log, so a reference
                // that is already finished or being retried is ignored.
                if (callBackRequest != null
                    && callBackRequest.CallBackType == MomoPayCallBackTypes.GetTransferDeliveryStatusType
                     && callBackRequest.CallBackStatus == (int)MomoPayCallBackStatus.ReadyToRun)
                {
                    this.InternalRequest = JsonConvert.SerializeObject(requestParameter);
                    // The host is matched by the callback's HostRefId, and if none matches,
                    // nothing is sent, saved or logged.
                    var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);
                    if (host != null)
                    {
                        // Only the transaction type and the reference id as text go to the host,
                        // and the first SendMessage argument is null.
                        var adddits = new MOMOPayConfigurations()
                        {
                            TransactionType = MOMOPayConstants.MOMOPayTransactionType.GetTransferStatus,
                            RequestReferenceId = requestParameter.ReferenceId.ToString()
                        };
                        ExternalRequest = JsonConvert.SerializeObject(adddits);
                        var extRes = host.SendMessage(null, adddits);
                        ExternalResponse = JsonConvert.SerializeObject(extRes);
                        MOMOPayExternalRes extRes2 = null;
                        GetTransferStatusRes statusRes = null;
                        if (extRes != null)
                        {
                            // A direct cast, so a reply of another type throws
                            // InvalidCastException, which the catch block logs and rethrows.
                            extRes2 = (MOMOPayExternalRes)extRes;
                            if (extRes2 != null
                          && !string.IsNullOrWhiteSpace(extRes2.ResponseStr))
                            {
                                // The body is parsed only when it is not blank, and malformed JSON
                                // throws into the catch block.
                                statusRes = JsonConvert.DeserializeObject<GetTransferStatusRes>(extRes2.ResponseStr);
                            }
                        }
                        // Success needs both HTTP 200 and the status text "SUCCESSFUL"; a 200 with
                        // any other status, or no reply at all, falls to the else branch and is
                        // requeued.
                        if (extRes != null && extRes2 != null && extRes2.ResponseStr != null &&
                            extRes2.ResponseCode == HttpStatusCode.OK && statusRes != null && statusRes.status == "SUCCESSFUL")
                        {
                            //save AMSTransactions
                            var deliveryRecord = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(requestParameter.TransactionId, requestParameter.MerchantRefId);
                            // This delivery record is marked settled even when its AMS transaction
                            // was settled earlier.
                            deliveryRecord.IsSettled = true;
                            MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(deliveryRecord);
                            var trx = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(deliveryRecord.TransactionId.GetValueOrDefault());
                            // This guard stops a double booking when the callback is run again
                            // after the AMS row was already settled.
                            if (!trx.IsSettled)
                            {
                            trx.IsSettled = true;
                            AMSTransactionsDBHelper.SaveAMSTransaction(trx);
                            // The negating entry uses the request's TransactionAmount, not the
                            // stored amount, so 500 becomes Amount -500 and NetAmount -500, and it
                            // carries the provider's financialTransactionId.
                            AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions()
                            {
                                TxnId = trx.TxnId,
                                TransactionTypeId = (int)POSTransactionType.SettlemnetAfterDelivery,
                                Amount = requestParameter.TransactionAmount * -1,
                                CRDRType = 0,
                                MDRCalcValue = 0,
                                ConvFees = 0,
                                Tips = 0,
                                AcqFees = 0,
                                NetAmount = requestParameter.TransactionAmount * -1,
                                CreateDateTime = DateTime.Now,
                                UpdateDateTime = DateTime.Now,
                                ConsumerAmount = 0,
                                MerchantRefID = trx.MerchantRefID,
                                IsSettled = true,
                                IsWithdrawal = true,
                                IsSuspect = false,
                                ExternalReferenceId = statusRes?.financialTransactionId
                            });
                            }
                            // This reads the records under the same master transaction and leaves
                            // refunds out; the record saved just above is counted among them.
                            var remainingSettelmentRecords = MomoPaySettelmentAfterDeliveryDbHelper.GetAllMasterTransactionSubMerchantsData(deliveryRecord.MasterTransactionId).Where(x => !x.IsRefund);
                            // A record with a CommissionOriginalId marks that a bank commission
                            // was taken on the master transaction.
                            var momoPaySettelmentAfterDeliveryMasterTxn = remainingSettelmentRecords.FirstOrDefault(x => x.CommissionOriginalId != null && x.MasterTransactionId == deliveryRecord.MasterTransactionId);
                            //bank commission debit on main trx should be excluded 
                            if (momoPaySettelmentAfterDeliveryMasterTxn != null)
                            {
                                var bankId = host.BankId;
                                var comMerchantId = MerchantDBHelper.GetBankCommissionMerchant(bankId.GetValueOrDefault()).MomoPayAccountId;
                                var allowtransferCommissionamount = MomoPayAccountDbHelper.GetMomoPayAccount(comMerchantId.GetValueOrDefault()).AllowTransferCommissionAmount;
                                // When the bank's commission account does not allow commission
                                // transfers, the record that CommissionOriginalId points to is
                                // dropped, so its unsettled state cannot hold back the master.
                                if (!allowtransferCommissionamount)
                                    remainingSettelmentRecords = remainingSettelmentRecords.Where(x => x.Id != momoPaySettelmentAfterDeliveryMasterTxn.CommissionOriginalId);
                            }
                            // This is also true when no records remain, because Any on an empty
                            // sequence is false. For example, three records that are all now
                            // settled give true.
                            var shouldUpdateMasterTransaction = !remainingSettelmentRecords.Any(x => !x.IsSettled);
                            var momoPayTransactionMasterTxn = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(deliveryRecord.MasterTransactionId);
                            // The master is settled only once, and its negating entry mirrors the
                            // master's own Amount and NetAmount rather than the request amount.
                            if (!momoPayTransactionMasterTxn.IsSettled
                               && shouldUpdateMasterTransaction)
                            {
                                momoPayTransactionMasterTxn.IsSettled = true;
                                AMSTransactionsDBHelper.SaveAMSTransaction(momoPayTransactionMasterTxn);
                                AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
                                {
                                    TxnId = deliveryRecord.MasterTransactionId,
                                    TransactionTypeId = (int)POSTransactionType.SettlemnetAfterDelivery,
                                    Amount = momoPayTransactionMasterTxn.Amount * -1,
                                    CRDRType = 0,
                                    MDRCalcValue = 0,
                                    ConvFees = 0,
                                    Tips = 0,
                                    AcqFees = 0,
                                    NetAmount = momoPayTransactionMasterTxn.NetAmount * -1,
                                    CreateDateTime = DateTime.Now,
                                    UpdateDateTime = DateTime.Now,
                                    ConsumerAmount = 0,
                                    MerchantRefID = momoPayTransactionMasterTxn?.MerchantRefID,
                                    IsSettled = true,
                                    IsWithdrawal = true,
                                    IsSuspect = false
                                });

                            }
                            // The callback is closed and removed from the in-memory pending set so
                            // that it is not picked up again.
                            callBackRequest.IsProcessing = false;
                            callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.RanSuccessfully;
                            callBackRequest.ResponseStr = extRes2.ResponseStr;
                            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                            MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out _);
                            this.InternalResponse = JsonConvert.SerializeObject(res);
                            this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);

                        }
                        else
                        {
                            callBackRequest.IsProcessing = false;
                            callBackRequest.ResponseStr = extRes2?.ResponseStr;
                            // 500, 400 and 404 replies are treated as final. Any other code, a
                            // null reply or a non-success status resets the row to ReadyToRun and
                            // reschedules it with the argument 10.
                            if (extRes2 != null && 
                                (extRes2.ResponseCode == HttpStatusCode.InternalServerError
                                 || extRes2.ResponseCode == HttpStatusCode.BadRequest
                                 || extRes2.ResponseCode == HttpStatusCode.NotFound))
                            {
                                callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.NonRecoverableErrors;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out _);
                            }
                            else
                            {
                                callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.ReadyToRun;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, 10);

                            }

                            this.InternalResponse = JsonConvert.SerializeObject(res);
                            this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);
                        }
                    }

                    }
            }
            catch (Exception th)
            {
                // The exception itself becomes InternalResponse before it is logged and rethrown.
                // Saves made before the failure are not rolled back here.
                this.InternalResponse = JsonConvert.SerializeObject(th);
                this.ListExceptionDetails.Add(new ExceptionDetails(th));
                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);
                throw;
            }
            return res;

        }

        /// <summary>
        /// The log takes TransactionId and MerchantRefId from the request and the node of the
        /// merchant's default terminal. With no terminal, TerminalNodeId is null, and the time is
        /// local time as text.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(
            T request)
        {
            var node = TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(request.MerchantRefId);
            return new CommunicationLog
            {
                TransactionLogId = request.TransactionId,
                MerchantRefId = (int?)request.MerchantRefId,
                TerminalNodeId = node?.NodeId,
                RequestDateTime = DateTime.Now.ToString()
            };
        }
    }
}
