/*
 * Marks a batch of merchant transfers as settled and queues the follow-up transfers for delivery,
 * logistic-fee and commission amounts. For each request item it updates the transfer status
 * record, the matching after-delivery settlement record and the AMS transaction, and it writes an
 * offsetting AMS entry. It then enqueues Hangfire jobs on MomoPayShared and saves the
 * communication log. The returned response is a new, empty R that carries no per-item results.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Framework.Interfaces;
using Hangfire;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.EntityDBHelper;
using CommunicationLog = Common.DbPropertyLayer.CommunicationLog;
using System; 
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// Closes the generic service over the concrete settle request and response message types, so
    /// callers need no type arguments.
    /// </summary>
    public class SettleTransferTransactionsService : SettleTransferTransactionsService<Common.Message.MoMoPayManagement.SettleTransferTransactionReq, Common.Message.MoMoPayManagement.SettleTransferTransactionRes> { }

    public class SettleTransferTransactionsService<T, R> : SOLRANEXOperationBase<T, R>
        where T : Common.Message.MoMoPayManagement.SettleTransferTransactionReq, new()
        where R : Common.Message.MoMoPayManagement.SettleTransferTransactionRes, new()
    {
        /// <summary>
        /// Receives the id produced by each SaveCommunicationLogsAndExceptionLogs call; every loop
        /// pass overwrites it.
        /// </summary>
        long currCommunicationLogId;
        public override R ExecuteOperation(T requestParameter)
        {
            R response = new R();
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
            var communicationLog = new CommunicationLog
            {
                RequestDateTime = DateTime.Now.ToString(),
                ServiceName = "SettleTransferTransactionsService",
                MerchantRefId = requestParameter.MerchantRefId,
                TerminalNodeId = requestParameter.TerminalNodeId
            };
            // An empty list returns the empty response without saving any communication log. An
            // exception stops the loop, and the database changes already made for earlier items
            // stay in place.
            foreach (var itemMerchantRequest in requestParameter.MerchantTransferNonSettleRequests)
            {
                itemMerchantRequest.HoldReason = 4;
                itemMerchantRequest.IsSettled = true;
                MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(itemMerchantRequest);
                MomoPaySettelmentAfterDelivery momoPaySettelmentAfterDelivery = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(itemMerchantRequest.TransactionId, itemMerchantRequest.MerchantRefId);
                momoPaySettelmentAfterDelivery.IsSettled = true;
                MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(momoPaySettelmentAfterDelivery);
                TransactionData transaction = TransactionDBHelper.GetTransaction(itemMerchantRequest.TransactionId);
                // The null-conditional chain yields null if the server instance, factory or list
                // is missing, or if no host has the transaction's HostRefId. Because host is
                // dereferenced only inside the try below, that case ends in the catch.
                var host = MWServer.Instance?.HostsFactory?.HostsList?.FirstOrDefault(x => x.HostRefId == transaction.HostRefId);
                AMSTransactions ams = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(itemMerchantRequest.TransactionId);
                ams.IsSettled = true;
                AMSTransactionsDBHelper.SaveAMSTransaction(ams);
                // Writes an offsetting entry for the same TxnId. Amount and NetAmount are negated,
                // so an Amount of 250 becomes -250. The entry uses type id 999 and keeps the
                // original TransactionTypeId as text in ExternalReferenceId. It is saved already
                // settled and flagged as a withdrawal.
                AMSTransactions trnReverse = new AMSTransactions
                {
                    TxnId = ams.TxnId,
                    TransactionTypeId = 999,
                    Amount = ams.Amount * -1,
                    CRDRType = 0,
                    MDRCalcValue = 0,
                    ConvFees = 0,
                    Tips = 0,
                    AcqFees = 0,
                    NetAmount = ams.NetAmount * -1,
                    MerchantRefID = ams?.MerchantRefID,
                    CreateDateTime = DateTime.Now,
                    UpdateDateTime = DateTime.Now,
                    ConsumerAmount = 0,
                    IsSettled = true,
                    IsWithdrawal = true,
                    IsSuspect=false,
                    ExternalReferenceId= ams.TransactionTypeId.ToString()

                };
                AMSTransactionsDBHelper.SaveAMSTransaction(trnReverse);
                // Only the steps from here on are covered by the catch. Exceptions from the
                // database calls above propagate without the communication log or exception
                // details being saved.
                try
                {
                    // If there is an original delivery record but the delivery amount is zero,
                    // nothing is transferred and that original record is only marked settled.
                    if (momoPaySettelmentAfterDelivery.DeliveryOriginalId != null && momoPaySettelmentAfterDelivery.DeliveryAmount == 0)
                    {
                        MomoPaySettelmentAfterDelivery deliveryIn = MomoPaySettelmentAfterDeliveryDbHelper.GetById(momoPaySettelmentAfterDelivery.DeliveryOriginalId ?? 0);
                        deliveryIn.IsSettled = true;
                        MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(deliveryIn);
                    }
                    if (momoPaySettelmentAfterDelivery.DeliveryOriginalId != null && momoPaySettelmentAfterDelivery.DeliveryAmount > 0)
                    {
                        // The amount left after refunds: a DeliveryAmount of 50 with a
                        // RefundDeliveryAmount of 20 gives 30 to transfer.
                        var deliveryAmount = momoPaySettelmentAfterDelivery.DeliveryAmount - itemMerchantRequest.RefundDeliveryAmount;
                        var deliveryMerchantRequest = MomoPaySettelmentAfterDeliveryDbHelper.GetById(momoPaySettelmentAfterDelivery.DeliveryOriginalId ?? 0);
                        if (deliveryMerchantRequest != null)
                        {
                            // Hangfire serializes the method call and its argument values when
                            // enqueuing, so the record, host id and amount are fixed now and the
                            // transfer runs later on a background worker.
                            BackgroundJob.Enqueue(()  => MomoPayShared.TransferDeliveryAmount(deliveryMerchantRequest, host.HostID, deliveryAmount));
                        }
                    }

                    if (momoPaySettelmentAfterDelivery.LogisticFeesOriginalId != null)
                    {
                        // A null LogisticFeesAmount counts as 0. With 12 in fees and 2 refunded,
                        // the job transfers 10.
                        var logisticAmount = (momoPaySettelmentAfterDelivery.LogisticFeesAmount ?? 0) - itemMerchantRequest.RefundedLogisticFees;
                        var logisticMerchantRequest = MomoPaySettelmentAfterDeliveryDbHelper.GetById(momoPaySettelmentAfterDelivery.LogisticFeesOriginalId ?? 0);
                        if (logisticMerchantRequest != null)
                        {
                            BackgroundJob.Enqueue(() => MomoPayShared.TransferLogisticAmount(logisticMerchantRequest, host.HostID, logisticAmount));
                        }
                    }

                    // The commission merchant is looked up by the host's BankId, using 0 when it
                    // is null. The job is queued only when that merchant's MomoPay account has
                    // AllowTransferCommissionAmount set to true.
                    var bankCommissionMerchant = MerchantDBHelper.GetBankCommissionMerchant((host.BankId ?? 0));
                    if (bankCommissionMerchant != null && (MomoPayAccountDbHelper.GetMomoPayAccount(bankCommissionMerchant.MomoPayAccountId ?? 0)?.AllowTransferCommissionAmount == true))
                    {
                        // A null CommissionOriginalId becomes id 0, and the job is queued only if
                        // GetById returns a record.
                        var commissionMerchantRequest = MomoPaySettelmentAfterDeliveryDbHelper.GetById(momoPaySettelmentAfterDelivery.CommissionOriginalId ?? 0);
                        if (commissionMerchantRequest != null)
                        {
                            BackgroundJob.Enqueue(() => MomoPayShared.TransferCommissionAmount(commissionMerchantRequest, host.HostID));
                        }
                    }

                    InternalResponse = JsonConvert.SerializeObject(response);
                    // This runs once per item, so the same communicationLog object and serialized
                    // request are saved on every pass.
                    SaveCommunicationLogsAndExceptionLogs(communicationLog, out currCommunicationLogId);
                }
                catch (Exception ex)
                {
                    InternalResponse = JsonConvert.SerializeObject(response);
                    // The exception is added to the base class's ListExceptionDetails before the
                    // save so that it is written with the log. It is then rethrown, which ends the
                    // loop and skips the remaining items.
                    base.ListExceptionDetails.Add(new ExceptionDetails(exception: ex));

                    SaveCommunicationLogsAndExceptionLogs(communicationLog, out currCommunicationLogId);

                    throw ex;
                }
            }
            return response;
        }
    }
}
