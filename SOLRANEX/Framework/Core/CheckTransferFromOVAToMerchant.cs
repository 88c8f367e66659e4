/*
 * Polls the MoMo host for the status of a pending refund transfer and settles the local records to
 * match the answer. It finds the callback request by the request's ReferenceId and asks the
 * matching host for the transfer status. The answer leads to one of three outcomes: the callback
 * stays pending for a retry, it is marked invalid, or it is completed. A completed transfer books
 * bulk and AMS transactions, settles every related after-delivery transfer and queues Hangfire
 * jobs for the delivery, logistic and commission payouts. Every exit, including a thrown
 * exception, saves the communication log first.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Framework.Definitions;
using Hangfire;
using KellermanSoftware.CompareNetObjects;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.EntityDBHelper;
using CommunicationLog = Common.DbPropertyLayer.CommunicationLog;
using static Common.Constants.MOMOPayConstants;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Utilities;
using System;
using System.Linq;
using System.Net;

namespace Framework.Core
{

    public class CheckTransferFromOVAToMerchantService<T, R> : SOLRANEXOperationBase<T, R>
        where T : ChkTransferFromOVAToMerchantReq, new()
        where R : ChkTransferFromOVAToMerchantRes, new()
    {
        /// <summary>
        /// Static, so every instance of this closed generic type shares it; it is only written
        /// here, as the out target of SaveCommunicationLogsAndExceptionLogs.
        /// </summary>
        static long currCommunicationLogId;
        /// <summary>
        /// The host is chosen from MWServer's host list for each request, and its HostID and BankId
        /// are used for the queued payout jobs and the commission merchant lookup.
        /// </summary>
        public HostsCommunicator host { get; set; }
        public override R ExecuteOperation(T requestParameter)
        {
            R responseParameter = new R();
            // The log is created before the try block so the catch can also save it when any later
            // step throws.
            CommunicationLog log = new CommunicationLog
            {
                RequestDateTime = DateTime.Now.ToString(),
                ServiceName = "CheckTransferFromOVAToMerchantService",
                MerchantRefId = requestParameter.MerchantRefId,
                TerminalNodeId = requestParameter.TerminalNodeId
            };
            try
            {
                InternalRequest = JsonConvert.SerializeObject(requestParameter);
                var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
                // Only a pending callback of type TransactionRefundFromMerchantToMOMO is
                // processed. Any other callback, or none at all, falls through to the final save
                // and returns a response whose Success was never set.
                if (callBackRequest != null && callBackRequest.CallBackType == (long)MOMOPayCallBackType.TransactionRefundFromMerchantToMOMO && callBackRequest.CallBackStatus == (long)MomoPayApiCallStatus.Pending)
                {
                    // When no host has the callback's HostRefId, nothing is sent and the same
                    // fall-through return is taken.
                    host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);
                    if (host != null)
                    {
                        // These settings ask the host for the transfer status of this ReferenceId.
                        // SendMessage is given no message object, only these settings.
                        var additionalConfigurations = new MOMOPayConfigurations
                        {
                            TransactionType = MOMOPayConstants.MOMOPayTransactionType.GetTransferStatus,
                            RequestReferenceId = requestParameter.ReferenceId.ToString()
                        };
                        ExternalRequest = JsonConvert.SerializeObject(additionalConfigurations);
                        var response = host.SendMessage(null, additionalConfigurations);
                        ExternalResponse = JsonConvert.SerializeObject(response);
                        MOMOPayExternalRes responseObj = null;
                        GetTransferStatusRes transferStatusResObj = null;
                        if (response != null)
                        {
                            // A non-null response that is not a MOMOPayExternalRes throws
                            // InvalidCastException here, which the catch logs and rethrows.
                            responseObj = (MOMOPayExternalRes)response;
                            if (responseObj != null && !string.IsNullOrWhiteSpace(responseObj.ResponseStr))
                            {
                                transferStatusResObj = JsonConvert.DeserializeObject<GetTransferStatusRes>(responseObj.ResponseStr);
                            }
                        }
                        // The refund detail row is built once, before the outcome is known. Each
                        // branch then sets its Status and saves it.
                        MomoPayRefundTxnDetails momoPayRefundTxnDetails = new MomoPayRefundTxnDetails
                        {
                            DateTime = DateTime.Now,
                            MasterTransactionId = callBackRequest.MasterTransactionId,
                            MerchantRefId = callBackRequest.MerchantRefId ?? 0,
                            TerminalNodeId = callBackRequest.TerminalNodeId ?? 0,
                            Stage = 10,
                            TransactionAmount = callBackRequest.TransactionAmount,
                            TransactionId = callBackRequest.TransactionId,
                            Reason = $"Check Transfer with Ref.ID {requestParameter.ReferenceId} From OVA To Merchant"
                        };
                        var txn = TransactionDBHelper.GetTransaction(callBackRequest.TransactionId.GetValueOrDefault());

                        // Any missing piece counts as not settled: no response, no body, a code
                        // other than 200, or a status other than "SUCCESSFUL". A null ResponseCode
                        // becomes 0 through GetValueOrDefault, so it also fails the 200 check.
                        if (response == null || responseObj == null || responseObj.ResponseStr == null || (!responseObj.ResponseCode.GetValueOrDefault().Equals(HttpStatusCode.OK) || transferStatusResObj == null || transferStatusResObj.status != "SUCCESSFUL"))
                        {
                            // The 500, 400 and 404 codes are treated as final. Every other failure
                            // retries, including a missing response, code 0, or a 200 whose status
                            // is "PENDING". A 404, by contrast, takes the else branch and marks
                            // the callback invalid.
                            if (responseObj == null || (!responseObj.ResponseCode.GetValueOrDefault().Equals(HttpStatusCode.InternalServerError) && !responseObj.ResponseCode.GetValueOrDefault().Equals(HttpStatusCode.BadRequest) && !responseObj.ResponseCode.GetValueOrDefault().Equals(HttpStatusCode.NotFound)))
                            {
                                MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, 10);
                                // The callback is set back to Pending with IsProcessing cleared,
                                // so it can be picked up again. A Success of
                                // OperationSucceededPending tells the caller that the outcome is
                                // still open.
                                callBackRequest.IsProcessing = false;
                                callBackRequest.ResponseStr = responseObj?.ResponseStr;
                                callBackRequest.CallBackStatus = (long)MomoPayApiCallStatus.Pending;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                momoPayRefundTxnDetails.Status = (int)RefundTxnDetailsStatus.SuccessfulValidation;
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetails);
                                responseParameter.Success = SuccessEnum.OperationSucceededPending;
                                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                                SaveCommunicationLogsAndExceptionLogs(log, out currCommunicationLogId);
                                return responseParameter;
                            }
                            else
                            {
                                // This is a final failure. The callback is stored as
                                // InvalidOperation and removed from
                                // MoMoPayCallBackManager.PendingRequests, so it is not polled
                                // again. The refund detail row is marked Crashed.
                                callBackRequest.IsProcessing = false;
                                callBackRequest.CallBackStatus = (long)MomoPayApiCallStatus.InvalidOperation;
                                callBackRequest.ResponseStr = responseObj.ResponseStr;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out _);
                                momoPayRefundTxnDetails.Status = (int)RefundTxnDetailsStatus.Crashed;
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetails);
                                responseParameter.Success = SuccessEnum.OperationFailedAndUnRecoverable;
                                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                                SaveCommunicationLogsAndExceptionLogs(log, out currCommunicationLogId);
                                return responseParameter;
                            }
                        }
                        else
                        {
                            // The callback is marked Completed and saved before any ledger work.
                            // If a later step throws, the callback stays Completed even though the
                            // settlement is only partly done.
                            callBackRequest.IsProcessing = false;
                            callBackRequest.CallBackStatus = (long)MomoPayApiCallStatus.Completed;
                            callBackRequest.ResponseStr = responseObj.ResponseStr;
                            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                            var merchant = MerchantDBHelper.GetMerchant(callBackRequest.MerchantRefId.GetValueOrDefault());
                            // TerminalNodeId is a nullable long that goes through a string into
                            // int.Parse. A value outside the int range throws OverflowException,
                            // which the catch logs.
                            var terminal = TerminalDBHelper.GetTerminal(int.Parse(callBackRequest.TerminalNodeId.GetValueOrDefault().ToString()));
                            var bulkTransaction = MomoPayShared.StoreTransaction(merchant, terminal, callBackRequest.TransactionAmount, txn.CurrencyId.GetValueOrDefault(), txn.URN, host);
                            MomoPayShared.StoreAMSTransaction(merchant, terminal, bulkTransaction, callBackRequest.TransactionAmount, bulkTransaction.Amount.GetValueOrDefault());
                            // In this branch transferStatusResObj is never null, because the
                            // branch needs its status to be "SUCCESSFUL", so this always takes its
                            // financialTransactionId.
                            var financialTransactionID = transferStatusResObj == null ? string.Empty : transferStatusResObj.financialTransactionId;
                            // Hangfire turns the call into a job, keeping the argument values as
                            // they are at enqueue time, and runs the settlement later outside this
                            // request.
                            BackgroundJob.Enqueue(() => MomoPayShared.SettleBulkTransaction(financialTransactionID, bulkTransaction));
                            // These are the merchant's held after-delivery transfers tied to this
                            // ReferenceId. The loop settles each one in turn.
                            var merchantTranfersAfterDelivery = MomoPayTransferAfterDeliveryStatusDbHelper.solranex_GetTransferRequests(callBackRequest.MerchantRefId.GetValueOrDefault(), null, requestParameter.ReferenceId);
                            foreach (var item in merchantTranfersAfterDelivery)
                            {
                                var OVATxn = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(item.TransactionId);
                                OVATxn.IsSettled = true;
                                AMSTransactionsDBHelper.SaveAMSTransaction(OVATxn);
                                // The settlement entry mirrors the OVA transaction with negated
                                // amounts so the pair nets to zero. For example, Amount 500 and
                                // NetAmount 480 become -500 and -480, flagged as settled and as a
                                // withdrawal.
                                var OVASettlementTxn = new AMSTransactions
                                {
                                    TxnId = OVATxn.TxnId,
                                    TransactionTypeId = (int)TransactionTypeEnum.Bank_DeliveryAmountSettlement,
                                    Amount = OVATxn.Amount * -1,
                                    CRDRType = 0,
                                    MerchantRefID = OVATxn?.MerchantRefID,
                                    MDRCalcValue = 0,
                                    ConvFees = 0,
                                    Tips = 0,
                                    AcqFees = 0,
                                    NetAmount = OVATxn.NetAmount * -1,
                                    CreateDateTime = DateTime.Now,
                                    UpdateDateTime = DateTime.Now,
                                    ConsumerAmount = 0,
                                    IsSettled = true,
                                    IsWithdrawal = true,
                                    IsSuspect = false,
                                    ExternalReferenceId = transferStatusResObj?.financialTransactionId
                                };
                                AMSTransactionsDBHelper.SaveAMSTransaction(OVASettlementTxn);

                                // The held transfer is closed with the Refund hold reason and
                                // linked to the bulk transaction created above.
                                item.HoldReason = (int)MomoPayTransferAfterDeliveryHoldReason.Refund;
                                item.IsSettled = true;
                                item.SettlementTransactionId = bulkTransaction.ID;
                                item.Status = MomoPayTransferAfterDeliveryStatusEum.Completed;
                                MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(item);

                                var settelmentAfterDelivery = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(item.TransactionId, item.MerchantRefId);
                                settelmentAfterDelivery.IsSettled = true;
                                MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(settelmentAfterDelivery);

                                // A row whose DeliveryAmount is zero also marks the record it
                                // points to through DeliveryOriginalId as settled, when that
                                // record exists.
                                if (settelmentAfterDelivery.DeliveryAmount == 0)
                                {
                                    var original = MomoPaySettelmentAfterDeliveryDbHelper.GetById(settelmentAfterDelivery.DeliveryOriginalId.GetValueOrDefault());
                                    if (original != null)
                                    {
                                        original.IsSettled = true;
                                        MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(original);
                                    }
                                }

                                if (settelmentAfterDelivery.DeliveryOriginalId != null && settelmentAfterDelivery.DeliveryAmount > 0)
                                {
                                    // The payout is the delivery amount less what was refunded.
                                    // For example, 1000 - 300 queues a transfer of 700 to the
                                    // original delivery request.
                                    var deliveryAmount = settelmentAfterDelivery.DeliveryAmount - item.RefundDeliveryAmount;

                                    var deliveryMerchantRequest = MomoPaySettelmentAfterDeliveryDbHelper.GetById(settelmentAfterDelivery.DeliveryOriginalId.GetValueOrDefault());

                                    if (deliveryMerchantRequest != null)
                                    {
                                        BackgroundJob.Enqueue(() => MomoPayShared.TransferDeliveryAmount(deliveryMerchantRequest, host.HostID, deliveryAmount));
                                    }

                                }

                                if (settelmentAfterDelivery.LogisticFeesOriginalId != null)
                                {
                                    // A null LogisticFeesAmount counts as 0. For example, 200 - 50
                                    // queues a logistic transfer of 150.
                                    var logisticAmount = settelmentAfterDelivery.LogisticFeesAmount.GetValueOrDefault() - item.RefundedLogisticFees;

                                    var logisticMerchantRequest = MomoPaySettelmentAfterDeliveryDbHelper.GetById(settelmentAfterDelivery.LogisticFeesOriginalId.GetValueOrDefault());
                                    if (logisticMerchantRequest != null)
                                    {
                                        BackgroundJob.Enqueue(() => MomoPayShared.TransferLogisticAmount(logisticMerchantRequest, host.HostID, logisticAmount));
                                    }
                                }

                                // This lookup depends only on the host, so every item gets the
                                // same result. A commission job is queued only when that
                                // merchant's MoMo Pay account allows commission transfers and the
                                // commission origin record exists.
                                var bankCommissionMerchant = MerchantDBHelper.GetBankCommissionMerchant(host.BankId.GetValueOrDefault());
                                if (bankCommissionMerchant != null)
                                {
                                    var momopayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(bankCommissionMerchant.MomoPayAccountId.GetValueOrDefault());
                                    if (momopayAccount?.AllowTransferCommissionAmount == true)
                                    {
                                        var commissionMerchantRequest = MomoPaySettelmentAfterDeliveryDbHelper.GetById(settelmentAfterDelivery.CommissionOriginalId.GetValueOrDefault());

                                        if (commissionMerchantRequest != null)
                                        {
                                            BackgroundJob.Enqueue(() => MomoPayShared.TransferCommissionAmount(commissionMerchantRequest, host.HostID));
                                        }
                                    }

                                }

                            }
                            // This looks up the after-delivery status row for the request's
                            // TransactionId and links it to the bulk transaction as well.
                            var check = MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(requestParameter.TransactionId);
                            check.SettlementTransactionId = bulkTransaction.ID;
                            MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(check);

                            // The refund detail row is completed and points to the new bulk
                            // transaction instead of the callback's original TransactionId.
                            momoPayRefundTxnDetails.Status = (int)RefundTxnDetailsStatus.Completed;
                            momoPayRefundTxnDetails.TransactionId = bulkTransaction.ID;
                            MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetails);
                            responseParameter.Success = SuccessEnum.OperationSucceeded;

                            // The merchant balance check runs only when none of the merchant's
                            // Refund or Transfer callback requests has status 1 or 4.
                            if (!MomoPayCallBackRequestDBHelper
                                .GetCallBackRequestByMerchantRefId(merchant.MerchantRefId)
                                .Where(x => x.CallBackType == (long)MOMOPayTransactionType.Refund || x.CallBackType == (long)MOMOPayTransactionType.Transfer)
                                .Where(x => x.CallBackStatus == 1 || x.CallBackStatus == 4).Any())
                            {
                                MomoPayShared.CheckMerchantBalance(merchant.MerchantRefId, terminal.NodeId, bulkTransaction.ID, merchant.BankId);
                            }
                        }
                    }
                }
                // This is reached after the success branch and also when no callback or host
                // matched. In the latter case the caller gets a default response.
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(log, out currCommunicationLogId);
                return responseParameter;
            }
            catch (Exception ex)
            {
                // The exception is recorded in ListExceptionDetails so that the log saved next
                // includes it, and it is then rethrown to the caller.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                SaveCommunicationLogsAndExceptionLogs(log, out currCommunicationLogId);
                throw ex;
            }
        }
    }

    public class CheckTransferDiscountStatus : CheckTransferDiscountStatus<ChkTransferFromOVAToMerchantReq, ChkTransferFromOVAToMerchantRes>
    { }
}
