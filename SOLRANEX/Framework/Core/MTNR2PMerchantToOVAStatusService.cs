/*
 * Reconciles a merchant's pending R2P callback, a request to pull money from the merchant into the
 * OVA, by asking the MoMo host for its status and acting on the answer. The generic operation
 * loads the stored callback record, sends a GetR2PStatus request, and on anything other than a
 * successful reply weighs the merchant's unsettled transfers against the debt. From that it fails
 * the callback and settles through SettleMerchantWithOVAService, or schedules a re-run. On success
 * it stores bulk and AMS transactions, marks each transfer and settlement row settled, and
 * enqueues Hangfire jobs for delivery, logistic and commission transfers. Finally it checks the
 * merchant balance once no related callbacks remain open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Common.Message.MTNRefund;
using Framework.Definitions;
using Framework.Manager;
using Hangfire;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;

namespace Framework.Core
{
    /// <summary>
    /// Closes the generic operation over the concrete request and response types so callers can
    /// instantiate it without type arguments.
    /// </summary>
    public class MTNR2PMerchantToOVAStatusService : MTNR2PMerchantToOVAStatusService<MTNR2PMerchantToOVAStatusReq, MTNR2PMerchantToOVAStatusRes> { }

    /// <summary>
    /// The generic form lets subclasses supply derived request and response types; both need
    /// parameterless constructors because the operation builds its own R and the base class relies
    /// on new().
    /// </summary>
    public class MTNR2PMerchantToOVAStatusService<T, R> : SOLRANEXOperationBase<T, R>
                         where T : MTNR2PMerchantToOVAStatusReq, new()
        where R : MTNR2PMerchantToOVAStatusRes, new()
    {
        #region Variables
        /// <summary>
        /// Receives the id of the communication log row through the out parameter of
        /// SaveCommunicationLogsAndExceptionLogs.
        /// </summary>
        private long currCommunicationLogId;
        #endregion

        #region Methods

        /// <summary>
        /// Returns a fresh R with no Success value when the callback record is missing, is not of
        /// the R2PMerchantToOVA type, or is not pending; a missing host also ends without sending
        /// anything.
        /// </summary>
        public override R ExecuteOperation(T requestParameter)
        {
            R returnValue = new R();
            // The log starts with the local request time as a string and collects the
            // Internal/External request and response properties set below before it is saved.
            CommunicationLog communicationLog = new CommunicationLog { RequestDateTime = DateTime.Now.ToString(), ServiceName = "MTNR2PMerchantToOVAStatusService" };

            // Both ids round-trip through ToString and int.Parse; these run before the try block,
            // so an exception here bypasses the catch and is not added to the exception log.
            communicationLog.MerchantRefId = int.Parse(requestParameter.MerchantRefId.ToString());
            communicationLog.TerminalNodeId = int.Parse(requestParameter.TerminalNodeId.ToString());

            try
            {
                // The callback record is looked up by the request Id and serialized whole as the
                // internal request.
                MomoPayCallBackRequest callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.Id);
                InternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(callBackRequest);
                if (callBackRequest != null && callBackRequest.CallBackType == (int)MoMoPayCallBackConstants.MomoPayCallBackTypes.R2PMerchantToOVA && callBackRequest.CallBackStatus == (int)MoMoPayCallBackConstants.MomoPayCallBackStatus.Pending)
                {
                    // The as-cast yields null both for an unknown host and for a host of another
                    // type, and the null check below then skips all processing.
                    HostsCommunicatorWithVariables host = MWServer.Instance.HostsFactory.GetHost(requestParameter.HostId) as HostsCommunicatorWithVariables;
                    // Null merchant or terminal references fall back to id 0 in the lookups.
                    Merchant merchant = MerchantDBHelper.GetMerchant(callBackRequest.MerchantRefId ?? 0, false);
                    Terminal terminal = TerminalDBHelper.GetTerminal((int)(callBackRequest.TerminalNodeId ?? 0));
                    Common.DbPropertyLayer.Transaction transaction = TransactionDBHelper.GetTransaction(requestParameter.TransactionId);

                    if (host != null)
                    {
                        // The request reference sent to the host is the callback Id, so the status
                        // query targets the R2P started for this callback.
                        MOMOPayConfigurations MOMOPayConfigurations = new MOMOPayConfigurations { TransactionType = MOMOPayConstants.MOMOPayTransactionType.GetR2PStatus, RequestReferenceId = requestParameter.Id.ToString(), MomoPayApiUser = requestParameter.MomoPayApiUser, MomoPayApiPassword = requestParameter.MomoPayApiPassword };
                        // Only the transaction type, reference id and API user are serialized into
                        // the logged external request; the password is left out of the anonymous
                        // object.
                        ExternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(new { MOMOPayConfigurations.TransactionType, MOMOPayConfigurations.RequestReferenceId, MOMOPayConfigurations.MomoPayApiUser });
                        ExternalResponseBase externalResponse = host.SendMessage(null, MOMOPayConfigurations);
                        ExternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(externalResponse);
                        MOMOPayExternalRes momoPayExternalRes = null;
                        GetR2PStatusRes getR2PStatusRes = null;
                        if (externalResponse != null)
                        {
                            // A direct cast, so a response of another type throws
                            // InvalidCastException, which the catch logs and rethrows.
                            momoPayExternalRes = (MOMOPayExternalRes)externalResponse;

                            if (momoPayExternalRes != null && !string.IsNullOrWhiteSpace(momoPayExternalRes.ResponseStr))
                            {
                                getR2PStatusRes = Newtonsoft.Json.JsonConvert.DeserializeObject<GetR2PStatusRes>(momoPayExternalRes.ResponseStr);
                            }
                        }
                        // Built once with the callback's amounts and ids; each outcome below sets
                        // its own Status before saving it.
                        MomoPayRefundTxnDetails refundDetails = new MomoPayRefundTxnDetails
                        {
                            DateTime = DateTime.Now,
                            MasterTransactionId = callBackRequest.MasterTransactionId,
                            MerchantRefId = callBackRequest.MerchantRefId.GetValueOrDefault(),
                            TerminalNodeId = callBackRequest.TerminalNodeId.GetValueOrDefault(),
                            Stage = 12,
                            TransactionAmount = callBackRequest.TransactionAmount,
                            TransactionId = callBackRequest.TransactionId,
                            Reason = "Check R2P From Merchant To OVA"
                        };
                        // Success needs all of a response, a non-null body, HTTP 200 and a parsed
                        // status of exactly "SUCCESSFUL"; any other combination takes the failure
                        // branch.
                        if (!(externalResponse != null && momoPayExternalRes != null && momoPayExternalRes.ResponseStr != null && momoPayExternalRes.ResponseCode == System.Net.HttpStatusCode.OK && getR2PStatusRes != null && getR2PStatusRes.status == "SUCCESSFUL"))
                        {
                            // On failure, the merchant's transfers not yet settled decide what
                            // happens to the debt.
                            List<MomoPayTransferAfterDeliveryStatus> merchantTransactions = MomoPayTransferAfterDeliveryStatusDbHelper.GetMerchantInitialNotSettleTransactions(callBackRequest.MerchantRefId ?? 0);
                            long totalTxnAmount = 0;
                            // A null or empty list leaves the total at 0.
                            if (merchantTransactions?.Any() == true)
                            {
                                totalTxnAmount = merchantTransactions.Sum(x => x.NetAmount);
                            }
                            // Example: unsettled net amounts summing to 500 against a debt of 300
                            // give 500 > 300, so the callback fails and the merchant is settled
                            // from its own balance.
                            if (totalTxnAmount > requestParameter.MerchantDebt)
                            {
                                callBackRequest.IsProcessing = false;
                                callBackRequest.CallBackStatus = (int)MoMoPayCallBackConstants.MomoPayCallBackStatus.Failed;
                                callBackRequest.ResponseStr = momoPayExternalRes?.ResponseStr;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                // Marks the refund as failed to retrieve money while the debt is
                                // covered from the unsettled transfers.
                                refundDetails.Status = (int)MoMoPayConstants.MomoPayPendingTransactionStatus.Retrieving_money_faied;
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(refundDetails);

                                //release other transaction as we settle the debt
                                foreach(MomoPayTransferAfterDeliveryStatus mono in merchantTransactions)
                                {
                                    // Clearing both hold fields releases each transfer from the
                                    // hold placed for this R2P.
                                    mono.HoldRequestRefId = null;
                                    mono.HoldReason = null;
                                    MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(mono);
                                }

                                // The settle request carries both the merchant's unsettled total
                                // and the debt, plus the same transfer list, so that service can
                                // offset one against the other.
                                SettleMerchantWithOVAService settleMerchant = new SettleMerchantWithOVAService();
                                SettleMerchantWithOVAReq settleMerchantWithOVAReq = new SettleMerchantWithOVAReq
                                {
                                    MerchantBalance = totalTxnAmount,
                                    MerchantDebt = requestParameter.MerchantDebt,
                                    MasterTransactionId = callBackRequest.MasterTransactionId,
                                    MerchantRefId = merchant.MerchantRefId,
                                    TerminalNodeId = terminal.NodeId,
                                    TransactionId = callBackRequest.TransactionId.GetValueOrDefault(),
                                    BankId = merchant.BankId.GetValueOrDefault()
                                };

                                settleMerchantWithOVAReq.MerchantTransferNonSettleRequests = merchantTransactions;
                                settleMerchant.ExecuteOperation(settleMerchantWithOVAReq);


                            }
                            else if (requestParameter.MerchantDebt - totalTxnAmount == callBackRequest.TransactionAmount)
                            {
                                callBackRequest.IsProcessing = false;
                                callBackRequest.CallBackStatus = (int)MoMoPayCallBackConstants.MomoPayCallBackStatus.Pending;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                // Schedules another run of this callback id with the argument 10
                                // and records the refund as Waiting.
                                MoMoPayCallBackManager.ToReRunAgain(requestParameter.Id, 10);
                                refundDetails.Status = (int)MoMoPayConstants.MomoPayPendingTransactionStatus.Waiting;
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(refundDetails);
                                returnValue.Success = SuccessEnum.Success;
                            }
                            else
                            {
                                // Any other gap between debt and balance is treated as partial:
                                // the callback fails and whatever the merchant has is settled
                                // against the debt.
                                callBackRequest.IsProcessing = false;
                                callBackRequest.CallBackStatus = (int)MoMoPayCallBackConstants.MomoPayCallBackStatus.Failed;
                                callBackRequest.ResponseStr = momoPayExternalRes?.ResponseStr;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                refundDetails.Status = (int)MoMoPayConstants.MomoPayPendingTransactionStatus.Partial_retrieving_money;
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(refundDetails);

                                //release Loan from merchant
                                SettleMerchantWithOVAService settleMerchant = new SettleMerchantWithOVAService();
                                SettleMerchantWithOVAReq settleMerchantWithOVAReq = new SettleMerchantWithOVAReq
                                {
                                    MerchantBalance = totalTxnAmount,
                                    MerchantDebt = requestParameter.MerchantDebt,
                                    MasterTransactionId = callBackRequest.MasterTransactionId,
                                    MerchantRefId = merchant.MerchantRefId,
                                    TerminalNodeId = terminal.NodeId,
                                    TransactionId = callBackRequest.TransactionId.GetValueOrDefault(),
                                    BankId = merchant.BankId.GetValueOrDefault()
                                };

                                settleMerchantWithOVAReq.MerchantTransferNonSettleRequests = merchantTransactions;
                                settleMerchant.ExecuteOperation(settleMerchantWithOVAReq);
                                returnValue.Success = SuccessEnum.Success;
                            }
                            // Each failure branch logs and returns here, so the success steps
                            // below run only when the status check passed.
                            InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(returnValue);
                            SaveCommunicationLogsAndExceptionLogs(communicationLog, out currCommunicationLogId);
                            return returnValue;
                        }

                        //Refund amount success change status
                        refundDetails.Status = (int)MoMoPayConstants.MomoPayPendingTransactionStatus.Retrieving_money_successfully;
                        MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(refundDetails);

                        MessagesAdapter messagesAdapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
                        ExecuteTransactionRes response = new ExecuteTransactionRes();
                        messagesAdapter.ConvertFromExternalResponse(externalResponse, response);
                        // The callback is marked successful and its raw host reply kept, so it no
                        // longer matches the pending filters used here or below.
                        callBackRequest.IsProcessing = false;
                        callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.Successful;
                        callBackRequest.ResponseStr = momoPayExternalRes?.ResponseStr;
                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                        // TryRemove drops this id from the manager's shared pending map and does
                        // nothing if the id is absent.
                        MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.Id, out _);

                        InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(returnValue);

                        // The bulk transaction takes the callback amount but the currency and URN
                        // of the transaction named in the request, and its AMS record is stored
                        // right after.
                        Transaction bulkTransaction = MomoPayShared.StoreTransaction(merchant, terminal, callBackRequest.TransactionAmount, transaction.CurrencyId.GetValueOrDefault(), transaction.URN, host);
                        MomoPayShared.StoreAMSTransaction(merchant, terminal, bulkTransaction, callBackRequest.TransactionAmount, bulkTransaction.Amount.GetValueOrDefault());

                        // Hangfire serializes the call with its arguments at enqueue time and runs
                        // it on a worker later; getR2PStatusRes is non-null here because the
                        // success check required it.
                        BackgroundJob.Enqueue(() => MomoPayShared.SettleBulkTransaction(getR2PStatusRes.financialTransactionId, bulkTransaction));

                        //settle merchant transactions
                        List<MomoPayTransferAfterDeliveryStatus> momoTransfers = MomoPayTransferAfterDeliveryStatusDbHelper.solranex_GetTransferRequests(callBackRequest.MerchantRefId.GetValueOrDefault(), null, null, null);

                        foreach (MomoPayTransferAfterDeliveryStatus momoPayTransferAfterDeliveryStatus in momoTransfers)
                        {
                            AMSTransactions amsTxn = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(momoPayTransferAfterDeliveryStatus.TransactionId);
                            // The original AMS row is flagged settled, then a withdrawal row
                            // mirrors it with negated figures; an Amount of 1000 becomes −1000,
                            // tagged with the host's financial transaction id.
                            amsTxn.IsSettled = true;
                            AMSTransactionsDBHelper.SaveAMSTransaction(amsTxn);
                            AMSTransactions txnRow = new AMSTransactions { TxnId = amsTxn.TxnId, TransactionTypeId = (int)TransactionTypes.Revenuewithdrawal, Amount = amsTxn.Amount * -1, CRDRType = 0, MDRCalcValue = 0, ConvFees = 0, Tips = 0, AcqFees = 0, NetAmount = amsTxn.NetAmount * -1, CreateDateTime = DateTime.Now, UpdateDateTime = DateTime.Now, ConsumerAmount = 0, MerchantRefID = amsTxn?.MerchantRefID, IsSettled = true, IsWithdrawal = true, IsSuspect = false, ExternalReferenceId = getR2PStatusRes?.financialTransactionId };
                            AMSTransactionsDBHelper.SaveAMSTransaction(txnRow);

                            // Each transfer is linked to the new bulk transaction through
                            // SettlementTransactionId and marked settled with the R2P-response
                            // reason.
                            momoPayTransferAfterDeliveryStatus.HoldReason = (int)MomoPayTransferAfterDeliveryStatusReasonEum.R2POVAResponse;
                            momoPayTransferAfterDeliveryStatus.IsSettled = true;
                            momoPayTransferAfterDeliveryStatus.SettlementTransactionId = bulkTransaction.ID;
                            momoPayTransferAfterDeliveryStatus.Status = MomoPayTransferAfterDeliveryStatusEum.Settled;
                            MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(momoPayTransferAfterDeliveryStatus);

                            // The settlement row is matched on transaction id and merchant and
                            // marked settled as well.
                            MomoPaySettelmentAfterDelivery momoPaySettlement = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(momoPayTransferAfterDeliveryStatus.TransactionId, momoPayTransferAfterDeliveryStatus.MerchantRefId);
                            momoPaySettlement.IsSettled = true;
                            MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(momoPaySettlement);

                            // With a zero delivery amount there is nothing to transfer, so the
                            // linked original delivery row is simply marked settled.
                            if (momoPaySettlement.DeliveryAmount == 0 && momoPaySettlement.DeliveryOriginalId.HasValue)
                            {
                                MomoPaySettelmentAfterDelivery deliveryRow = MomoPaySettelmentAfterDeliveryDbHelper.GetById(momoPaySettlement.DeliveryOriginalId.GetValueOrDefault());
                                deliveryRow.IsSettled = true;
                                MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(deliveryRow);
                            }


                            if (momoPaySettlement.DeliveryOriginalId.HasValue && momoPaySettlement.DeliveryAmount > 0)
                            {
                                // Example: a delivery amount of 200 with 50 already refunded
                                // enqueues a transfer of 150 to the original delivery request.
                                long deliveryAmount = momoPaySettlement.DeliveryAmount - momoPayTransferAfterDeliveryStatus.RefundDeliveryAmount;
                                MomoPaySettelmentAfterDelivery deliveryMerchantRequest = MomoPaySettelmentAfterDeliveryDbHelper.GetById(momoPaySettlement.DeliveryOriginalId.GetValueOrDefault());
                                if (deliveryMerchantRequest != null)
                                {
                                    BackgroundJob.Enqueue(() => MomoPayShared.TransferDeliveryAmount(deliveryMerchantRequest, host.HostID, deliveryAmount));

                                }
                            }
                            if (momoPaySettlement.LogisticFeesOriginalId.HasValue)
                            {
                                // A null logistic fee counts as 0 before the refunded fees are
                                // subtracted.
                                long logisticAmount = momoPaySettlement.LogisticFeesAmount.GetValueOrDefault() - momoPayTransferAfterDeliveryStatus.RefundedLogisticFees;
                                MomoPaySettelmentAfterDelivery logisticMerchantRequest = MomoPaySettelmentAfterDeliveryDbHelper.GetById(momoPaySettlement.LogisticFeesOriginalId.GetValueOrDefault());
                                if (logisticMerchantRequest != null)
                                {
                                    BackgroundJob.Enqueue(() => MomoPayShared.TransferLogisticAmount(logisticMerchantRequest, host.HostID, logisticAmount));
                                }
                            }

                            // The commission transfer is enqueued only when the host bank has a
                            // commission merchant whose MoMo account allows commission transfers
                            // and the linked commission row exists.
                            Merchant bankMerchant = MerchantDBHelper.GetBankCommissionMerchant(host.BankId.GetValueOrDefault());
                            if (bankMerchant != null)
                            {
                                bool? enableTransferCommission = MomoPayAccountDbHelper.GetMomoPayAccount(bankMerchant.MomoPayAccountId.GetValueOrDefault())?.AllowTransferCommissionAmount;
                                if (enableTransferCommission.GetValueOrDefault())
                                {
                                    MomoPaySettelmentAfterDelivery commissionMerchantRequest = MomoPaySettelmentAfterDeliveryDbHelper.GetById(momoPaySettlement.CommissionOriginalId.GetValueOrDefault());
                                    if (commissionMerchantRequest != null)
                                    {
                                        BackgroundJob.Enqueue(() => MomoPayShared.TransferCommissionAmount(commissionMerchantRequest, host.HostID));
                                    }
                                }
                            }
                            // Serializes the current return value again after each transfer.
                            InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(returnValue);
                        }

                        //Check merchant balance if there is no merchant child request
                        List<MomoPayCallBackRequest> momoPayCallBacks = MomoPayCallBackRequestDBHelper.GetCallBackRequestByMerchantRefId(merchant.MerchantRefId, null, null).Where(x => x.CallBackType == (int)MoMoPayCallBackConstants.MomoPayCallBackTypes.CheckOVABalanceForRefundToMerchant || x.CallBackType == (int)MoMoPayCallBackConstants.MomoPayCallBackTypes.R2PMerchantToOVA).Where(x => x.CallBackStatus == (int)MoMoPayCallBackConstants.MomoPayCallBackStatus.Pending || x.CallBackStatus == (int)MoMoPayCallBackConstants.MomoPayCallBackStatus.Inprocess).ToList();
                        // The balance check runs only when no such callback remains open for the
                        // merchant.
                        if (momoPayCallBacks?.Any() != true)
                        {
                            MomoPayShared.CheckMerchantBalance(merchant.MerchantRefId, terminal.NodeId, transaction.ID, merchant.BankId);
                        }
                        InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(returnValue);
                        SaveCommunicationLogsAndExceptionLogs(communicationLog, out currCommunicationLogId);
                    }
                    return returnValue;
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded and the logs saved before rethrowing, so the caller
                // still sees the failure.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                SaveCommunicationLogsAndExceptionLogs(communicationLog, out currCommunicationLogId);
                throw;
            }
            return returnValue;
        }
        #endregion
    }
}
