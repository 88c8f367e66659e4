/*
 * Checks the status of a pending MoMo Pay refund with the external host and records the outcome.
 * ExecuteOperation loads the callback request by reference id and acts only when it is a pending
 * refund whose host is in the server's host list. It sends a CheckRefund message through that host
 * and parses the JSON reply. A SUCCESSFUL reply with HTTP 200 stores refund transactions and
 * balance effects through StoreTransaction and StoreAMSTransaction, and writes settlement, detail
 * and hold records. HTTP 500, 400 or 404 marks the request failed, and any other outcome keeps it
 * pending and schedules a rerun. Each of these three outcomes notifies the merchant when it has a
 * notify URL, and the communication log is saved both on return and before an exception is
 * rethrown.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.BalanceManagement;
using Common.Message.IntegrationMessages.MOMOPay;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Message.MoMoPayManagement;
using System.Net;
using SOLRANEX.HostsCommunicatorEngine;
using Common.Message.IntegrationMessages;
using SOLRANEX.Utilities;
using SOLRANEX.Security;
using TransactionType = Common.Constants.TransactionType;

namespace Framework.Core
{
    /// <summary>
    /// The constraints let ExecuteOperation build R with new R() and read the refund request fields
    /// through T. In the code here, the R it returns keeps the values it had when it was built.
    /// </summary>
    public class MomoPayCheckRefundStatusService<T, R> : SOLRANEXOperationBase<T, R>
        where R : Common.Message.MoMoPayManagement.MomoPayCheckRefundStatusRes, new()
        where T : Common.Message.MoMoPayManagement.MomoPayCheckRefundStatusReq, new()
    {
        /// <summary>
        /// Receives the id that SaveCommunicationLogsAndExceptionLogs hands back through its out
        /// parameter. Each call to ExecuteOperation overwrites it, and nothing else in this class
        /// reads it.
        /// </summary>
        long currCommunicationLogId;

        public override R ExecuteOperation(T requestParameter)
        {
            R response = new R();
            // This is captured before the try block, so both the normal log path and the exception
            // log path carry the serialized request.
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
            try
            {
                // Everything below depends on this record. If it is missing, is not of the Refund
                // type, is no longer Pending, or its host is not found, no host call is made. In
                // those cases the method only saves the log and returns the empty response.
                var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
                if (callBackRequest != null && callBackRequest.CallBackType == (int)MomoPayCallBackRequestType.Refund && callBackRequest.CallBackStatus == (int)MomoPayCallBackStatus.Pending)
                {
                    var hostCommunicator = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);
                    if (hostCommunicator != null)
                    {
                        // These are recorded on the base operation from the matched host, before
                        // anything is logged.
                        MessageFormatId = (int)hostCommunicator.MessageFormat;
                        MessageTypeId = (int)hostCommunicator.MessageType;
                        // A null MerchantRefId on the callback request is passed as 0. The same
                        // applies to a null MomoPayAccountId on the next line.
                        var merchant = MerchantDBHelper.GetMerchant(callBackRequest.MerchantRefId ?? 0, false);
                        var momoPayAccountData = MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId ?? 0);
                        // A missing MasterTransactionId is looked up as id 0. The currency below
                        // is matched on this transaction's CurrencyId.
                        var masterTransaction = TransactionDBHelper.GetTransaction(requestParameter.MasterTransactionId.GetValueOrDefault());
                        var terminal = TerminalDBHelper.GetTerminal((int)requestParameter.TerminalNodeId);
                        var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(x => x.Id == masterTransaction.CurrencyId);
                        MOMOPayConfigurations checkRefundConfig = new MOMOPayConfigurations { TransactionType = MOMOPayConstants.MOMOPayTransactionType.CheckRefund, RequestReferenceId = requestParameter.ReferenceId.ToString(), BaseURL = requestParameter.BaseURL, MomoPayApiUser = hostCommunicator.APIUserId };
                        // ExternalRequest is serialized before the API password is set on the
                        // config, so the logged external request never contains the password.
                        ExternalRequest = JsonConvert.SerializeObject(checkRefundConfig);
                        checkRefundConfig.MomoPayApiPassword = hostCommunicator.APIUserPassword;
                        // The first argument is null; the host works only from the CheckRefund
                        // config.
                        ExternalResponseBase response2 = hostCommunicator.SendMessage(null, checkRefundConfig);
                        ExternalResponse = JsonConvert.SerializeObject(response2);
                        MOMOPayExternalRes response4 = null;
                        MomoPayRefundStatusRes checkRefundStatusRes = null;
                        // The reply body is parsed only when a reply exists and its ResponseStr is
                        // not blank. Otherwise checkRefundStatusRes stays null, which sends
                        // control to the else branch.
                        if (response2 != null)
                        {
                            response4 = (MOMOPayExternalRes)response2;
                            if (response4 != null && !String.IsNullOrWhiteSpace(response4.ResponseStr))
                            {
                                checkRefundStatusRes = JsonConvert.DeserializeObject<MomoPayRefundStatusRes>(response4.ResponseStr);
                            }
                        }
                        bool merchantNotifyEnabled = !String.IsNullOrWhiteSpace(merchant.NotifyURL);
                        // Success needs HTTP 200 together with a parsed Status exactly equal to
                        // "SUCCESSFUL", using case-sensitive string equality. For example, a 200
                        // reply with Status "PENDING" fails this test. Because 200 is not 500, 400
                        // or 404, it then lands in the pending branch.
                        if (response2 != null && response4 != null && !String.IsNullOrWhiteSpace(response4.ResponseStr) && (response4.ResponseCode == HttpStatusCode.OK && checkRefundStatusRes != null && checkRefundStatusRes.Status == "SUCCESSFUL"))
                        {
                            // The callback is saved as Successful before any money records are
                            // written. If a later step throws, the callback stays Successful and
                            // no longer passes the Pending guard on a later call.
                            callBackRequest.IsProcessing = false;
                            callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.Successful;
                            callBackRequest.ResponseStr = response4.ResponseStr;
                            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                            // This uses the request's MerchantRefId, not the callback's. The
                            // merchant loaded earlier is still the one used for notification.
                            var merchantData = MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId, false);

                            var terminalData = TerminalDBHelper.GetTerminal(int.Parse(requestParameter.TerminalNodeId.ToString()));

                            var originalAMSTransaction = TransactionDBHelper.GetTransaction(requestParameter.TransactionId);

                            // The refund amount is the item amount plus delivery plus logistic
                            // fees, with missing parts counted as 0. For example, 100 + 20 + 5 =
                            // 125. The commission amount is not part of this sum.
                            var newTxnId = StoreTransaction(merchantData, terminalData, (requestParameter.TransactionAmount + requestParameter.TransactionDeliveryAmount.GetValueOrDefault() + requestParameter.TransactionLogisticFees.GetValueOrDefault()), originalAMSTransaction);

                            var refundedTransaction = TransactionDBHelper.GetTransaction(newTxnId);

                            // The gross amount (125 in the example above) goes to the balance
                            // update, while the net amount is only TransactionAmount (100) and the
                            // MDR is 0.
                            StoreAMSTransaction(merchantData, terminalData, refundedTransaction, (requestParameter.TransactionAmount + requestParameter.TransactionDeliveryAmount.GetValueOrDefault() + requestParameter.TransactionLogisticFees.GetValueOrDefault()), requestParameter.TransactionAmount, 0);

                            // A refund settlement row is written only if the sale had a
                            // settlement-after-delivery row. The new row points back to it through
                            // OriginalId and is tied to the new refund transaction id.
                            var originalSettlement = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(requestParameter.TransactionId);
                            if (originalSettlement != null)
                            {
                                MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(new MomoPaySettelmentAfterDelivery
                                {
                                    MerchantRefId = requestParameter.MerchantRefId,
                                    TerminalNodeId = requestParameter.TerminalNodeId,
                                    TransactionId = newTxnId,
                                    IsRefund = true,
                                    OriginalId = originalSettlement.Id,
                                    MasterTransactionId = originalSettlement.MasterTransactionId,
                                    Amount = requestParameter.TransactionAmount,
                                    DeliveryAmount = requestParameter.TransactionDeliveryAmount.GetValueOrDefault(),
                                    LogisticFeesAmount = requestParameter.TransactionLogisticFees,
                                    CommissionAmount = requestParameter.TransactionCommissionAmount.GetValueOrDefault()
                                });
                            }

                            // A SUCCESS detail row is written at the CALLBACK_FROM_MWS stage with
                            // all four amount parts as received. The same shape is reused with
                            // FAIL and PENDING in the other branches.
                            MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(new MomoPayRefundTxnDetails
                            {
                                MasterTransactionId = requestParameter.MasterTransactionId,
                                TransactionId = requestParameter.TransactionId,
                                MerchantRefId = requestParameter.MerchantRefId,
                                TerminalNodeId = requestParameter.TerminalNodeId,
                                Stage = (int)MomoRefundTxnDetailsStage.CALLBACK_FROM_MWS,
                                Status = (int)MomoRefundTxnDetailsStatus.SUCCESS,
                                DateTime = DateTime.Now,
                                TransactionAmount = requestParameter.TransactionAmount,
                                TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount,
                                TransactionLogisticFees = requestParameter.TransactionLogisticFees,
                                TransactionCommissionAmount = requestParameter.TransactionCommissionAmount
                            });
                            // When a transfer-after-delivery status exists for the sale, the
                            // refunded parts are stored on it, with missing parts stored as 0.
                            // Then, if it is settled or held, a hold refund request is created for
                            // TransactionAmount only.
                            var momoPayTransferAfterDeliveryStatus = MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(requestParameter.TransactionId);
                            if (momoPayTransferAfterDeliveryStatus != null)
                            {
                                momoPayTransferAfterDeliveryStatus.RefundAmount = requestParameter.TransactionAmount;
                                momoPayTransferAfterDeliveryStatus.RefundedLogisticFees = requestParameter.TransactionLogisticFees.GetValueOrDefault();
                                momoPayTransferAfterDeliveryStatus.RefundDeliveryAmount = requestParameter.TransactionDeliveryAmount.GetValueOrDefault();
                                momoPayTransferAfterDeliveryStatus.RefundedCommissionAmount = requestParameter.TransactionCommissionAmount.GetValueOrDefault();
                                MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(momoPayTransferAfterDeliveryStatus);
                                if (momoPayTransferAfterDeliveryStatus.IsSettled || momoPayTransferAfterDeliveryStatus.HoldReason != null)
                                {
                                    // already transferred to the merchant: its debt, taken from its next transfer (the rest from its wallet)
                                    MomoPayHoldRefundRequestDbHelper.SaveMomoPayHoldRefundRequest(new MomoPayHoldRefundRequest
                                    {
                                        MerchantRefID = requestParameter.MerchantRefId,
                                        TerminalNodeId = requestParameter.TerminalNodeId,
                                        MasterTransactionId = requestParameter.MasterTransactionId,
                                        RefundTransactionAmount = requestParameter.TransactionAmount,
                                        TransactionID = requestParameter.TransactionId,
                                        Status = RefundRequestStatus.Created
                                    });
                                }
                            }
                            // These are the settlement rows of every sub-merchant under the same
                            // master transaction. A missing MasterTransactionId is looked up as 0.
                            var subMerchants = MomoPaySettelmentAfterDeliveryDbHelper.GetAllMasterTransactionSubMerchantsData(requestParameter.MasterTransactionId.GetValueOrDefault());
                            if (subMerchants?.Any() == true && requestParameter.TransactionId != requestParameter.MasterTransactionId) // a master merchant's own share is the master, refunded above
                            {
                                // Rows with DeliveryOriginalId are compared by amount sum against
                                // rows with OriginalId, and only equal sums lead to a refund of
                                // the whole master transaction. For example, sums of 300 and 300
                                // refund the master, while 200 against 300 does not. If no row has
                                // either id, both sums are 0 and the master refund also runs.
                                var deliverySubMerchants = subMerchants.Where(x => x.DeliveryOriginalId != null).ToList();
                                var originalSubMerchants = subMerchants.Where(x => x.OriginalId != null).ToList();
                                // To ensure that all settlements are refunded.
                                if (deliverySubMerchants.Sum(x => x.Amount) == originalSubMerchants.Sum(x => x.Amount))
                                {
                                    // The master refund uses the master transaction's own merchant
                                    // and terminal and its full Amount. A missing merchant or
                                    // terminal id is looked up as 0.
                                    var masterAMSTransaction = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(requestParameter.MasterTransactionId.GetValueOrDefault());
                                    var masterAMSMerchant = MerchantDBHelper.GetMerchant(masterTransaction.MerchantRefId.GetValueOrDefault(), false);
                                    var masterAMSTerminal = TerminalDBHelper.GetTerminal(masterTransaction.TerminalNodeId.GetValueOrDefault());
                                    var masterAMSNewTransaction = TransactionDBHelper.GetTransaction(StoreTransaction(masterAMSMerchant, masterAMSTerminal, masterTransaction.Amount.GetValueOrDefault(), masterTransaction));
                                    // Unlike the sub-merchant refund, the net amount here is taken
                                    // from the master's existing AMS transaction, and the MDR
                                    // defaults to 0.
                                    StoreAMSTransaction(masterAMSMerchant, masterAMSTerminal, masterAMSNewTransaction, masterTransaction.Amount.GetValueOrDefault(), masterAMSTransaction.NetAmount);
                                }
                            }
                            // The notification uses the merchant and terminal from the callback
                            // request, not the request's merchantData and terminalData.
                            if (merchantNotifyEnabled)
                                NotifyMerchant(callBackRequest, masterTransaction, merchant, terminal, currency, MOMOPayConstants.MomoRefundStatus.SUCCESS, requestParameter.ReferenceId);
                        }
                        else
                        {
                            // Only these three HTTP codes count as a final failure. A null reply,
                            // a blank body or any other code falls to the pending branch below.
                            if (response4 != null && (response4.ResponseCode == HttpStatusCode.InternalServerError || response4.ResponseCode == HttpStatusCode.BadRequest || response4.ResponseCode == HttpStatusCode.NotFound))
                            {
                                callBackRequest.ResponseStr = response4?.ResponseStr;
                                callBackRequest.IsProcessing = false;
                                callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.Failure;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                PendingRequest removedPendingRequest;
                                // Removing the reference id stops the callback manager from
                                // retrying this request. The result of TryRemove is ignored, so a
                                // missing entry is not an error.
                                MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out removedPendingRequest);
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(new MomoPayRefundTxnDetails
                                {
                                    MasterTransactionId = requestParameter.MasterTransactionId,
                                    TransactionId = requestParameter.TransactionId,
                                    MerchantRefId = requestParameter.MerchantRefId,
                                    TerminalNodeId = requestParameter.TerminalNodeId,
                                    Stage = (int)MomoRefundTxnDetailsStage.CALLBACK_FROM_MWS,
                                    Status = (int)MomoRefundTxnDetailsStatus.FAIL,
                                    Reason = response4?.ResponseStr,
                                    DateTime = DateTime.Now,
                                    TransactionAmount = requestParameter.TransactionAmount,
                                    TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount,
                                    TransactionLogisticFees = requestParameter.TransactionLogisticFees,
                                    TransactionCommissionAmount = requestParameter.TransactionCommissionAmount
                                });
                                if (merchantNotifyEnabled)
                                    NotifyMerchant(callBackRequest, masterTransaction, merchant, terminal, currency, MOMOPayConstants.MomoRefundStatus.FAILED, requestParameter.ReferenceId);
                            }
                            else
                            {
                                // The pending branch records the raw reply as the reason, which
                                // can be null when no reply came back.
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(new MomoPayRefundTxnDetails
                                {
                                    MasterTransactionId = requestParameter.MasterTransactionId,
                                    TransactionId = requestParameter.TransactionId,
                                    MerchantRefId = requestParameter.MerchantRefId,
                                    TerminalNodeId = requestParameter.TerminalNodeId,
                                    Stage = (int)MomoRefundTxnDetailsStage.CALLBACK_FROM_MWS,
                                    Status = (int)MomoRefundTxnDetailsStatus.PENDING,
                                    Reason = response4?.ResponseStr,
                                    DateTime = DateTime.Now,
                                    TransactionAmount = requestParameter.TransactionAmount,
                                    TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount,
                                    TransactionLogisticFees = requestParameter.TransactionLogisticFees,
                                    TransactionCommissionAmount = requestParameter.TransactionCommissionAmount
                                });
                                // Unlike the other two branches, IsProcessing is not changed here.
                                // Only the status and the reply are saved again.
                                callBackRequest.CallBackStatus = (int)MomoPayCallBackStatus.Pending;
                                callBackRequest.ResponseStr = response4?.ResponseStr;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                // The rerun delay depends on the host: ManualCheckStatus true uses
                                // the CheckRefund interval, and false uses CheckRefundAutoMode.
                                MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, hostCommunicator.ManualCheckStatus ? (int)MomoPayCallBackRequestThreadSeconds.CheckRefund : (int)MomoPayCallBackRequestThreadSeconds.CheckRefundAutoMode);
                                if (merchantNotifyEnabled)
                                    NotifyMerchant(callBackRequest, masterTransaction, merchant, terminal, currency, MOMOPayConstants.MomoRefundStatus.PENDING, requestParameter.ReferenceId);
                            }
                        }
                    }
                }
                // This runs for every path that does not throw, including calls that were skipped
                // by the guards above.
                InternalResponse = JsonConvert.SerializeObject(response);
                var commLogObj = FillCommunicationLogObj(requestParameter);
                SaveCommunicationLogsAndExceptionLogs(commLogObj, out currCommunicationLogId);
                return response;
            }
            catch (Exception ex)
            {
                // The failing exception is added to the exception list before the log is saved.
                // The bare throw then rethrows it with its original stack trace.
                InternalResponse = JsonConvert.SerializeObject(response);
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                CommunicationLog commLogObj = FillCommunicationLogObj(requestParameter);
                SaveCommunicationLogsAndExceptionLogs(commLogObj, out currCommunicationLogId);
                throw;
            }
        }

        /// <summary>
        /// Builds a Refund transaction that copies currency, host, URN and card number from the
        /// original and links back through OriginalTxnId. Merchant and terminal fields come from
        /// the arguments, and ResponseCode is set from the success action code. It returns the id
        /// that SaveTransaction gives back, which callers use to reload the stored row.
        /// </summary>
        private long StoreTransaction(Merchant merchant, Terminal terminal, decimal amountTxn, Transaction originalTransaction)
        {
            var transaction = new Common.DbPropertyLayer.Transaction
            {
                Date = DateTime.Now,
                Amount = Convert.ToDecimal(amountTxn),
                MerchantId = merchant.MerchantId,
                MerchantRefId = merchant.MerchantRefId,
                TerminalId = terminal.TerminalId,
                TerminalNodeId = terminal.NodeId,
                CurrencyId = originalTransaction.CurrencyId,
                ResponseCode = Convert.ToInt32(MiGSConstants.SuccessActionCode),
                TxnTypeId = (int)TransactionType.Refund,
                MerchantName = merchant.MerchantName,
                AggregatorId = merchant.AggregatorId,
                HostRefId = originalTransaction.HostRefId,
                URN = originalTransaction.URN,
                CardNo = originalTransaction.CardNo,
                OriginalTxnId = originalTransaction.ID
            };

            return TransactionDBHelper.SaveTransaction(transaction);
        }

        /// <summary>
        /// When the bank's NotAllowedForPts setting parses as true, the net amount is floored, for
        /// example 99.75 becomes 99. A missing or unparsable setting leaves TryParse false, so no
        /// rounding happens. Two shadow-balance calls follow in order: the limit check, then the
        /// success update, both with identical request contents.
        /// </summary>
        private void StoreAMSTransaction(Merchant merchant, Terminal terminal, Transaction transaction, decimal amount, decimal netAmount, decimal mdrValue = 0)
        {
            bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NotAllowedForPts, merchant.BankId), out bool notAllowedForPts);
            if (notAllowedForPts)
            {
                netAmount = Math.Floor(netAmount);
            }

            var validateShadowBalance = new ValidateShadowBalance();
            validateShadowBalance.ShadowBalanceCheckLimit(new ValidateShadowBalanceReq
            {
                CurrencyId = transaction.CurrencyId,
                CurrentMerchant = merchant,
                MDRValue = mdrValue,
                TxnAmount = amount.ToString(),
                NetAmount = netAmount,
                TerminalId = terminal.TerminalId.ToString(),
                Transaction = transaction,
                TrxnId = transaction.ID,
                TxnTypeId = (int)TransactionType.Sale,
            });
            validateShadowBalance.ShadowBalanceSuccess(new ValidateShadowBalanceReq
            {
                CurrencyId = transaction.CurrencyId,
                CurrentMerchant = merchant,
                MDRValue = mdrValue,
                TxnAmount = amount.ToString(),
                NetAmount = netAmount,
                TerminalId = terminal.TerminalId.ToString(),
                Transaction = transaction,
                TrxnId = transaction.ID,
                TxnTypeId = (int)TransactionType.Sale,
            });
        }

        /// <summary>
        /// TransactionLogId is MasterTransactionId when the request is flagged IsMaster, and
        /// TransactionId otherwise. TerminalNodeId is cast to int.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog commLogObj = new CommunicationLog
            {
                RequestDateTime = DateTime.Now.ToString(),
                TransactionLogId = ((MomoPayCheckRefundStatusReq)request).IsMaster ? ((MomoPayCheckRefundStatusReq)request).MasterTransactionId : ((MomoPayCheckRefundStatusReq)request).TransactionId,
                MerchantRefId = ((MomoPayCheckRefundStatusReq)request).MerchantRefId,
                TerminalNodeId = (int)((MomoPayCheckRefundStatusReq)request).TerminalNodeId,
            };
            return commLogObj;
        }

        /// <summary>
        /// Builds a refund notification whose system, network and merchant references come from the
        /// master transaction. Sub-merchant and sub-terminal ids come from the merchant and
        /// terminal passed in. The amount is the callback request's TransactionAmount, passed
        /// through AmountConverter.ConvertFromPiaster with the currency's decimal places.
        /// </summary>
        private static void NotifyMerchant(MomoPayCallBackRequest callBackRequest, TransactionData masterTransaction, Merchant merchant, Terminal terminal, Currency currency, MOMOPayConstants.MomoRefundStatus momoRefundStatus, Guid referenceId)
        {
            // The merchant's stored notify key is decrypted when present. Otherwise the shared
            // terminal secret key constant signs the notification.
            string decryptedTerminalKey = !string.IsNullOrWhiteSpace(merchant.NotifySecretKey) ? RC4DataEncryption.DecryptData(merchant.NotifySecretKey) : MwServerConstants.TerminalSecretKey;

            // Both local timestamps use the yyyyMMddHHmmss pattern taken from the current time.
            // The merchant's notify URL, ref id and the terminal's node id are passed as delivery
            // arguments.
            SendNotificationToMerchant.NotifiyWithTrails(new NotifyPaymentReq
            {
                MerchantId = masterTransaction.MerchantId.GetValueOrDefault().ToString(),
                TerminalId = masterTransaction.TerminalId.ToString(),
                DateTimeLocalTrxn = DateTime.Now.ToString("yyyyMMddHHmmss"),
                AuthorizationDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                PaidThrough = TransactionChannel.APIs.ToString(),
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
                ReferenceId = referenceId.ToString(),
            }, merchant.NotifyURL, decryptedTerminalKey, merchant.MerchantRefId, terminal.NodeId, true);
        }
    }
}
