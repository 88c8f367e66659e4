/*
 * Settles a pending mobile-money refund to a customer: it looks up the stored callback record for
 * the request's reference id, asks the matching host for the transfer's status, and then records
 * the outcome. On success it saves a refund transaction, applies it to the merchant's shadow
 * balance through StoreAMSTransaction, writes a refund settlement row through FillRefundRequest,
 * updates the after-delivery status and may notify the merchant through NotifyMerchant. A failed
 * status marks the callback failed and drops it from the pending set. Any other status keeps it in
 * progress and queues it to run again. Every handled path ends by writing a communication log, and
 * an exception is logged and rethrown.
 */
using System;
using System.Linq;
using System.Net;
using System.Transactions;
using Common.Constants;
using Common.Constants.Resources;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BalanceManagement;
using Common.Message.Framework.core;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Framework.Definitions;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;

namespace Framework.Core
{
    public class CheckRefundCustomerByTransferService<T, R> : SOLRANEXOperationBase<T, R>
        where T : CheckRefundCustomerByTransferReq, new()
        where R : CheckRefundCustomerByTransferRes, new()
    {
        /// <summary>
        /// Set from the server's host list by matching the callback's HostRefId; stays null when no
        /// host matches, which blocks both the status query and the settlement refund below.
        /// </summary>
        public HostsCommunicator host { get; set; }
        /// <summary>
        /// Receives, through the out parameter, the id of the communication log each call writes;
        /// only the last write is kept.
        /// </summary>
        private long currCommunicationLog;

        /// <summary>
        /// Returns an empty response without logging anything unless a callback record exists, is
        /// of the refund-balance-to-customers category and is still marked in progress. A handled
        /// pending or failed status still returns Success, because the request itself was
        /// processed.
        /// </summary>
        public override R ExecuteOperation(T requestParameter)
        {
            var commonRefundResponse = new R();
            try
            {
                // Serialized up front so the request is in the communication log even when a later
                // step throws.
                InternalRequest = JsonConvert.SerializeObject(requestParameter);
                var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
                if (callBackRequest != null)
                {
                    if (callBackRequest.CallBackType == (short)MomoPayInquireTransactionCategory.RefundBalanceToCustomers && callBackRequest.CallBackStatus == (short)RecordCallBackStatus.CallBackInProgress)
                    {
                        host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);
                        if (host != null)
                        {
                            // The message format and type are copied from the host so the
                            // communication log describes the channel actually used.
                            MessageFormatId = (int)host.MessageFormat;
                            MessageTypeId = (int)host.MessageType;

                            var momoPayConfigurations = new MOMOPayConfigurations
                            {
                                TransactionType = MOMOPayConstants.MOMOPayTransactionType.TransferToConsumer,
                                RequestReferenceId = requestParameter.ReferenceId.ToString()
                            };

                            ExternalRequest = JsonConvert.SerializeObject(momoPayConfigurations);
                            // Only the configuration object is sent, with a TransferToConsumer
                            // type and the reference id as text; the reply is cast to
                            // MOMOPayExternalRes, and its raw ResponseStr holds the provider's
                            // JSON.
                            var responseMessage = (MOMOPayExternalRes)host.SendMessage(null, momoPayConfigurations);
                            ExternalResponse = JsonConvert.SerializeObject(responseMessage);
                            GetTransferStatusRes momoPayResponse = null;

                            // The status body is parsed only when the reply exists and carries
                            // non-blank text; otherwise momoPayResponse stays null, and the code
                            // later takes the retry path unless the HTTP code alone marks a
                            // failure.
                            if (responseMessage is not null && responseMessage is MOMOPayExternalRes res && !string.IsNullOrWhiteSpace(res.ResponseStr))
                            {
                                momoPayResponse = JsonConvert.DeserializeObject<GetTransferStatusRes>(res.ResponseStr);
                            }

                            // Loaded before the outcome is known because all three outcome
                            // branches pass these records to NotifyMerchant; the currency is taken
                            // from the cache by the master transaction's CurrencyId and is used
                            // only there.
                            var masterTransaction = TransactionDBHelper.GetTransaction(callBackRequest.MasterTransactionId.GetValueOrDefault());
                            var merchant = MerchantDBHelper.GetMerchant(callBackRequest.MerchantRefId.GetValueOrDefault());
                            var terminal = TerminalDBHelper.GetTerminal((int)callBackRequest.TerminalNodeId.Value);
                            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(x => x.Id == masterTransaction.CurrencyId);

                            // One detail row is built once and saved with a Successful, Rejected
                            // or Pending status depending on the branch, so each status check adds
                            // a history entry.
                            var momoRefundDetailsEntity = new MomoPayRefundTxnDetails
                            {
                                DateTime = DateTime.Now,
                                MasterTransactionId = callBackRequest.MasterTransactionId,
                                MerchantRefId = callBackRequest.MerchantRefId.GetValueOrDefault(),
                                TerminalNodeId = callBackRequest.TerminalNodeId.GetValueOrDefault(),
                                Stage = (int)MomoPayInquireStage.ConsumerPayment,
                                TransactionAmount = callBackRequest.TransactionAmount,
                                TransactionDeliveryAmount = callBackRequest.TransactionDeliveryAmount,
                                TransactionLogisticFees = callBackRequest.TransactionLogisticFees,
                                TransactionId = callBackRequest.TransactionId,
                                Reason = $"Transfer to consumer With Reference Id {requestParameter.ReferenceId}",
                                TransactionCommissionAmount = callBackRequest.TransactionCommissionAmount
                            };

                            // Merchant notification depends only on the merchant's own NotifyURL;
                            // StoreTransaction makes its own separate decision from the channel
                            // lookup.
                            var storeToMerchant = !string.IsNullOrWhiteSpace(merchant.NotifyURL);

                            // Success needs all of these: a reply, a non-blank body, HTTP 200, a
                            // parsed body and a status of exactly "SUCCESSFUL". A 200 reply whose
                            // status is anything else falls through to the else branch.
                            if (responseMessage is not null && responseMessage is MOMOPayExternalRes external && !string.IsNullOrWhiteSpace(external.ResponseStr)
                                && external.ResponseCode == HttpStatusCode.OK && momoPayResponse != null && momoPayResponse.status == "SUCCESSFUL")
                            {
                                // Mark momoPayCallBackRequest.CallBackStatus = (short)RecordCallBackStatus.Processed;
                                // Store as MOMOPayRefundRequestStatus.Successful
                                // Store Transaction via specific scope
                                momoRefundDetailsEntity.Status = (int)SOLRANEX.Utilities.MomoPayRefundRequestStatus.Successful;
                                // The detail row and the callback are saved before the refund
                                // transaction is stored, so if StoreTransaction throws, the
                                // callback is already Processed and will not be picked up again.
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoRefundDetailsEntity);

                                callBackRequest.IsProcessing = false;
                                callBackRequest.CallBackStatus = (short)RecordCallBackStatus.Processed;
                                callBackRequest.ResponseStr = responseMessage.ResponseStr;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                var transaction = TransactionDBHelper.GetTransaction(callBackRequest.TransactionId.GetValueOrDefault());
                                // The refund amount sums the item, delivery and logistic amounts,
                                // treating missing parts as zero; for example 10000 + 500 + 200
                                // stores 10700. The commission and discount amounts are not
                                // included. The currency comes from the callback's own
                                // transaction, not the master transaction.
                                var refundTransaction = StoreTransaction(merchant, terminal, (callBackRequest.TransactionAmount + callBackRequest.TransactionDeliveryAmount.GetValueOrDefault() + callBackRequest.TransactionLogisticFees.GetValueOrDefault()), transaction.CurrencyId.GetValueOrDefault(), callBackRequest.MerchantReference, host);
                                // The saved decimal amount is passed twice, once as a long for the
                                // limit check and once as the net amount, so both describe the
                                // same refund.
                                StoreAMSTransaction(merchant, terminal, refundTransaction, Convert.ToInt64(refundTransaction.Amount.GetValueOrDefault()), refundTransaction.Amount.GetValueOrDefault());

                                // Must run after StoreTransaction, because the new refund
                                // transaction's ID is written into the settlement row.
                                FillRefundRequest(callBackRequest, refundTransaction);

                                // Looked up by the request's TransactionId, not the callback's;
                                // when no row exists, this update is skipped without error.
                                var moMomoPayTransferAfterDeliveryStatus = MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(requestParameter.TransactionId);

                                if (moMomoPayTransferAfterDeliveryStatus is not null)
                                {
                                    // Missing delivery, logistic, commission and discount amounts
                                    // are stored as 0, so the row always holds numbers after a
                                    // refund.
                                    moMomoPayTransferAfterDeliveryStatus.RefundAmount = callBackRequest.TransactionAmount;
                                    moMomoPayTransferAfterDeliveryStatus.RefundedLogisticFees = callBackRequest.TransactionLogisticFees??0;
                                    moMomoPayTransferAfterDeliveryStatus.RefundDeliveryAmount = callBackRequest.TransactionDeliveryAmount??0;
                                    moMomoPayTransferAfterDeliveryStatus.RefundedCommissionAmount = callBackRequest.TransactionCommissionAmount??0;
                                    moMomoPayTransferAfterDeliveryStatus.RefundedDiscountAmount = callBackRequest.TransactionDiscountAmount??0;
                                    MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(moMomoPayTransferAfterDeliveryStatus);
                                }
                                
                                if (storeToMerchant)
                                {
                                    NotifyMerchant(callBackRequest, masterTransaction, merchant, terminal, currency, MOMOPayConstants.MomoRefundStatus.Successful, requestParameter.ReferenceId);
                                }
                            }
                            else
                            {
                                // Both failure and retry paths clear the processing flag and keep
                                // whatever raw reply text came back, which is null when there was
                                // no reply.
                                callBackRequest.IsProcessing = false;
                                callBackRequest.ResponseStr = responseMessage?.ResponseStr;

                                // Mark momoPayCallBackRequest.CallBackStatus = (short)RecordCallBackStatus.Failed;
                                // Store as MOMOPayRefundRequestStatus.Rejected
                                if ((responseMessage is not null && responseMessage.ResponseCode is HttpStatusCode.InternalServerError or HttpStatusCode.BadRequest or HttpStatusCode.NotFound)
                                    || (responseMessage is not null && responseMessage.ResponseCode == HttpStatusCode.OK && momoPayResponse != null && momoPayResponse.status is "FAILED" or "REJECTED"))
                                {
                                    callBackRequest.CallBackStatus = (short)RecordCallBackStatus.Failed;
                                    MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                    // Removing the reference from the manager's pending set means
                                    // this refund is not attempted again.
                                    MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out var _);
                                    momoRefundDetailsEntity.Status = (int)SOLRANEX.Utilities.MomoPayRefundRequestStatus.Rejected;
                                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoRefundDetailsEntity);
                                    if (storeToMerchant)
                                    {
                                        NotifyMerchant(callBackRequest, masterTransaction, merchant, terminal, currency, MOMOPayConstants.MomoRefundStatus.Rejected, requestParameter.ReferenceId);
                                    }
                                }
                                else
                                {
                                    // The status is saved again as in progress so a later run
                                    // passes the entry gate at the top of this method.
                                    callBackRequest.CallBackStatus = (short)RecordCallBackStatus.CallBackInProgress;
                                    MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                    MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, 10);
                                    momoRefundDetailsEntity.Status = (int)SOLRANEX.Utilities.MomoPayRefundRequestStatus.Pending;
                                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoRefundDetailsEntity);
                                    if (storeToMerchant)
                                    {
                                        NotifyMerchant(callBackRequest, masterTransaction, merchant, terminal, currency, MOMOPayConstants.MomoRefundStatus.Pending, requestParameter.ReferenceId);
                                    }
                                }

                                // The response is marked Success and the log written here because
                                // this path returns early and skips the settlement check below.
                                commonRefundResponse.Success = SuccessEnum.Success;
                                InternalResponse = JsonConvert.SerializeObject(commonRefundResponse);
                                var failedComLog = FillCommunicationLogObj(requestParameter);
                                SaveCommunicationLogsAndExceptionLogs(failedComLog, out currCommunicationLog);
                                return commonRefundResponse;
                            }
                        }
                        
                        // Reached after a successful transfer or when no host matched, and for
                        // both it reads all settlement-after-delivery rows of the master
                        // transaction.
                        var momoPaySettelmentAfterDeliveries = MomoPaySettelmentAfterDeliveryDbHelper.GetAllMasterTransactionSubMerchantsData(callBackRequest.MasterTransactionId.GetValueOrDefault());
                        if (momoPaySettelmentAfterDeliveries?.Any() == true)
                        {
                            // Rows carrying a DeliveryOriginalId count as sub-merchant rows and
                            // rows carrying an OriginalId as master rows; a row with both ids
                            // counts in both sums.
                            var subMerchantRecords = momoPaySettelmentAfterDeliveries.Where(x => x.DeliveryOriginalId.HasValue).ToList();
                            var masterMerchantRecord = momoPaySettelmentAfterDeliveries.Where(x => x.OriginalId.HasValue).ToList();
                            // A full refund of the master transaction is stored only when the
                            // sub-merchant totals equal the master totals; for example sub rows of
                            // 300 and 200 against a master row of 500 match. A null host skips
                            // this step, since StoreTransaction reads the host's id.
                            if (host != null && subMerchantRecords.Sum(x=>x.Amount) == masterMerchantRecord.Sum(x=>x.Amount))
                            {
                                var masterTransaction = TransactionDBHelper.GetTransaction(callBackRequest.MasterTransactionId.GetValueOrDefault());
                                var merchant = MerchantDBHelper.GetMerchant(masterTransaction.MerchantRefId.GetValueOrDefault());
                                var terminal = TerminalDBHelper.GetTerminal(masterTransaction.TerminalNodeId.GetValueOrDefault());
                                // The master amount is decimal and is truncated toward zero for
                                // StoreTransaction, so 1250.75 is stored as 1250, while the
                                // untruncated amount goes to StoreAMSTransaction as the net
                                // amount.
                                var refundTransaction = StoreTransaction(merchant, terminal, decimal.ToInt64(masterTransaction.Amount.GetValueOrDefault()), masterTransaction.CurrencyId.GetValueOrDefault(), masterTransaction.URN, host);
                                StoreAMSTransaction(merchant, terminal, refundTransaction, Convert.ToInt64(refundTransaction.Amount.GetValueOrDefault()), masterTransaction.Amount.GetValueOrDefault());
                            }
                        }

                        // Logged for the success path and the no-host path, after the settlement
                        // check has run.
                        InternalResponse = JsonConvert.SerializeObject(commonRefundResponse);
                        var comLog = FillCommunicationLogObj(requestParameter);
                        SaveCommunicationLogsAndExceptionLogs(comLog, out currCommunicationLog);
                    }
                }
        
                return commonRefundResponse;
            }
            catch (Exception ex)
            {
                // The exception is added to the detail list before the log is saved, so the log
                // carries it; rethrowing passes the failure to the caller.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                InternalResponse = JsonConvert.SerializeObject(commonRefundResponse);

                var comLog = FillCommunicationLogObj(requestParameter);
                SaveCommunicationLogsAndExceptionLogs(comLog, out currCommunicationLog);

                throw;
            }
        }

        /// <summary>
        /// Finds the settlement row of the callback's transaction whose merchant filter is null
        /// and, if it exists, saves a mirrored row with IsRefund set. That row's OriginalId points
        /// back to the found row, and its TransactionId points to the new refund transaction. When
        /// no row is found, nothing is written.
        /// </summary>
        private void FillRefundRequest(MomoPayCallBackRequest callBackRequest, Common.DbPropertyLayer.Transaction refundTransaction)
        {
            MomoPaySettelmentAfterDelivery masterRecord = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(callBackRequest.TransactionId.GetValueOrDefault(), null);
            if (masterRecord is not null)
            {
                var refundMasterRecord = new MomoPaySettelmentAfterDelivery
                {
                    MerchantRefId = masterRecord.MerchantRefId,
                    TerminalNodeId = masterRecord.TerminalNodeId,
                    TransactionId = refundTransaction.ID,
                    MasterTransactionId = masterRecord.MasterTransactionId,
                    DeliveryOriginalId = masterRecord.DeliveryOriginalId,
                    CommissionOriginalId = masterRecord.CommissionOriginalId,
                    LogisticFeesOriginalId = masterRecord.LogisticFeesOriginalId,
                    DiscountOriginalId = masterRecord.DiscountOriginalId,
                    IsRefund = true,
                    OriginalId = masterRecord.Id,
                    Amount = callBackRequest.TransactionAmount,
                    DeliveryAmount = callBackRequest.TransactionDeliveryAmount ?? 0,
                    LogisticFeesAmount = callBackRequest.TransactionLogisticFees ?? 0,
                    CommissionAmount = callBackRequest.TransactionCommissionAmount ?? 0,
                    DiscountAmount = callBackRequest.TransactionDiscountAmount ?? 0,
                };
                MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(refundMasterRecord);
            }
        }

        private Common.DbPropertyLayer.Transaction StoreTransaction(Merchant merchant, Terminal terminal, long amountTxn, int currencyCode, string merchantReference, HostsCommunicator host)
        {
            // In the LocalDev environment the date is computed from the merchant's bank setting
            // through GetDateTimeZone; elsewhere the server's local time is used.
            var transactionDate = EnvironmentName.LocalDev.ToString() == SOLRANEX_App_GlobalResources.EnvironmentName ? GetDateTimeZone(null, merchant.BankId) : DateTime.Now;
            long txnid = 0;
            Common.DbPropertyLayer.Transaction transaction = null;
            // The saves and notifications run inside one ReadCommitted scope; if anything throws
            // before Complete, the database work of connections that enlisted in the scope is
            // rolled back.
            using (var txScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                transaction = new Common.DbPropertyLayer.Transaction();
                transaction.Date = transactionDate;
                transaction.Amount = Convert.ToDecimal(amountTxn);

                transaction.MerchantId = (decimal)merchant.MerchantId;
                transaction.MerchantRefId = (int)merchant.MerchantRefId;

                transaction.TerminalId = terminal.TerminalId;
                transaction.TerminalNodeId = terminal.NodeId;

                transaction.CurrencyId = (short)currencyCode;

                // The record is written as an already approved refund, with the success action
                // code and the refund type.
                transaction.ResponseCode = Convert.ToInt32(MiGSConstants.SuccessActionCode);
                transaction.TxnTypeId = (int)TransactionTypeLookup.Refund;
                transaction.MerchantName = merchant.MerchantName;
                transaction.AggregatorId = merchant.AggregatorId;
                transaction.IsRefund = true;
                transaction.HostRefId = host.HostRefId;
                transaction.URN = merchantReference;
                // Saved once at this point to get the new ID, which the notifications below need
                // as their system reference.
                txnid = TransactionDBHelper.SaveTransaction(transaction);
                transaction.ID = txnid;

                // The card number is set after the first save, so it is written only by the second
                // save inside the notification block; the returned object carries it in every
                // case.
                transaction.CardNo = MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId.GetValueOrDefault())?.MomoPayMobileNumber;

                var merchantChannelResponse = new FetchMerchantChannel().ExecuteOperation(new FetchMerchantChannelReq { Merchant = merchant });
                // Notifications are sent when the channel lookup gives either a merchant URL or an
                // aggregator URL; with neither, the record is not saved again.
                bool isNotificationRequired = !string.IsNullOrWhiteSpace(merchantChannelResponse.NotifyURL) || !string.IsNullOrWhiteSpace(merchantChannelResponse.AggNotifyURL);

                // Both results start as NA so a channel that is not configured does not affect the
                // Reported value.
                int resultN = (int)NotificationStatus.NA;
                int resultA = (int)NotificationStatus.NA;

                #region NotifyIfRequired
                if (isNotificationRequired)
                {
                    if (!(string.IsNullOrWhiteSpace(merchantChannelResponse.NotifyURL)))
                    {
                        // Set to MerchantFailed first and replaced by the value Notifiy returns.
                        resultN = (int)NotificationStatus.MerchantFailed;
                        // The stored secret key is decrypted when present; otherwise the terminal
                        // default secret key signs the notification.
                        var secret = !string.IsNullOrWhiteSpace(merchantChannelResponse.NotifySecretKey) ? RC4DataEncryption.DecryptData(merchantChannelResponse.NotifySecretKey) : MwServerConstants.TerminalSecretKey;
                        var noitifyModel = new NotifyPaymentReq
                        {
                            MerchantId = Math.Floor(merchant.MerchantId).ToString(),
                            TerminalId = Math.Floor(terminal.TerminalId).ToString(),
                            DateTimeLocalTrxn = DateTime.Now.ToString("yyyyMMddHHmmss")
                        };
                        noitifyModel.AuthorizationDateTime = transaction.Date.GetValueOrDefault().ToString("yyyyMMddHHmmss");
                        noitifyModel.Message = "Approved";
                        noitifyModel.PaidThrough = TransactionChannel.MW.ToString();
                        noitifyModel.SystemReference = txnid.ToString();
                        noitifyModel.Amount = amountTxn.ToString();
                        noitifyModel.Tip = transaction.TipAmount.GetValueOrDefault().ToString();
                        noitifyModel.Currency = currencyCode.ToString();
                        noitifyModel.Status = "Success";
                        noitifyModel.ActionCode = MiGSConstants.SuccessActionCode;
                        resultN = SendNotificationToMerchant.Notifiy(noitifyModel, merchantChannelResponse.NotifyURL, secret, merchant.MerchantRefId, terminal.NodeId, false);
                    }
                    if (!(string.IsNullOrWhiteSpace(merchantChannelResponse.AggNotifyURL)))
                    {
                        resultA = (int)NotificationStatus.MerchantFailed;
                        // The aggregator URL and key are copied into the merchant fields of the
                        // channel response so the same secret-selection code can be reused; the
                        // merchant notification has already been sent at this point.
                        merchantChannelResponse.NotifyURL = merchantChannelResponse.AggNotifyURL;
                        merchantChannelResponse.NotifySecretKey = merchantChannelResponse.AggNotifySecretKey;
                        var secret = !string.IsNullOrWhiteSpace(merchantChannelResponse.NotifySecretKey) ? RC4DataEncryption.DecryptData(merchantChannelResponse.NotifySecretKey) : MwServerConstants.TerminalSecretKey;
                        var noitifyModel = new NotifyPaymentReq
                        {
                            MerchantId = Math.Floor(merchant.MerchantId).ToString(),
                            TerminalId = Math.Floor(terminal.TerminalId).ToString(),
                            DateTimeLocalTrxn = DateTime.Now.ToString("yyyyMMddHHmmss")
                        };
                        noitifyModel.AuthorizationDateTime = transaction.Date.GetValueOrDefault().ToString("yyyyMMddHHmmss");
                        noitifyModel.Message = "Approved";
                        noitifyModel.PaidThrough = TransactionChannel.MW.ToString();
                        noitifyModel.SystemReference = txnid.ToString();
                        noitifyModel.Amount = amountTxn.ToString();
                        noitifyModel.Tip = transaction.TipAmount.GetValueOrDefault().ToString();
                        noitifyModel.Currency = currencyCode.ToString();
                        noitifyModel.Status = "Success";
                        noitifyModel.ActionCode = MiGSConstants.SuccessActionCode;
                        resultA = SendNotificationToMerchant.Notifiy(noitifyModel, merchantChannelResponse.NotifyURL, secret, merchant.MerchantRefId, terminal.NodeId, false);
                    }
                    // The larger of the two integer status codes is stored as Reported, and the
                    // record is saved again with the same ID.
                    transaction.Reported = resultN >= resultA ? resultN : resultA;
                    transaction.ID = txnid;
                    TransactionDBHelper.SaveTransaction(transaction);
                }
                #endregion

                txScope.Complete();
            }

            return transaction;
        }

        /// <summary>
        /// The refund is applied to the merchant's shadow balance with zero MDR: first a limit
        /// check without setting the net amount, then the success step with IsSetNetAmount true and
        /// without updating the transaction. The order must stay check first, then success.
        /// </summary>
        private void StoreAMSTransaction(Merchant merchant, Terminal terminal, Common.DbPropertyLayer.Transaction transaction, long amount, decimal netAmount)
        {
            // If the bank's parameter is missing or not a boolean, TryParse leaves the flag false
            // and the net amount keeps its fraction.
            bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NotAllowedForPts, merchant.BankId), out bool isMerchantPtsAllowed);
            if (isMerchantPtsAllowed)
            {
                // When the flag is true the net amount loses its fraction, so 1250.75 becomes
                // 1250.
                netAmount = Math.Floor(netAmount);
            }

            var validateShadowBalance = new ValidateShadowBalance();
            validateShadowBalance.ShadowBalanceCheckLimit(new ValidateShadowBalanceReq
            {
                CurrencyId = transaction.CurrencyId,
                CurrentMerchant = merchant,
                MDRValue = 0M,
                TxnAmount = amount.ToString(),
                NetAmount = netAmount,
                TerminalId = terminal.TerminalId.ToString(),
                Transaction = transaction,
                TrxnId = transaction.ID,
                TxnTypeId = (int)TransactionTypeLookup.Refund
            }, isSetNetAmount: false);
            validateShadowBalance.ShadowBalanceSuccess(new ValidateShadowBalanceReq
            {
                CurrencyId = transaction.CurrencyId,
                CurrentMerchant = merchant,
                MDRValue = 0M,
                TxnAmount = amount.ToString(),
                NetAmount = netAmount,
                TerminalId = terminal.TerminalId.ToString(),
                Transaction = transaction,
                TrxnId = transaction.ID,
                TxnTypeId = (int)TransactionTypeLookup.Refund,
                IsSetNetAmount = true
            }, isUpdateTransaction: false);
        }

        /// <summary>
        /// Sends the refund status for the master transaction to the merchant's own NotifyURL. The
        /// amount is the callback's item amount converted using the currency's decimal places, and
        /// the status is sent both as text and as the enum value.
        /// </summary>
        private static void NotifyMerchant(MomoPayCallBackRequest callBackRequest, TransactionData masterTransaction, Merchant merchant, Terminal terminal, Currency currency, MOMOPayConstants.MomoRefundStatus momoRefundStatus, Guid referenceId)
        {
            // The merchant's stored key is decrypted when present; otherwise the terminal default
            // secret key is used.
            var secretKey = !string.IsNullOrWhiteSpace(merchant.NotifySecretKey) ? RC4DataEncryption.DecryptData(merchant.NotifySecretKey) : MwServerConstants.TerminalSecretKey;
            SendNotificationToMerchant.NotifiyWithTrails(new NotifyPaymentReq
            {
                MerchantId = masterTransaction.MerchantId.GetValueOrDefault().ToString(),
                TerminalId = masterTransaction.TerminalId.ToString(),
                DateTimeLocalTrxn = DateTime.Now.ToString("yyyyMMddHHmmss"),
                AuthorizationDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                PaidThrough = TransactionChannel.MomoPay.ToString(),
                SystemReference = masterTransaction.ID.ToString(),
                NetworkReference = masterTransaction.ExternalReceiptNo,
                MerchantReference = masterTransaction.URN,
                Amount = AmountConverter.ConvertFromPiaster(callBackRequest.TransactionAmount, currency.DecimalPlace).ToString(),
                Currency = masterTransaction.Currency.ToString(),
                PayerAccount = masterTransaction.Mobile,
                Status = momoRefundStatus.ToString(),
                TxnType = TransactionTypeLookup.Refund,
                SubMerchantId = merchant?.MerchantId.ToString("0"),
                SubTerminalId = terminal?.TerminalId.ToString("0"),
                MomoRefundStatus = momoRefundStatus,
                ReferenceId = referenceId.ToString()
            }, merchant.NotifyURL, secretKey, merchant.MerchantRefId, terminal.NodeId, true);
        }
    }
}
