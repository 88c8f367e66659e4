/*
 * Checks with the MoMoPay host whether a sub-merchant's commission transfer has completed and, if
 * it has, settles the matching ledger rows. ExecuteOperation acts only on a ReadyToRun callback of
 * the commission-status type. It sends a GetTransferStatus request to the callback's host and, on
 * a successful reply, settles the commission record and its AMS transaction with a negating
 * withdrawal entry. It then settles the unsettled master transaction once every counted sibling
 * record is settled. Failed checks either close the callback or requeue it, and every run that
 * reaches the end of the try block writes a communication log.
 */
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Framework.Interfaces;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.DBHelper;
using System;
using Newtonsoft.Json;
using Common.Constants;
using System.Linq;
using System.Net;

namespace Framework.Core
{
    /// <summary>
    /// Non-generic entry point that fixes the MoMoPay commission-status request and response types.
    /// </summary>
    public class ChkTransferCommissionAmtStatus : ChkTransferCommissionAmtStatus<MomoPayCheckTransferCommissionAmountStatusReq, MomoPayCheckTransferCommissionAmountStatusRes> { }

    /// <summary>
    /// R is created with new R() and returned with no property set on any path.
    /// </summary>
    public class ChkTransferCommissionAmtStatus<T, R> : SOLRANEXOperationBase<T, R>
        where T : MomoPayCheckTransferCommissionAmountStatusReq, new()
        where R : MomoPayCheckTransferCommissionAmountStatusRes, new()
    {
        /// <summary>
        /// Holds the id of the last communication log written during the run.
        /// </summary>
        private long currCommunicationLogId;
        public override R ExecuteOperation(T requestParameter)
        {
            var res = new R();
            try
            {
                // The request is serialized before the guard, so even a run that is skipped is
                // logged with its input.
                this.InternalRequest = JsonConvert.SerializeObject(requestParameter);
                var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
                // When the callback row is missing, has another type or is not ReadyToRun, control
                // falls through to the logging at the end and an empty response is returned.
                if (callBackRequest != null
                    && callBackRequest.CallBackType == MomoPayCallBackTypes.GetTransferCommissionStatus
                    && callBackRequest.CallBackStatus == (int)MomoPayCallBackStatus.ReadyToRun)
                {
                    var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);
                    if (host != null)
                    {
                        // Message format and type ids are copied from the matched host, presumably
                        // for the log, before the request is sent.
                        this.MessageFormatId = Convert.ToInt32(host.MessageFormat);
                        this.MessageTypeId = Convert.ToInt32(host.MessageType);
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
                            // A direct cast: a reply of another type throws InvalidCastException
                            // and ends in the catch block.
                            extRes2 = (MOMOPayExternalRes)extRes;
                            if (extRes2 != null
                          && !string.IsNullOrWhiteSpace(extRes2.ResponseStr))
                            {
                                statusRes = JsonConvert.DeserializeObject<GetTransferStatusRes>(extRes2.ResponseStr);
                            }
                        }
                        // Only HTTP 200 with status "SUCCESSFUL" counts as completed; anything
                        // else, including a null reply, takes the else branch.
                        if (extRes != null && extRes2 != null && extRes2.ResponseStr != null &&
                            extRes2.ResponseCode == HttpStatusCode.OK && statusRes != null && statusRes.status == "SUCCESSFUL")
                        {
                            //update commission amount for subMerchant
                            var commissionReq = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(requestParameter.TransactionId, requestParameter.MerchantRefId);
                            // The commission record is saved as settled before the AMS check, so
                            // it is settled even on the early-return path below.
                            commissionReq.IsSettled = true;
                            MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(commissionReq);
                            var trx2 = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(commissionReq.TransactionId.GetValueOrDefault());
                            // If the AMS transaction is already settled, the callback is closed
                            // and logged and the method returns at once. This skips the master
                            // check and the common logging, so no second negating entry is
                            // written.
                            if (trx2.IsSettled)
                            {
                                callBackRequest.IsProcessing = false;
                                callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.RanSuccessfully;
                                callBackRequest.ResponseStr = extRes2.ResponseStr;
                                callBackRequest.TransactionId = requestParameter.TransactionId;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out _);
                                this.InternalResponse = JsonConvert.SerializeObject(res);
                                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);
                                return res;
                            }
                            trx2.IsSettled = true;
                            AMSTransactionsDBHelper.SaveAMSTransaction(trx2);
                            // The negating entry mirrors the stored transaction, so Amount 40 and
                            // NetAmount 38 become -40 and -38, and it records the provider's
                            // financialTransactionId.
                            AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions()
                            {
                                TxnId = trx2.TxnId,
                                TransactionTypeId = (int)POSTransactionType.SettlemnetAfterDelivery,
                                Amount = trx2.Amount * -1,
                                CRDRType = 0,
                                MDRCalcValue = 0,
                                ConvFees = 0,
                                Tips = 0,
                                AcqFees = 0,
                                NetAmount = trx2.NetAmount * -1,
                                CreateDateTime = DateTime.Now,
                                UpdateDateTime = DateTime.Now,
                                ConsumerAmount = 0,
                                MerchantRefID = trx2.MerchantRefID,
                                IsSettled = true,
                                IsWithdrawal = true,
                                IsSuspect = false,
                                ExternalReferenceId = statusRes?.financialTransactionId
                            });
                            var momoPayTransactionMasterTxn = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(commissionReq.MasterTransactionId);
                            // Sibling records are only read while the master is still unsettled,
                            // so a master that is already settled is never booked again.
                            if (!momoPayTransactionMasterTxn.IsSettled)
                            {
                                // This reads the records under the same master, leaving refunds
                                // out; the commission record just saved counts as settled.
                                var remainingSettelmentRecords = MomoPaySettelmentAfterDeliveryDbHelper.GetAllMasterTransactionSubMerchantsData(commissionReq.MasterTransactionId).Where(x => !x.IsRefund);
                                var momoPaySettelmentAfterDeliveryMasterTxn = remainingSettelmentRecords.FirstOrDefault(x => x.CommissionOriginalId != null && x.MasterTransactionId == commissionReq.MasterTransactionId);
                                //bank commission debit on main trx should be excluded 
                                if (momoPaySettelmentAfterDeliveryMasterTxn != null)
                                {
                                    var bankId = host.BankId;
                                    var comMerchantId = MerchantDBHelper.GetBankCommissionMerchant(bankId.GetValueOrDefault()).MomoPayAccountId;
                                    var allowtransferCommissionamount = MomoPayAccountDbHelper.GetMomoPayAccount(comMerchantId.GetValueOrDefault()).AllowTransferCommissionAmount;
                                    // When the bank's commission account disallows commission
                                    // transfers, the record that CommissionOriginalId names is
                                    // left out, so it cannot keep the master open.
                                    if (!allowtransferCommissionamount)
                                        remainingSettelmentRecords = remainingSettelmentRecords.Where(x => x.Id != momoPaySettelmentAfterDeliveryMasterTxn.CommissionOriginalId);
                                }
                                // An empty set also passes, because Any on no items is false.
                                if (!remainingSettelmentRecords.Any(x => !x.IsSettled))
                                {
                                    momoPayTransactionMasterTxn.IsSettled = true;
                                    // Unlike the record settled above, the master's UpdateDateTime
                                    // is refreshed before it is saved.
                                    momoPayTransactionMasterTxn.UpdateDateTime = DateTime.Now;
                                    AMSTransactionsDBHelper.SaveAMSTransaction(momoPayTransactionMasterTxn);
                                    AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
                                    {
                                        TxnId = commissionReq.MasterTransactionId,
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
                            }
                            // The callback is closed, tied to the request's TransactionId and
                            // dropped from the pending set. Logging happens after the if block.
                            callBackRequest.IsProcessing = false;
                            callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.RanSuccessfully;
                            callBackRequest.ResponseStr = extRes2.ResponseStr;
                            callBackRequest.TransactionId = requestParameter.TransactionId;
                            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                            MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out _);
                        }
                        else
                        {
                            callBackRequest.IsProcessing = false;
                            callBackRequest.ResponseStr = extRes2?.ResponseStr;
                            // 500, 400 and 404 end the callback as non-recoverable. Other codes or
                            // no reply reset it to ReadyToRun and reschedule it, passing the
                            // GetTransferCommissionStatus value as the second argument.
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
                                MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, (int)MomoPayCallBackTypes.GetTransferCommissionStatus);
                            }
                        }

                    }
                }
                // This logging is reached after a success, a requeue or a skipped guard. It is not
                // reached after the early return above, which logs separately.
                this.InternalResponse = JsonConvert.SerializeObject(res);
                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);
            }
            catch (Exception th)
            {
                // Here the empty response is logged instead of the exception, which is recorded in
                // ListExceptionDetails and then rethrown.
                this.InternalResponse = JsonConvert.SerializeObject(res);
                this.ListExceptionDetails.Add(new ExceptionDetails(th));
                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);
                throw;
            }
            return res;

        }
    }
}
