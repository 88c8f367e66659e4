/*
 * Checks whether a MoMo Pay transfer made after delivery has finished and, once the provider
 * reports it successful, settles the stored records and queues the follow-on transfers.
 * ExecuteOperation validates the stored callback request, asks the host for the transfer status,
 * and then marks the callback failed, queues it for a rerun, or completes it. On success,
 * SettleTransaction settles the settlement row and the master AMS transaction, and
 * PostSettlementTransfer enqueues Hangfire jobs for the delivery, logistic fee, commission and
 * discount transfers. Each job sends a Transfer request and, on a 202 reply, records an Initiated
 * callback request plus a PendingRequests entry due five minutes later.
 */
using Common.Constants;
using Common.Exceptions;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Framework.Manager;
using Hangfire;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Web;
using Utilities = SOLRANEX.Utilities;
using MOMOPayTransactionType = Common.Constants.MOMOPayConstants.MOMOPayTransactionType;

namespace Framework.Core
{
    /// <summary>
    /// Generic over the request and response types, and both must have a parameterless constructor.
    /// ExecuteOperation builds its response with new R() and returns it unfilled on every path that
    /// completes normally.
    /// </summary>
    public class ChkTransferStatusAfterDelivery<T, R> : SOLRANEXOperationBase<T, R> where R : MoMoPayCheckTransferStatusAndSettleTransactionAfterDeliveryRes, new() where T : MoMoPayCheckTransferStatusAndSettleTransactionAfterDeliveryReq, new()
    {
        /// <summary>
        /// Receives the out value of SaveCommunicationLogsAndExceptionLogs. Every method that
        /// writes a log overwrites it, so it only holds the value from the latest save.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// Both overrides forward straight to the base property. TransferDeliveryAmount is the only
        /// method here that writes AdditionalExternalResponse.
        /// </summary>
        protected override string AdditionalExternalRequest { get => base.AdditionalExternalRequest; set => base.AdditionalExternalRequest = value; }
        protected override string AdditionalExternalResponse { get => base.AdditionalExternalResponse; set => base.AdditionalExternalResponse = value; }

        /// <summary>
        /// Runs the status check for one callback request identified by
        /// requestParameter.ReferenceId. Every lookup failure throws a SOLRANEXBusinessException,
        /// which the catch block logs and rethrows. Provider outcomes that are not successful do
        /// not throw; they update the stored callback and return the empty response.
        /// </summary>
        public override R ExecuteOperation(T requestParameter)
        {
            R response = new R();
            try
            {
                // The incoming request is serialized before any lookup, so the communication log
                // written in the catch block still shows it when validation fails.
                InternalRequest = JsonConvert.SerializeObject(requestParameter);

                // The callback row is the anchor for the whole run. Its HostRefId picks the host,
                // its MerchantRefId picks the merchant, and its status is what the later branches
                // update.
                var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
                // Only a row of type TransferAfterDelivery that is still Initiated may be checked.
                // Success sets it to Completed and a final failure sets it to 3, so a repeated
                // call for the same ReferenceId after either outcome is rejected here with
                // InvalidRequest.
                if (callBackRequest == null || callBackRequest.CallBackType != (int)MomoPayCallBackType.TransferAfterDelivery || callBackRequest.CallBackStatus != (int)MomoPayCallBackStatus.Initiated)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
                }

                // The host is matched in the in-memory HostsList by the HostRefId stored on the
                // callback. The request cannot choose a different host.
                var Host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);
                if (Host == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
                }
                // The host's message format and type are stored on the operation before any call
                // is made. Later logging in this run therefore carries them even if a later step
                // throws.
                MessageFormatId = (int)Host.MessageFormat;
                MessageTypeId = (int)Host.MessageType;

                // The merchant comes from the cached MerchantList, not the database. Its MoMo Pay
                // account must also exist, or the run stops with InvalidMomoPayAccountData before
                // anything is sent.
                var masterMerchant = CacheManager.Instance.MerchantList.FirstOrDefault(x => x.MerchantRefId == callBackRequest.MerchantRefId);
                if (masterMerchant == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidMerchant);
                }
                var momoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(masterMerchant.MomoPayAccountId.GetValueOrDefault());
                if (momoPayAccount == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidMomoPayAccountData);
                }

                // The transfer-after-delivery status row is found by the request's TransactionId.
                // Each outcome below rewrites its Status, so a missing row stops the run before
                // the provider is called.
                var transferDeliveryReq = MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(requestParameter.TransactionId);
                if (transferDeliveryReq == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
                }

                // The status check reuses the callback's ReferenceId as the provider request
                // reference. This is how the provider identifies which earlier transfer to report
                // on. No request body is sent.
                var momoPayConfigurations = new MOMOPayConfigurations()
                {
                    TransactionType = MOMOPayTransactionType.CheckTransferStatus,
                    RequestReferenceId = requestParameter.ReferenceId.ToString(),
                    MomoPayApiUser = Host.APIUserId
                };

                // ExternalRequest is serialized before the API password is set on the
                // configuration, so the logged copy does not include the password.
                ExternalRequest = JsonConvert.SerializeObject(momoPayConfigurations);
                momoPayConfigurations.MomoPayApiPassword = Host.APIUserPassword;

                var ExternalRes = Host.SendMessage(null, momoPayConfigurations) as MOMOPayExternalRes;

                ExternalResponse = JsonConvert.SerializeObject(ExternalRes);

                GetTransferStatusRes getTransferStatusRes = null;
                // The body is deserialized only when it has non-whitespace text. An empty or blank
                // body leaves getTransferStatusRes null, which the next check treats as not
                // successful.
                if (ExternalRes != null && !string.IsNullOrWhiteSpace(ExternalRes.ResponseStr))
                {
                    getTransferStatusRes = JsonConvert.DeserializeObject<GetTransferStatusRes>(ExternalRes.ResponseStr);
                }
                // Success needs all of the following: a response object, a body, HTTP 200, a body
                // that parsed, and status exactly "SUCCESSFUL". For example, a 200 reply whose
                // status is any other string falls into this branch and, not being 400/404/500, is
                // queued for a rerun.
                if (ExternalRes == null || ExternalRes.ResponseStr == null || ExternalRes.ResponseCode != HttpStatusCode.OK || getTransferStatusRes == null || getTransferStatusRes.status != "SUCCESSFUL")
                {
                    // IsProcessing is cleared on both the final-failure and the rerun path. This
                    // lets the row be picked up again by whatever checks that flag.
                    callBackRequest.IsProcessing = false;
                    if (ExternalRes != null && (ExternalRes.ResponseCode == HttpStatusCode.BadRequest
                        || ExternalRes.ResponseCode == HttpStatusCode.NotFound || ExternalRes.ResponseCode == HttpStatusCode.InternalServerError))
                    {
                        //the errors 400 (BAD_REQUEST), 404 (NOT_FOUND), 500 (SERVER_ERROR) are final and marked as failed, any other result is rerun
                        callBackRequest.CallBackStatus = 3;//failed
                        // On this final path the row is saved with the provider body and removed
                        // from the in-memory PendingRequests. Without the removal, the pending
                        // entry would keep scheduling checks for a callback already marked failed.
                        callBackRequest.ResponseStr = ExternalRes?.ResponseStr;
                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                        MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out var _);

                        // The status row is first saved as failed. For a 500 whose reason is
                        // INTERNAL_PROCESSING_ERROR or NOT_ENOUGH_FUNDS, it is then saved again as
                        // Created, so only those two reasons end with the row back in its created
                        // state. The callback row stays failed in both cases.
                        transferDeliveryReq.Status = MomoPayTransferAfterDeliveryStatusEum.Faild;
                        MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(transferDeliveryReq);
                        // The reason is read from the parsed body. If the body was empty or did
                        // not parse, getTransferStatusRes is null, the null-conditional
                        // comparisons are false, and the row stays failed.
                        if(ExternalRes.ResponseCode == HttpStatusCode.InternalServerError
                            && (getTransferStatusRes?.reason == "INTERNAL_PROCESSING_ERROR" || getTransferStatusRes?.reason == "NOT_ENOUGH_FUNDS"))
                        {
                            transferDeliveryReq.Status = MomoPayTransferAfterDeliveryStatusEum.Created;
                            MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(transferDeliveryReq);
                        }
                    }
                    else
                    {
                        // Any other result, including a missing response or a 200 with a
                        // non-successful status, keeps the callback Initiated and hands it to
                        // ToReRunAgain. The rerun type depends on the host's ManualCheckStatus
                        // flag.
                        callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.Initiated;
                        callBackRequest.ResponseStr = ExternalRes?.ResponseStr;
                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                        MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, (Host.ManualCheckStatus) ? MOMOPayRerunTypeEnum.ManualCheckStatus : MOMOPayRerunTypeEnum.IncompleteTransactionStatus);
                    }
                    // Both failure paths return the empty response without throwing. The caller
                    // cannot tell a final failure from a scheduled rerun by the return value.
                    return response;
                }

                // The callback is marked Completed and dropped from PendingRequests before any
                // settlement work. If SettleTransaction or PostSettlementTransfer later throws,
                // the catch logs and rethrows, but a retry with the same ReferenceId will then
                // fail the Initiated check.
                callBackRequest.IsProcessing = false;
                callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.Completed;
                callBackRequest.ResponseStr = ExternalRes.ResponseStr;
                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out var _);


                // The status row records both the Transferred state and IsSettled = true in one
                // save, ahead of the AMS settlement done by SettleTransaction.
                transferDeliveryReq.Status = MomoPayTransferAfterDeliveryStatusEum.Transferred;
                transferDeliveryReq.IsSettled = true;
                MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(transferDeliveryReq);
                // The provider's financialTransactionId becomes the ExternalReferenceId of the
                // negating AMS row. The caller's CallBackURL, if present, is used for a redirect
                // after settlement.
                SettleTransaction(callBackRequest, getTransferStatusRes?.financialTransactionId, requestParameter.CallBackURL);
                /////notice this is the real transfer of the merchants
                PostSettlementTransfer(callBackRequest, Host);
                // The communication log is written only after settlement and job enqueueing have
                // both returned. A failure in either step is instead logged by the catch block,
                // together with its exception details.
                InternalResponse = JsonConvert.SerializeObject(response);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                return response;
            }
            catch (Exception ex)
            {
                // The exception is added to ListExceptionDetails before the log is saved, so the
                // saved log includes it. It is then rethrown to the caller.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                InternalResponse = JsonConvert.SerializeObject(response);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                throw ex;
            }
        }

        /// <summary>
        /// Settles the settlement row matched by the callback's TransactionId (0 when null) and
        /// MerchantRefId. It then marks the master AMS transaction settled and adds a row that
        /// cancels it out. If no settlement row is found, it returns without settling anything and
        /// without redirecting.
        /// </summary>
        private void SettleTransaction(MomoPayCallBackRequest callBackRequest, string financialTransactionId, string callBackURL)
        {
            var momoPaySettelmentAfterDelivery = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(
                callBackRequest.TransactionId ?? 0, callBackRequest.MerchantRefId == null ? null : (long?)callBackRequest.MerchantRefId);
            if (momoPaySettelmentAfterDelivery == null)
            {
                return;
            }
            var master = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(callBackRequest.TransactionId.GetValueOrDefault());
            // The master's IsSettled flag guards against settling twice. A second run for an
            // already settled master returns here, so no second negating row is written and no
            // redirect happens.
            if (master.IsSettled)//already settled before
            {
                return;
            }
            // The settlement row is saved first, then the master flag, then the negating row. Each
            // is a separate save, so a failure part way leaves the earlier saves in place.
            momoPaySettelmentAfterDelivery.IsSettled = true;
            MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(momoPaySettelmentAfterDelivery);
            /////////////////////////// edit amount in amstransaction
            master.IsSettled = true;// we need to ensure to handle ams trasnaction as well 
            AMSTransactionsDBHelper.SaveAMSTransaction(master);
            // The new row copies the master's TxnId and MerchantRefID and negates its amounts. For
            // example, Amount 150.00 with NetAmount 145.00 gives -150.00 and -145.00, so the two
            // rows sum to zero. Fees, tips and consumer amount are written as zero.
            AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
            {
                TxnId = master.TxnId,
                TransactionTypeId = 999,
                Amount = decimal.MinusOne * master.Amount,
                CRDRType = 0m,
                MDRCalcValue = 0m,
                ConvFees = 0,
                Tips = 0,
                AcqFees = 0,
                NetAmount = master.NetAmount * decimal.MinusOne,
                CreateDateTime = DateTime.Now,
                UpdateDateTime = DateTime.Now,
                ConsumerAmount = 0m,
                MerchantRefID = master.MerchantRefID,
                IsSettled = true,
                IsWithdrawal = true,
                //if the masterTrxn is marked as suspicious no worries because now the trx net amount is equal to 0 (and it is not a group trx) it will return an error befor
                IsSuspect = false,//the request should not be marked as suspect
                ExternalReferenceId = financialTransactionId
            });

            // The redirect is attempted only after all settlement saves. Any exception it raises,
            // including one from having no current HTTP context, is only recorded in
            // ListExceptionDetails, so settlement is not undone.
            if (!string.IsNullOrWhiteSpace(callBackURL))
            {
                try
                {
                    HttpContext.Current.Response.Redirect(callBackURL);
                }
                catch(Exception Ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(Ex));
                }
            }


        }

        /// <summary>
        /// Loads the same settlement row as SettleTransaction, found by the same keys, and enqueues
        /// one Hangfire job per follow-on transfer it calls for. If no row matches, nothing is
        /// enqueued.
        /// </summary>
        private void PostSettlementTransfer(MomoPayCallBackRequest callBackRequest, SOLRANEX.HostsCommunicatorEngine.HostsCommunicator host)
        {
            var childMerchantReq = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(
                callBackRequest.TransactionId ?? 0, callBackRequest.MerchantRefId == null ? null : (long?)callBackRequest.MerchantRefId);
            if (childMerchantReq == null)
            {
                return;
            }
            try
            {
                // Hangfire serializes the method call and its arguments, so each job later
                // receives the values as they were now. A null TransactionDeliveryAmount is passed
                // as 0, which TransferDeliveryAmount treats as settle-without-transfer.
                BackgroundJob.Enqueue(() => TransferDeliveryAmount(childMerchantReq, host, callBackRequest.TransactionDeliveryAmount.GetValueOrDefault()));

                ////start logitsrics transfer (if needed)
                if (childMerchantReq.LogisticFeesOriginalId != null && callBackRequest.TransactionLogisticFees != 0) //transfer logistics fees
                {
                    // The logistic fee job is enqueued only when the row points at a logistic fee
                    // settlement and the callback's fee differs from zero.
                    BackgroundJob.Enqueue(() => TransferLogisticFees(childMerchantReq, host, callBackRequest.TransactionLogisticFees.GetValueOrDefault()));
                }
                ////end

                if (childMerchantReq.CommissionOriginalId != null)
                {
                    // The commission job depends on the bank's commission merchant wallet, looked
                    // up through the host's BankId. The job is enqueued only when that wallet
                    // allows commission transfers and the row's CommissionAmount is non-zero.
                    var bankCommissionChildMerchant = MerchantDBHelper.GetBankCommissionMerchant(host.BankId.GetValueOrDefault());
                    var WalletMOMOAccount = MomoPayAccountDbHelper.GetMomoPayAccount(bankCommissionChildMerchant.MomoPayAccountId.GetValueOrDefault());
                    if (WalletMOMOAccount.AllowTransferCommissionAmount == true && childMerchantReq.CommissionAmount != 0)
                    {
                        //transfer commission if Host is enabled to 
                        BackgroundJob.Enqueue(() => TransferCommissionAmount(childMerchantReq, host));
                    }
                }

                if (childMerchantReq.DiscountOriginalId != null)
                {
                    // The discount job receives only the bank id, not the host.
                    // TransferDiscountAmount finds its own discount host for that bank.
                    BackgroundJob.Enqueue(() => TransferDiscountAmount(childMerchantReq, host.BankId));
                }
            }
            catch (Exception ex)
            {
                // This catch only covers the lookups and the enqueue calls. Exceptions thrown
                // while a job runs surface in Hangfire, not here.
                throw ex;//managed and noted when the exception is thrown via the hangfires.
            }
        }

        /// <summary>
        /// Sends the discount recorded on the settlement row named by DiscountOriginalId to the
        /// master merchant's MoMo Pay number. It uses the DiscountTransfer host of the given bank.
        /// It stops with an exception if that row is already settled or refunded, or if the host,
        /// master merchant or account cannot be found.
        /// </summary>
        public void TransferDiscountAmount(MomoPaySettelmentAfterDelivery childMerchantReq, long? bankId)
        {
            try
            {
                InternalRequest = JsonConvert.SerializeObject(childMerchantReq);
                var momoPaySettelmentAfterDelivery = MomoPaySettelmentAfterDeliveryDbHelper.GetById((long)childMerchantReq.DiscountOriginalId);
                if (momoPaySettelmentAfterDelivery.IsSettled)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadySetteled);
                }
                if (momoPaySettelmentAfterDelivery.IsRefund)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadyRefunded);
                }

                // The discount host is chosen by message format DiscountTransfer and matching
                // BankId, not by the host that ran the status check. With several matches, the
                // first in HostsList wins.
                var discountHost = MWServer.Instance.HostsFactory?.HostsList
                        ?.Where(s=>s.MessageFormat == MessageFormat.DiscountTransfer 
                        && s.BankId == bankId)
                        ?.FirstOrDefault();
                if(discountHost == null)
                {
                    throw new SOLRANEXBusinessException("Discount Host not found");
                }


                // The master merchant is found through the master transaction's AMS row. If that
                // row or its MerchantRefID is missing, GetValueOrDefault passes 0 and the lookup
                // is expected to return null, which raises "Master merchant not found".
                var masterMerchant = MerchantDBHelper.GetMerchant((AMSTransactionsDBHelper.GetAMSTransactionByTxnId((long)childMerchantReq.MasterTransactionId)?.MerchantRefID).GetValueOrDefault(), false);
                if (masterMerchant == null)
                {
                    throw new SOLRANEXBusinessException("Master merchant not found"); 
                }
                var masterMerchantMOMOPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(masterMerchant.MomoPayAccountId.GetValueOrDefault());
                if (masterMerchantMOMOPayAccount == null)
                {
                    throw new SOLRANEXBusinessException("Master merchant MOMO Account not found");
                }
                var discountTransaction = TransactionDBHelper.GetTransaction(momoPaySettelmentAfterDelivery.TransactionId.GetValueOrDefault());
                // The stored discount is converted to a long in the transaction currency's minor
                // units, using that currency's decimal fraction.
                int curFrac = CurrencyManagement.GetDecimalFraction(discountTransaction.CurrencyId);
                long transactionDiscountAmount = Utilities.AmountConverter.ConvertToLongPiaster((decimal?)momoPaySettelmentAfterDelivery.DiscountAmount, curFrac);
                // The stored discount is expected to be negative, and negating it gives the
                // positive amount to send. For example, a converted value of -1250 becomes 1250
                // and is transferred. A stored value of 0 returns with no transfer and no log. A
                // positive stored value becomes negative and is rejected with InvalidDiscounts.
                transactionDiscountAmount = transactionDiscountAmount*-1;
                if (transactionDiscountAmount == 0)
                {
                    //if the the transaction distcount amount is 0, no need to transfer
                    return;
                }
                if(transactionDiscountAmount < 0)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidDiscounts);
                }


                // Each transfer gets a fresh GUID. The same value is used as the provider
                // reference, the callback row's IdGuid and the PendingRequests key, which is how
                // the later callback is tied back to this transfer.
                var requestReferenceId = Guid.NewGuid();
                var momoPayConfigurations = new MOMOPayConfigurations()
                {
                    TransactionType = MOMOPayTransactionType.Transfer,
                    RequestReferenceId = requestReferenceId.ToString(),
                };

                var transferTransactionReq = new TransferReq()
                {
                    amount = Utilities.AmountConverter.ToString(transactionDiscountAmount),//it will be to the child 
                    currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == discountTransaction.CurrencyId)?.Describtion,
                    externalId = discountTransaction.ID.ToString(),
                    payee = new Payer { partyId = masterMerchantMOMOPayAccount.MomoPayMobileNumber, partyIdType = "MSISDN" },
                    payerMessage = string.Format("Transfer discount for trx id {0} with net amount {1}, original trx ID {2} URN {3}", discountTransaction.ID, Utilities.AmountConverter.ToString(transactionDiscountAmount), discountTransaction.ExternalReceiptNo, discountTransaction.URN),
                };
                // The payer message is cut to its first 128 characters and also used as the payee
                // note. For example, a 140-character message keeps its first 128.
                if (transferTransactionReq.payerMessage.Length > 128)
                {
                    transferTransactionReq.payerMessage = transferTransactionReq.payerMessage.Substring(0, 128);
                }
                transferTransactionReq.payeeNote = transferTransactionReq.payerMessage;
                ExternalRequest = JsonConvert.SerializeObject(transferTransactionReq);
                var externalRes = discountHost.SendMessage(transferTransactionReq, momoPayConfigurations) as MOMOPayExternalRes;


                ExternalResponse = JsonConvert.SerializeObject(externalRes);

                // Only 202 Accepted counts as success, meaning the provider took the transfer for
                // processing. The final result is expected later through the callback recorded
                // below. Any other reply throws before a callback row or pending entry is created.
                if (externalRes == null || externalRes.ResponseCode != HttpStatusCode.Accepted)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.ErrorResponseCode);
                }

                var callBackRequest = new MomoPayCallBackRequest
                {
                    IdGuid = requestReferenceId,
                    CallBackType = (int)MomoPayCallBackType.TransferDiscount,
                    CallBackStatus = (int)MomoPayCallBackStatus.Initiated,
                    TerminalNodeId = discountTransaction.TerminalNodeId,
                    MerchantRefId = momoPaySettelmentAfterDelivery.MerchantRefId,
                    RequestStr = ExternalRequest,//request is sent so we stringify it as we can.
                    MobileNumber = masterMerchantMOMOPayAccount.MomoPayMobileNumber,
                    TransactionId = momoPaySettelmentAfterDelivery.TransactionId,
                    HostRefId = discountHost.HostRefId,
                    TransactionAmount = transactionDiscountAmount,
                };

                // The callback row is saved before the pending entry is added, and the entry's
                // RunTime is five minutes from now. The discount settlement row itself is not
                // marked settled by this method.
                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                MoMoPayCallBackManager.PendingRequests.TryAdd(
                    requestReferenceId,
                    new PendingRequest
                    {
                        RunTime = DateTime.Now.AddMinutes(5),
                        CallBackType = (int)MomoPayCallBackType.TransferDiscount,
                        CallBackStatus = (int)MomoPayCallBackStatus.Initiated,
                        MobileNumber = masterMerchantMOMOPayAccount.MomoPayMobileNumber,
                        HostId = discountHost.HostID,
                        TransactionId = discountTransaction.ID,
                        TerminalNodeId = discountTransaction.TerminalNodeId,
                        MerchantRefId = momoPaySettelmentAfterDelivery.MerchantRefId,
                        TransactionAmount = transactionDiscountAmount,

                    });
                // ServiceName is set on the row just before the log helper reads it, so the log
                // names this transfer. The row is not saved here, so the name only reaches the
                // log.
                momoPaySettelmentAfterDelivery.ServiceName = "TransferDiscountAmount";
                SaveCommunicationLogsAndExceptionLogs(FillDeliveryOrCommissionCommunicationLogObj(momoPaySettelmentAfterDelivery), out currCommunicationLog, null);
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the logistic fee to the MoMo Pay number of the merchant on the settlement row
        /// named by LogisticFeesOriginalId. It uses the host from the status check and the fee
        /// amount passed in by the job. If the host is null, or the merchant, wallet or transaction
        /// checks fail, nothing is sent but the log is still written.
        /// </summary>
        public void TransferLogisticFees(MomoPaySettelmentAfterDelivery childMerchantReq, SOLRANEX.HostsCommunicatorEngine.HostsCommunicator host, long transactionAmount)
        {
            try
            {
                InternalRequest = JsonConvert.SerializeObject(childMerchantReq);
                var momoPaySettelmentAfterDelivery = MomoPaySettelmentAfterDeliveryDbHelper.GetById((long)childMerchantReq.LogisticFeesOriginalId);
                if (momoPaySettelmentAfterDelivery.IsSettled)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadySetteled);
                }
                if (momoPaySettelmentAfterDelivery.IsRefund)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadyRefunded);
                }
                if (host != null)
                {
                    var logisticFeesMerchant = MerchantDBHelper.GetMerchant(momoPaySettelmentAfterDelivery.MerchantRefId);
                    if (logisticFeesMerchant != null && logisticFeesMerchant.IsMoMoPay && logisticFeesMerchant.MomoPayAccountId != null)
                    {
                        var WalletMOMOAccount = MomoPayAccountDbHelper.GetMomoPayAccount((long)logisticFeesMerchant.MomoPayAccountId);
                        // The wallet must be flagged IsLogisticFees and the settlement row must
                        // carry a TransactionId, because that transaction supplies the currency,
                        // external id and terminal for the transfer.
                        if (WalletMOMOAccount.IsLogisticFees && momoPaySettelmentAfterDelivery.TransactionId != null)
                        {
                            var logisticFeesTransaction = TransactionDBHelper.GetTransaction((long)momoPaySettelmentAfterDelivery.TransactionId);
                            int curFrac = CurrencyManagement.GetDecimalFraction(logisticFeesTransaction.CurrencyId);
                            // transactionAmount arrives in minor units and is converted to a
                            // decimal in the transaction currency's fraction before being sent.
                            decimal delivaryAmount = Utilities.AmountConverter.ConvertFromPiaster(transactionAmount, curFrac);

                            var requestReferenceId = Guid.NewGuid();
                            var momoPayConfigurations = new MOMOPayConfigurations()
                            {
                                TransactionType = MOMOPayTransactionType.Transfer,
                                RequestReferenceId = requestReferenceId.ToString(),
                            };

                            var transferTransactionReq = new TransferReq()
                            {
                                amount = Utilities.AmountConverter.ToString(delivaryAmount),// the master account may get some delivery fees along the way to the bank but we need to adjust that later.
                                currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == logisticFeesTransaction.CurrencyId)?.Describtion,
                                externalId = logisticFeesTransaction.ID.ToString(),
                                payee = new Payer { partyId = WalletMOMOAccount.MomoPayMobileNumber, partyIdType = "MSISDN" },
                                payerMessage = string.Format("Transfer for trx id {0} with net amount {1}, original trx ID {2} URN {3}", logisticFeesTransaction.ID, Utilities.AmountConverter.ConvertFromPiaster(logisticFeesTransaction.Amount, curFrac), delivaryAmount.ToString(), logisticFeesTransaction.ExternalReceiptNo, logisticFeesTransaction.URN),
                            };
                            if (transferTransactionReq.payerMessage.Length > 128)
                            {
                                transferTransactionReq.payerMessage = transferTransactionReq.payerMessage.Substring(0, 128);
                            }
                            transferTransactionReq.payeeNote = transferTransactionReq.payerMessage;
                            ExternalRequest = JsonConvert.SerializeObject(transferTransactionReq);
                            var externalRes = host.SendMessage(transferTransactionReq, momoPayConfigurations) as MOMOPayExternalRes;

                            ExternalResponse = JsonConvert.SerializeObject(externalRes);

                            if (externalRes == null || externalRes.ResponseCode != HttpStatusCode.Accepted)
                            {
                                throw new SOLRANEXBusinessException(MwServerConstants.ErrorResponseCode);
                            }

                            // The callback row and the pending entry both store the fee in minor
                            // units as passed in, not the converted decimal, under type
                            // TransferLogisticFees.
                            var callBackRequest = new MomoPayCallBackRequest
                            {
                                IdGuid = requestReferenceId,
                                CallBackType = (int)MomoPayCallBackType.TransferLogisticFees,
                                CallBackStatus = (int)MomoPayCallBackStatus.Initiated,
                                TerminalNodeId = logisticFeesTransaction.TerminalNodeId,
                                MerchantRefId = momoPaySettelmentAfterDelivery.MerchantRefId,
                                RequestStr = ExternalRequest,//request is sent so we stringify it as we can.
                                MobileNumber = WalletMOMOAccount.MomoPayMobileNumber,
                                TransactionId = momoPaySettelmentAfterDelivery.TransactionId,//the delivery transaction ID on the bank as we can, 
                                HostRefId = host.HostRefId,
                                TransactionLogisticFees = transactionAmount,
                            };

                            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                            MoMoPayCallBackManager.PendingRequests.TryAdd(
                                requestReferenceId,
                                new PendingRequest
                                {
                                    RunTime = DateTime.Now.AddMinutes(5),
                                    CallBackType = (int)MomoPayCallBackType.TransferLogisticFees,
                                    CallBackStatus = (int)MomoPayCallBackStatus.Initiated,
                                    MobileNumber = WalletMOMOAccount.MomoPayMobileNumber,
                                    HostId = host.HostID,
                                    TransactionId = logisticFeesTransaction.ID,//it could be set via itemns!!
                                    TerminalNodeId = logisticFeesTransaction.TerminalNodeId,
                                    MerchantRefId = momoPaySettelmentAfterDelivery.MerchantRefId,
                                    TransactionLogisticFees = transactionAmount,

                                });
                        }

                    }
                }
                momoPaySettelmentAfterDelivery.ServiceName = "TransferLogisticFees";
                SaveCommunicationLogsAndExceptionLogs(FillDeliveryOrCommissionCommunicationLogObj(momoPaySettelmentAfterDelivery), out currCommunicationLog, null);
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }//what if transfer failed to be noted that it failed and need to be if it is failed and not manually re checked we need to be noted as well.

        /// <summary>
        /// Handles the delivery share of a master transaction, using the settlement row named by
        /// DeliveryOriginalId. When the amount is zero or the delivery wallet does not allow
        /// settlement, it marks that row settled with no transfer. Otherwise it sends the amount to
        /// the delivery merchant's MoMo Pay number. The log is written only when DeliveryOriginalId
        /// is set.
        /// </summary>
        public void TransferDeliveryAmount(MomoPaySettelmentAfterDelivery childMerchantReq, SOLRANEX.HostsCommunicatorEngine.HostsCommunicator host, long transactionamount)
        {
            try
            {
                InternalRequest = JsonConvert.SerializeObject(childMerchantReq);
                // A null DeliveryOriginalId is read as id 0 here. The merchant and account checks
                // below still run before the DeliveryOriginalId test.
                var deliveryMerchantReq = MomoPaySettelmentAfterDeliveryDbHelper.GetById(childMerchantReq.DeliveryOriginalId.GetValueOrDefault());
                var deliveryMerchant = CacheManager.Instance.MerchantList.FirstOrDefault(x => x.MerchantRefId == deliveryMerchantReq.MerchantRefId);
                if (deliveryMerchant == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidMerchant);
                }
                var deliveryMerchantMOMOAccountId = deliveryMerchant.MomoPayAccountId;
                var deliveryMerchantMOMOAccount = MomoPayAccountDbHelper.GetMomoPayAccount(deliveryMerchantMOMOAccountId.GetValueOrDefault());
                if (deliveryMerchantMOMOAccount == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidMomoPayAccountData);
                }

                if (childMerchantReq.DeliveryOriginalId != null)// if there is no child merchant do not transfer to the child
                {
                    // A zero amount or a wallet with AllowSettle off closes this share without
                    // moving money. The settled flag is saved even if the row was already settled
                    // or refunded, because the guards below apply only to the transfer branch.
                    if (transactionamount == 0 || !deliveryMerchantMOMOAccount.AllowSettle)
                    {
                        deliveryMerchantReq.IsSettled = true;
                        MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(deliveryMerchantReq);
                        // The master is settled only when no non-refunded settlement row of the
                        // master transaction remains unsettled. For example, if three rows exist,
                        // one refunded and one still unsettled, nothing happens until that last
                        // one is settled.
                        if (!MomoPaySettelmentAfterDeliveryDbHelper.GetAllMasterTransactionSubMerchantsData(deliveryMerchantReq.MasterTransactionId).Where(x=>!x.IsRefund).Any(x => !x.IsSettled))
                        {
                            //once all not refunded settlements of the master transaction are settled, the master ams transaction is settled as well
                            var MasterAMSTrxn = AMSTransactionsDBHelper.GetAMSTransactionByTxnId((long)deliveryMerchantReq.MasterTransactionId);
                            // This is the same negating pattern as SettleTransaction, but without
                            // an ExternalReferenceId, because no provider transaction id exists on
                            // this path.
                            MasterAMSTrxn.IsSettled = true;// we need to ensure to handle ams trasnaction as well 
                            MasterAMSTrxn.UpdateDateTime = DateTime.Now;
                            AMSTransactionsDBHelper.SaveAMSTransaction(MasterAMSTrxn);
                            AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
                            {
                                TxnId = deliveryMerchantReq.MasterTransactionId,
                                TransactionTypeId = 999,
                                Amount = decimal.MinusOne * MasterAMSTrxn.Amount,
                                CRDRType = 0m,
                                MDRCalcValue = 0m,
                                ConvFees = 0,
                                Tips = 0,
                                AcqFees = 0,
                                NetAmount = MasterAMSTrxn.NetAmount * decimal.MinusOne,
                                CreateDateTime = DateTime.Now,
                                UpdateDateTime = DateTime.Now,
                                ConsumerAmount = 0m,
                                MerchantRefID = MasterAMSTrxn.MerchantRefID,
                                IsSettled = true,
                                IsWithdrawal = true,
                                //if the masterTrxn is marked as suspicious no worries because now the trx net amount is equal to 0 (and it is not a group trx) it will return an error befor
                                IsSuspect = false//the request should not be marked as suspect
                            });
                        }
                    }
                    else if (deliveryMerchantMOMOAccount.AllowSettle)
                    {
                        if (deliveryMerchantReq.IsSettled)
                        {
                            throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadySetteled);
                        }
                        if (deliveryMerchantReq.IsRefund)
                        {
                            throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadyRefunded);
                        }
                        if (host != null)
                        {
                            // The host's format and type are recorded on this job's operation for
                            // logging, just as ExecuteOperation does for the status check host.
                            MessageFormatId = (int)host.MessageFormat;
                            MessageTypeId = (int)host.MessageType;
                            if (deliveryMerchant != null && deliveryMerchant.IsMomoPay)
                            {
                                if (deliveryMerchant.MomoPayAccountId != null)
                                {
                                    var WalletMOMOAccount = MomoPayAccountDbHelper.GetMomoPayAccount((long)deliveryMerchant.MomoPayAccountId);
                                    // The transfer needs a wallet flagged IsDelivery and a
                                    // delivery row with a TransactionId. Otherwise nothing is sent
                                    // and only the log is written.
                                    if (WalletMOMOAccount.IsDelivery && deliveryMerchantReq.TransactionId != null)
                                    {

                                        var deliveryTransaction = TransactionDBHelper.GetTransaction((long)deliveryMerchantReq.TransactionId);
                                        int curFrac = CurrencyManagement.GetDecimalFraction(deliveryTransaction.CurrencyId);
                                        var requestReferenceId = Guid.NewGuid();
                                        var momoPayConfigurations = new MOMOPayConfigurations()
                                        {
                                            TransactionType = MOMOPayTransactionType.Transfer,
                                            RequestReferenceId = requestReferenceId.ToString(),
                                        };

                                        decimal delivaryAmount = Utilities.AmountConverter.ConvertFromPiaster(transactionamount, curFrac);

                                        var transferTransactionReq = new TransferReq()
                                        {
                                            amount = delivaryAmount.ToString(),// the master account may get some delivery fees along the way to the bank but we need to adjust that later.
                                            currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == deliveryTransaction.CurrencyId)?.Describtion,
                                            externalId = deliveryTransaction.ID.ToString(),
                                            payee = new Payer { partyId = WalletMOMOAccount.MomoPayMobileNumber, partyIdType = "MSISDN" },
                                            payerMessage = string.Format("Transfer for trx id {0} with net amount {1}, original trx ID {2} URN {3}", deliveryTransaction.ID, delivaryAmount, deliveryTransaction.ExternalReceiptNo, deliveryTransaction.URN),
                                        };
                                        if (transferTransactionReq.payerMessage.Length > 128)
                                        {
                                            transferTransactionReq.payerMessage = transferTransactionReq.payerMessage.Substring(0, 128);
                                        }
                                        transferTransactionReq.payeeNote = transferTransactionReq.payerMessage;
                                        ExternalRequest = JsonConvert.SerializeObject(transferTransactionReq);
                                        var externalRes = host.SendMessage(transferTransactionReq, momoPayConfigurations) as MOMOPayExternalRes;

                                        ExternalResponse = JsonConvert.SerializeObject(externalRes);
                                        // The same serialized reply is kept both as
                                        // ExternalResponse and as AdditionalExternalResponse.
                                        AdditionalExternalResponse = JsonConvert.SerializeObject(externalRes);

                                        if (externalRes == null || externalRes.ResponseCode != HttpStatusCode.Accepted)
                                        {
                                            throw new SOLRANEXBusinessException(MwServerConstants.ErrorResponseCode);
                                        }

                                        // The callback stores the delivery amount in minor units
                                        // as TransactionDeliveryAmount, which is the field
                                        // ExecuteOperation later reads when it enqueues this job.
                                        var callBackRequest = new MomoPayCallBackRequest
                                        {
                                            IdGuid = requestReferenceId,
                                            CallBackType = (int)MomoPayCallBackType.TransferDelivery,
                                            CallBackStatus = (int)MomoPayCallBackStatus.Initiated,
                                            TerminalNodeId = deliveryTransaction.TerminalNodeId,
                                            MerchantRefId = deliveryMerchantReq.MerchantRefId,
                                            RequestStr = ExternalRequest,//request is sent so we stringify it as we can.
                                            MobileNumber = WalletMOMOAccount.MomoPayMobileNumber,
                                            TransactionId = deliveryMerchantReq.TransactionId,//the delivery transaction ID on the bank as we can, 
                                            HostRefId = host.HostRefId,
                                            TransactionDeliveryAmount = transactionamount,
                                        };

                                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                        MoMoPayCallBackManager.PendingRequests.TryAdd(
                                            requestReferenceId,
                                            new PendingRequest
                                            {
                                                RunTime = DateTime.Now.AddMinutes(5),
                                                CallBackType = (int)MomoPayCallBackType.TransferDelivery,
                                                CallBackStatus = (int)MomoPayCallBackStatus.Initiated,
                                                MobileNumber = WalletMOMOAccount.MomoPayMobileNumber,
                                                HostId = host.HostID,
                                                TransactionId = deliveryTransaction.ID,
                                                TerminalNodeId = deliveryTransaction.TerminalNodeId,
                                                MerchantRefId = deliveryMerchantReq.MerchantRefId,
                                                TransactionDeliveryAmount = transactionamount,

                                            });
                                    }

                                }
                            }
                        }
                    }
                    deliveryMerchantReq.ServiceName = "TransferDeliveryAmount";
                    SaveCommunicationLogsAndExceptionLogs(FillDeliveryOrCommissionCommunicationLogObj(deliveryMerchantReq), out currCommunicationLog);
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }//what if transfer failed to be noted that it failed and need to be if it is failed and not manually re checked we need to be noted as well.
        /// <summary>
        /// Sends the commission from the settlement row named by CommissionOriginalId to the
        /// commission merchant's MoMo Pay number. Unlike the other transfer jobs, it catches every
        /// exception, records it and writes the log, and does not rethrow. Hangfire therefore sees
        /// the job as successful even when the transfer failed.
        /// </summary>
        public void TransferCommissionAmount(MomoPaySettelmentAfterDelivery childMerchantReq, SOLRANEX.HostsCommunicatorEngine.HostsCommunicator host)
        {
            // The row starts as a new instance so the catch block has something to log if the
            // failure happens before GetById assigns it.
            var momoPaySettelmentAfterDelivery = new MomoPaySettelmentAfterDelivery();
            try
            {
                var bankCommReqId = childMerchantReq.CommissionOriginalId;
                momoPaySettelmentAfterDelivery = MomoPaySettelmentAfterDeliveryDbHelper.GetById((long)bankCommReqId);
                InternalRequest = JsonConvert.SerializeObject(momoPaySettelmentAfterDelivery);
                if (momoPaySettelmentAfterDelivery.IsSettled)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadySetteled);
                }
                if (momoPaySettelmentAfterDelivery.IsRefund)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadyRefunded);
                }
                if (host != null)
                {
                    var commissionMerchant = MerchantDBHelper.GetMerchant(momoPaySettelmentAfterDelivery.MerchantRefId);
                    if (commissionMerchant != null && commissionMerchant.IsMoMoPay)
                    {
                        if (commissionMerchant.MomoPayAccountId != null)
                        {
                            var WalletMOMOAccount = MomoPayAccountDbHelper.GetMomoPayAccount((long)commissionMerchant.MomoPayAccountId);
                            // The wallet must be flagged IsCommission and the settlement row must
                            // carry a TransactionId, or no transfer is made and only the log is
                            // written.
                            if (WalletMOMOAccount.IsCommission && momoPaySettelmentAfterDelivery.TransactionId != null)
                            {

                                var commissionTransaction = TransactionDBHelper.GetTransaction((long)momoPaySettelmentAfterDelivery.TransactionId);
                                int curFrac = CurrencyManagement.GetDecimalFraction(commissionTransaction.CurrencyId);
                                var requestReferenceId = Guid.NewGuid();
                                var momoPayConfigurations = new MOMOPayConfigurations()
                                {
                                    TransactionType = MOMOPayTransactionType.Transfer,
                                    RequestReferenceId = requestReferenceId.ToString(),
                                };
                                var subMerchantDetailsObj = AMSTransactionsDBHelper.GetAMSTransactionByTxnId((long)momoPaySettelmentAfterDelivery.MasterTransactionId);
                                var subDelivaryAmount = (decimal)momoPaySettelmentAfterDelivery.Amount - subMerchantDetailsObj.MDRCalcValue;
                                // The commission is the settlement row's Amount minus the master
                                // AMS row's MDRCalcValue, converted from minor units. For example,
                                // 10000 minus 250 gives 9750 before conversion.
                                decimal delivaryAmount = Utilities.AmountConverter.ConvertFromPiaster((decimal)momoPaySettelmentAfterDelivery.Amount - subMerchantDetailsObj.MDRCalcValue, curFrac);

                                var transferTransactionReq = new TransferReq()
                                {
                                    amount = Utilities.AmountConverter.ToString(delivaryAmount),// the master account may get some delivery fees along the way to the bank but we need to adjust that later.
                                    currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == commissionTransaction.CurrencyId)?.Describtion,
                                    externalId = commissionTransaction.ID.ToString(),
                                    payee = new Payer { partyId = WalletMOMOAccount.MomoPayMobileNumber, partyIdType = "MSISDN" },
                                    payerMessage = string.Format("Transfer for trx id {0} with net amount {1}, original trx ID {2} URN {3}", commissionTransaction.ID, delivaryAmount, commissionTransaction.ExternalReceiptNo, commissionTransaction.URN),
                                };
                                if (transferTransactionReq.payerMessage.Length > 128)
                                {
                                    transferTransactionReq.payerMessage = transferTransactionReq.payerMessage.Substring(0, 128);
                                }
                                transferTransactionReq.payeeNote = transferTransactionReq.payerMessage;
                                ExternalRequest = JsonConvert.SerializeObject(transferTransactionReq);
                                var externalRes = host.SendMessage(transferTransactionReq, momoPayConfigurations) as MOMOPayExternalRes;


                                ExternalResponse = JsonConvert.SerializeObject(externalRes);

                                if (externalRes == null || externalRes.ResponseCode != HttpStatusCode.Accepted)
                                {
                                    throw new SOLRANEXBusinessException(MwServerConstants.ErrorResponseCode);
                                }

                                var callBackRequest = new MomoPayCallBackRequest
                                {
                                    IdGuid = requestReferenceId,
                                    CallBackType = (int)MomoPayCallBackType.TransferCommission,
                                    CallBackStatus = (int)MomoPayCallBackStatus.Initiated,
                                    TerminalNodeId = commissionTransaction.TerminalNodeId,
                                    MerchantRefId = momoPaySettelmentAfterDelivery.MerchantRefId,
                                    RequestStr = ExternalRequest,//request is sent so we stringify it as we can.
                                    MobileNumber = WalletMOMOAccount.MomoPayMobileNumber,
                                    TransactionId = momoPaySettelmentAfterDelivery.TransactionId,//the delivery transaction ID on the bank as we can, 
                                    HostRefId = host.HostRefId,
                                    TransactionAmount = Utilities.AmountConverter.ConvertToLongPiaster(delivaryAmount, curFrac)//hand noted here
                                };

                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                MoMoPayCallBackManager.PendingRequests.TryAdd(
                                    requestReferenceId,
                                    new PendingRequest
                                    {
                                        RunTime = DateTime.Now.AddMinutes(5),
                                        CallBackType = (int)MomoPayCallBackType.TransferCommission,
                                        CallBackStatus = (int)MomoPayCallBackStatus.Initiated,
                                        MobileNumber = WalletMOMOAccount.MomoPayMobileNumber,
                                        HostId = host.HostID,
                                        TransactionId = commissionTransaction.ID,
                                        TerminalNodeId = commissionTransaction.TerminalNodeId,
                                        MerchantRefId = momoPaySettelmentAfterDelivery.MerchantRefId,
                                        TransactionAmount = Utilities.AmountConverter.ConvertToLongPiaster(delivaryAmount, curFrac)//hand noted here
                                    });
                            }

                        }
                    }
                }
                momoPaySettelmentAfterDelivery.ServiceName = "TransferCommissionAmount";
                SaveCommunicationLogsAndExceptionLogs(FillDeliveryOrCommissionCommunicationLogObj(momoPaySettelmentAfterDelivery), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                // The exception goes into ListExceptionDetails before the log is saved, so it
                // appears in the same log entry.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                SaveCommunicationLogsAndExceptionLogs(FillDeliveryOrCommissionCommunicationLogObj(momoPaySettelmentAfterDelivery), out currCommunicationLog);

            }
        }//what if transfer failed to be noted that it failed and need to be if it is failed and not manually re checked we need to be noted as well.

        /// <summary>
        /// Builds the log entry for ExecuteOperation from the request's TransactionId and
        /// MerchantRefId. The merchant comes from the cache and the terminal is the merchant's
        /// default terminal.
        /// </summary>
        public override Common.DbPropertyLayer.CommunicationLog FillCommunicationLogObj(T request)
        {
            var transaction = TransactionDBHelper.GetTransaction(request.TransactionId);
            var merchant = CacheManager.Instance.MerchantList.FirstOrDefault(x => x.MerchantRefId == request.MerchantRefId);
            var terminal = TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(merchant.MerchantRefId);
            var log = new Common.DbPropertyLayer.CommunicationLog
            {
                RequestDateTime = DateTime.Now.ToString(),
                MerchantRefId = merchant?.MerchantRefId,
                TerminalNodeId = terminal?.NodeId,
                TransactionLogId = request.TransactionId,

            };
            return log;
        }

        /// <summary>
        /// Builds the log entry for the transfer jobs from a settlement row. The merchant is read
        /// from the database, and ServiceName is copied from the row, so callers set it first.
        /// </summary>
        private Common.DbPropertyLayer.CommunicationLog FillDeliveryOrCommissionCommunicationLogObj(MomoPaySettelmentAfterDelivery subMerchantReq)
        {
            var merchant = MerchantDBHelper.GetMerchant(subMerchantReq.MerchantRefId);
            var terminal = TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(merchant.MerchantRefId);
            var log = new Common.DbPropertyLayer.CommunicationLog
            {
                RequestDateTime = DateTime.Now.ToString(),
                MerchantRefId = merchant?.MerchantRefId,
                TerminalNodeId = terminal?.NodeId,
                TransactionLogId = subMerchantReq.TransactionId,
                ServiceName = subMerchantReq.ServiceName,

            };
            return log;
        }

    }
}
