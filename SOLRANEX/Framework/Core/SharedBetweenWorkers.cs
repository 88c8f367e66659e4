/*
 * Settles MoMo Pay merchant amounts after delivery or refund. It sends transfers to merchant MoMo
 * Pay accounts through a host, marks settlement rows and AMS ledger entries settled, and posts a
 * reversing AMS entry once a master transaction is fully settled. The public transfer entry points
 * put the incoming request in the thread-static message properties, then call
 * TransferAmountToMerchant or SettleRequest, and write all four messages, encrypted, to the
 * communication log whether the work succeeds or throws. A transfer the host accepts is not final:
 * it leaves a Processing callback row and an in-memory pending entry, keyed by a new GUID, for the
 * later callback. Other members store a sale transaction with optional merchant notification
 * inside a ReadCommitted scope, update shadow balances, reverse bulk transactions, and pass
 * merchant debts to SettleMerchantWithOVAService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.Framework.core;
using Common.Message.BalanceManagement;
using Common.Message.MoMoPayManagement;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Newtonsoft.Json;
using SOLRANEX.Security;
using System.Net;
using Framework.Manager;
using SOLRANEX.Utilities;
using Common.Constants.Resources;
using Transaction = Common.DbPropertyLayer.Transaction;

namespace Framework.Core

{
    public static class MomoPayShared
    {
        /// <summary>
        /// Each thread has its own copy of the four message fields, so concurrent workers do not
        /// overwrite each other's logged messages. Nothing in the class clears them, so a value set
        /// earlier on the same thread stays until it is reassigned and is logged again by
        /// LogCommunicationMessage.
        /// </summary>
        [ThreadStatic]
        static string _InternalRequest = null;

        [ThreadStatic]
        static string _InternalResponse = null;

        [ThreadStatic]
        static string _ExternalRequest = null;

        [ThreadStatic]
        static string _ExternalResponse = null;

        /// <summary>
        /// These timestamps are plain statics, not thread-static, so all threads share them. Each
        /// holds the time of the latest set of its message on any thread.
        /// </summary>
        static string InternalRequestLogDateTime { get; set; }

        static string InternalResponseLogDateTime { get; set; }

        static string ExternalRequestLogDateTime { get; set; }

        static string ExternalResponseLogDateTime { get; set; }
       

        /// <summary>
        /// Passed as the communication log id to every LogManager call in this class.
        /// </summary>
        static long currCommunicationLogId = 0;

        public static string InternalRequest
        {
            get { return _InternalRequest; }
            set
            {
                // Local time, formatted as month/day/year and a 12-hour clock with milliseconds
                // and an AM/PM designator. The "/" and ":" in a custom format are replaced by the
                // current culture's separators.
                InternalRequestLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _InternalRequest = value;
            }
        }

        public static string InternalResponse
        {
            get { return _InternalResponse; }
            set
            {
                InternalResponseLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _InternalResponse = value;
            }
        }

        public static string ExternalRequest
        {
            get { return _ExternalRequest; }
            set
            {
                ExternalRequestLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _ExternalRequest = value;
            }
        }

        public static string ExternalResponse
        {
            get { return _ExternalResponse; }
            set
            {
                ExternalResponseLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _ExternalResponse = value;
            }
        }

       
        /// <summary>
        /// Runs only while the merchant has hold-refund requests in Created status. The unsettled
        /// balance is computed once. Each request whose merchant has no open return-fund or
        /// full-refund callback is then handed to SettleMerchantWithOVAService as a debt.
        /// </summary>
        public static void CheckMerchantBalance(int merchantRefId, int terminalNodeId, long transactionId, long? bankId)
        {
            var merchantHoldRefundRequests = MomoPayHoldRefundRequestDbHelper.GetByMerchantRefIdAndStatus(merchantRefId, RefundRequestStatus.Created);
            if (merchantHoldRefundRequests.Any())
            {
                var masterTransactionMerchantData = MomoPayTransferAfterDeliveryStatusDbHelper.GetMerchantInitialNotSettleTransactions(merchantRefId);

                var merchantZainCashBalance = 0L;
                // A null or empty result leaves the balance at 0. Otherwise the balance is the sum
                // of NetAmount, so rows of 700 and -200 give 500.
                if (masterTransactionMerchantData?.Any() == true)
                {
                    merchantZainCashBalance = masterTransactionMerchantData.Sum(x => x.NetAmount);
                }
                foreach (var holdRefundRequest in merchantHoldRefundRequests)
                {
                    // The query depends only on the merchant, not on the current request, yet it
                    // is re-run on every pass. Each pass therefore sees whatever callback rows
                    // exist at that moment. A Processing or Failed refund callback blocks every
                    // remaining request.
                    var merchantTerminalCallBackRequests = MomoPayCallBackRequestDBHelper.GetCallBackRequestByMerchantRefId(merchantRefId)
                        .Where(x => x.CallBackType == (int)MomoPayCallBackType.ReturnFund || x.CallBackType == (int)MomoPayCallBackType.FullRefund).Where(x => x.CallBackStatus == (int)MomoPayCallBackStatus.Processing || x.CallBackStatus == (int)MomoPayCallBackStatus.Failed);

                    if (!merchantTerminalCallBackRequests.Any())
                    {
                        // The status is saved before the settlement call. If that call throws, the
                        // request stays marked and no longer matches the Created query, so later
                        // runs skip it.
                        holdRefundRequest.Status = RefundRequestStatus.OVATransferRequested;
                        MomoPayHoldRefundRequestDbHelper.SaveMomoPayHoldRefundRequest(holdRefundRequest);

                        var merchantDebt = holdRefundRequest.RefundTransactionAmount;
                        var settleMerchantWithOVAService = new SettleMerchantWithOVAService();

                        // Every request in the loop receives the same balance computed before the
                        // loop. The debt and transaction id come from the hold request, not from
                        // the method's transactionId argument.
                        settleMerchantWithOVAService.ExecuteOperation(new SettleMerchantWithOVAReq
                        {
                            MerchantRefId = merchantRefId,
                            TerminalNodeId = terminalNodeId,
                            MerchantBalance = merchantZainCashBalance,
                            MerchantDebt = merchantDebt,
                            TransactionId = holdRefundRequest.TransactionID,
                            MerchantTransferNonSettleRequests = masterTransactionMerchantData,
                            BankId = bankId.GetValueOrDefault()
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Transfers a logistic-fee amount. The request and the amount are recorded as the internal
        /// request. The communication log is written on success and on failure.
        /// </summary>
        public static void TransferLogisticAmount(MomoPaySettelmentAfterDelivery logisticMerchantReq, int hostId, long transactionAmount)
        {
            try
            {
                // The request is serialized to a string first and then wrapped. The logged JSON
                // therefore holds it as an escaped string field next to transactionAmount.
                InternalRequest = JsonConvert.SerializeObject(new { logisticMerchantReq = JsonConvert.SerializeObject(logisticMerchantReq), transactionAmount = transactionAmount });
                TransferAmountToMerchant(logisticMerchantReq, hostId, transactionAmount);
                LogCommunicationMessage(childMerchantReq: logisticMerchantReq);
            }
            catch (Exception e)
            {
                // Logs the messages gathered so far, including any external request or response,
                // then rethrows with "throw;" so the caller sees the original exception and stack.
                LogCommunicationMessage(childMerchantReq: logisticMerchantReq);
                LogManager.LogException(e, currCommunicationLogId);
                throw;
            }
        }

        /// <summary>
        /// Picks one of four paths. A zero amount settles at once. A cached merchant with a MoMo
        /// Pay account settles only if that account allows it. A row already settled or refunded is
        /// left alone. Anything else goes to TransferAmountToMerchant.
        /// </summary>
        public static void TransferDeliveryAmount(MomoPaySettelmentAfterDelivery deliveryMerchantReq, int hostId, long transactionAmount)
        {
            try
            {
                var cachedMerchantMasterTransaction = CacheManager.Instance.MerchantList.FirstOrDefault(x => x.MerchantRefId == deliveryMerchantReq.MerchantRefId);
                InternalRequest = JsonConvert.SerializeObject(new { deliveryMerchantReq = JsonConvert.SerializeObject(deliveryMerchantReq), transactionAmount = transactionAmount });
                // The zero check comes first, so a zero amount is settled even when the row is
                // already flagged settled or refund.
                if (transactionAmount == 0)
                {
                    SettleRequest(deliveryMerchantReq);
                }
                else if (cachedMerchantMasterTransaction != null && cachedMerchantMasterTransaction.MomoPayAccountId != null)
                {
                    // When the account is missing or AllowSettle is false, this branch neither
                    // transfers nor settles. Only the log is written.
                    var deliveryMerchantMomoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(cachedMerchantMasterTransaction.MomoPayAccountId.Value);

                    if (deliveryMerchantMomoPayAccount != null && deliveryMerchantMomoPayAccount.AllowSettle)
                    {
                        SettleRequest(deliveryMerchantReq);
                    }
                }
                else if (deliveryMerchantReq.IsSettled || deliveryMerchantReq.IsRefund)
                {
                    // This early return skips LogCommunicationMessage, so nothing is logged for
                    // rows already settled or refunded.
                    return;
                }
                else
                {
                    // Reached only when the merchant is not in the cache or its cached entry has
                    // no MoMo Pay account id.
                    TransferAmountToMerchant(deliveryMerchantReq, hostId, transactionAmount);
                }
                LogCommunicationMessage(childMerchantReq: deliveryMerchantReq);
            }
            catch (Exception e)
            {
                LogCommunicationMessage(childMerchantReq: deliveryMerchantReq);
                LogManager.LogException(e, currCommunicationLogId);
                throw;
            }
        }

        /// <summary>
        /// Marks one sub-merchant row and its AMS entry settled. When every non-refund row of the
        /// same master transaction is settled, it also settles the master AMS entry and posts the
        /// reversing entry.
        /// </summary>
        static void SettleRequest(MomoPaySettelmentAfterDelivery merchantReq)
        {
            merchantReq.IsSettled = true;
            MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(merchantReq);
            // A null TransactionId is looked up as 0. The AMS update happens only if a row comes
            // back.
            var merchantTransaction = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(merchantReq.TransactionId.GetValueOrDefault());

            if (merchantTransaction != null)
            {
                merchantTransaction.IsSettled = true;
                AMSTransactionsDBHelper.SaveAMSTransaction(merchantTransaction);
            }

            // The row is saved before this read, so the current row can already count as settled
            // in the All check below. Refund rows are never considered. The filter is deferred and
            // runs when All enumerates it.
            var masterTransactionSubMerchantData = MomoPaySettelmentAfterDeliveryDbHelper.GetAllMasterTransactionSubMerchantsData(merchantReq.MasterTransactionId).Where(x => !x.IsRefund);
            var commissionRecord = masterTransactionSubMerchantData.FirstOrDefault(x => x.CommissionOriginalId != null);
            //bank commission debit on main trx should be excluded
            if (commissionRecord != null)
            {
                // A merchant with no record falls back to bank 0, and a commission merchant with
                // no account falls back to account 0. A missing account or a null flag both count
                // as "not allowed", so the original row is then excluded.
                var commissionMerchant = MerchantDBHelper.GetBankCommissionMerchant(MerchantDBHelper.GetMerchant(merchantReq.MerchantRefId)?.BankId ?? 0);
                if (MomoPayAccountDbHelper.GetMomoPayAccount(commissionMerchant?.MomoPayAccountId ?? 0)?.AllowTransferCommissionAmount != true)
                    masterTransactionSubMerchantData = masterTransactionSubMerchantData.Where(x => x.Id != commissionRecord.CommissionOriginalId);
            }

            // All returns true on an empty sequence. If no non-refund rows remain after filtering,
            // the master is settled too.
            if (masterTransactionSubMerchantData.All(x => x.IsSettled))
            {
                var masterTransaction = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(merchantReq.MasterTransactionId);
                masterTransaction.IsSettled = true;
                masterTransaction.UpdateDateTime = DateTime.Now;
                AMSTransactionsDBHelper.SaveAMSTransaction(masterTransaction);

                CreateNegativeAMSTransaction(masterTransaction, merchantReq);
            }
        }

        /// <summary>
        /// Posts a type-999 entry that mirrors the master AMS entry with negated amounts. An Amount
        /// of 5000 and NetAmount of 4850 give -5000 and -4850, both marked settled and withdrawal.
        /// </summary>
        static void CreateNegativeAMSTransaction(AMSTransactions amsMasterTransaction, MomoPaySettelmentAfterDelivery deliveryMerchantReq)
        {
            var masterAmsTransactionNegative = new AMSTransactions
            {
                TxnId = deliveryMerchantReq.MasterTransactionId,
                TransactionTypeId = 999,
                Amount = -amsMasterTransaction.Amount,
                NetAmount = -amsMasterTransaction.NetAmount,
                CreateDateTime = DateTime.Now,
                UpdateDateTime = DateTime.Now,
                MerchantRefID = amsMasterTransaction.MerchantRefID,
                IsSettled = true,
                IsWithdrawal = true
            };
            AMSTransactionsDBHelper.SaveAMSTransaction(masterAmsTransactionNegative);
        }

        /// <summary>
        /// Sends one transfer to the merchant's MoMo Pay mobile number through the host whose
        /// HostID matches. A Processing callback is recorded only after the host accepts the
        /// transfer.
        /// </summary>
        static void TransferAmountToMerchant(MomoPaySettelmentAfterDelivery merchantReq, int hostId, long transactionAmount)
        {
            var host = MWServer.Instance?.HostsFactory?.HostsList?.FirstOrDefault(x => x.HostID == hostId);
            // An unknown host ends the method silently: no transfer, no callback and no exception.
            if (host == null)
                return;
            var cachedMerchantMasterTransaction = CacheManager.Instance.MerchantList.FirstOrDefault(x => x.MerchantRefId == merchantReq.MerchantRefId);
            // Only merchants that are cached, flagged IsMomoPay and linked to an account get a
            // transfer. Any other case falls through and does nothing.
            if (cachedMerchantMasterTransaction != null && cachedMerchantMasterTransaction.IsMomoPay && cachedMerchantMasterTransaction.MomoPayAccountId != null)
            {
                var deliveryMerchantMomoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(cachedMerchantMasterTransaction.MomoPayAccountId.Value);

                var masterTransaction = TransactionDBHelper.GetTransaction(merchantReq.MasterTransactionId);
                var decimalFraction = CurrencyManagement.GetDecimalFraction(masterTransaction.CurrencyId);
                // The stored amount is converted with the decimal fraction of the master
                // transaction's currency before it goes to the host.
                var transferAmount = AmountConverter.ConvertFromPiaster(transactionAmount, decimalFraction);

                // This GUID goes to the host as RequestReferenceId. It is also the key of the
                // saved callback row and of the pending entry, which links the later callback to
                // this transfer.
                var requestReferenceId = Guid.NewGuid();

                var momoExternalReq = CreateTransferRequest(merchantReq, deliveryMerchantMomoPayAccount, masterTransaction, transferAmount);

                ExternalRequest = JsonConvert.SerializeObject(momoExternalReq);

                var additionalConfigurations = new MOMOPayConfigurations
                {
                    TransactionType = MOMOPayConstants.MOMOPayTransactionType.TransferDelivery,
                    RequestReferenceId = requestReferenceId.ToString()
                };

                var momoExternalRes = host.SendMessage(momoExternalReq, additionalConfigurations);
                // The response is recorded before validation, so a rejected transfer still appears
                // in the log the caller writes in its catch block.
                ExternalResponse = JsonConvert.SerializeObject(momoExternalRes);

                // A response of another type makes the cast throw InvalidCastException. A null
                // response passes the cast and then fails validation.
                ValidateTransferResponse((MOMOPayExternalRes)momoExternalRes);
                // Runs only when validation did not throw, so rejected transfers leave no callback
                // row or pending entry.
                SaveMomoPayCallBackRequest(merchantReq, deliveryMerchantMomoPayAccount, masterTransaction, transactionAmount, requestReferenceId, host);
            }
        }

        /// <summary>
        /// Builds the host transfer request. The payee is identified by MSISDN, the account's
        /// mobile number.
        /// </summary>
        static TransferReq CreateTransferRequest(MomoPaySettelmentAfterDelivery merchantReq,
            MomoPayAccount deliveryMerchantMomoPayAccount,
            TransactionData masterTransaction, decimal transferAmount)
        {
            // The currency is null when the master's currency is not in the cached list.
            // externalId is an empty string when the child TransactionId is null, because that is
            // how a nullable with no value prints.
            var momoExternalReq = new TransferReq
            {
                amount = AmountConverter.ToString(transferAmount),
                currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == masterTransaction.CurrencyId)?.Describtion,
                externalId = merchantReq.TransactionId.ToString(),
                payee = new Payer
                {
                    partyId = deliveryMerchantMomoPayAccount.MomoPayMobileNumber,
                    partyIdType = "MSISDN"
                },
                payeeNote = transferAmount.ToString(),
                payerMessage = $"Transfer for transaction id {merchantReq.TransactionId} with total amount {transferAmount} and original trx ID {masterTransaction.ID} URN {masterTransaction.URN}"
            };
            
            return momoExternalReq;
        }

        /// <summary>
        /// Only HTTP 202 Accepted passes. A null response or any other code throws the
        /// error-response business exception, including 200 OK.
        /// </summary>
        static void ValidateTransferResponse(MOMOPayExternalRes momoExternalRes)
        {
            if (momoExternalRes == null || momoExternalRes.ResponseCode != HttpStatusCode.Accepted
                )
            {
                throw new SOLRANEXBusinessException(MwServerConstants.ErrorResponseCode);
            }
        }

        /// <summary>
        /// Records the pending transfer twice: as a Processing callback row in the database and as
        /// an in-memory entry in MoMoPayCallBackManager.PendingRequests, both keyed by the same
        /// GUID.
        /// </summary>
        static void SaveMomoPayCallBackRequest(MomoPaySettelmentAfterDelivery merchantReq, MomoPayAccount momoPayAccount, TransactionData masterTransaction, long transactionAmount, Guid reference, HostsCommunicator host)
        {

            // IsCommission wins over IsLogisticFees. An account flagged both is recorded as
            // Commission, one flagged only logistic fees as LogisticFees, and all others as
            // SettlementAfterDelivery.
            var callBackType = momoPayAccount.IsLogisticFees ? MomoPayCallBackType.LogisticFees : MomoPayCallBackType.SettlementAfterDelivery;

            if (momoPayAccount.IsCommission)
            {
                callBackType = MomoPayCallBackType.Commission;
            }

            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(new MomoPayCallBackRequest
            {
                IdGuid = reference,
                CallBackType = (int)callBackType,
                CallBackStatus = (int)MomoPayCallBackStatus.Processing,
                MerchantRefId = merchantReq.MerchantRefId,
                TerminalNodeId = merchantReq.TerminalNodeId,
                MobileNumber = momoPayAccount.MomoPayMobileNumber,
                TransactionId = merchantReq.TransactionId,
                HostRefId = host.HostRefId,
                TransactionDeliveryAmount = merchantReq.Amount,
                TransactionAmount = transactionAmount,
                MasterTransactionId = masterTransaction.ID
            });

            // The row is saved first, so it already exists when the entry is added. The entry gets
            // a RunTime 30 seconds from now and carries the host's HostID, while the row stores
            // HostRefId. TryAdd does not replace an existing entry with the same key.
            MoMoPayCallBackManager.PendingRequests.TryAdd(reference, new PendingRequest
            {
                RunTime = DateTime.Now.AddSeconds(30),
                CallBackType = (int)callBackType,
                CallBackStatus = (int)MomoPayCallBackStatus.Processing,
                MobileNumber = momoPayAccount.MomoPayMobileNumber,
                HostId = host.HostID,
                TransactionId = merchantReq.TransactionId,
                MerchantRefId = merchantReq.MerchantRefId,
                TransactionDeliveryAmount = merchantReq.Amount,
                TransactionAmount = transactionAmount,
                MasterTransactionId = masterTransaction.ID
            });
        }

        /// <summary>
        /// Encrypts each recorded message with RC5 and writes all four to the communication log
        /// against the child row's merchant and terminal, using message type 0.
        /// </summary>
        static void LogCommunicationMessage(MomoPaySettelmentAfterDelivery childMerchantReq)
        {
            // A null or blank message is logged as null instead of being encrypted.
            string encryptedInternalReq = !string.IsNullOrWhiteSpace(InternalRequest)
                ? RC5DataEncryption.EncryptData(InternalRequest) : null;
            string encryptedInternalRes = !string.IsNullOrWhiteSpace(InternalResponse)
                ? RC5DataEncryption.EncryptData(InternalResponse) : null;

            string encryptedExternalReq = !string.IsNullOrWhiteSpace(ExternalRequest)
                ? RC5DataEncryption.EncryptData(ExternalRequest) : null;
            string encryptedExternalRes = !string.IsNullOrWhiteSpace(ExternalResponse)
                ? RC5DataEncryption.EncryptData(ExternalResponse) : null;

            var msgType = 0;

            // The terminal node id goes through its string form and int.Parse. A value that does
            // not print as a plain integer, such as an empty string, makes int.Parse throw
            // FormatException.
            var terminalNoneId = childMerchantReq.TerminalNodeId;
            int merchantRefId = childMerchantReq.MerchantRefId;
            LogManager.LogCommunicationMessage(internalRequest: encryptedInternalReq, internalResponse: encryptedInternalRes, externalRequest: encryptedExternalReq, externalResponse: encryptedExternalRes, messageTypeId: msgType,
                terminalNodeId: int.Parse(terminalNoneId.ToString()), merchantRefId: merchantRefId, communicationLogId: currCommunicationLogId, serviceName: "ServiceName");
        }


        /// <summary>
        /// Transfers a commission row's own Amount. Unlike the other entry points, the internal
        /// request is set before the try block, so a serialization failure there is neither logged
        /// nor passed to LogException.
        /// </summary>
        public static void TransferCommissionAmount(MomoPaySettelmentAfterDelivery commissionMerchantReq, int hostId)
        {
            InternalRequest = JsonConvert.SerializeObject(new { commissionMerchantReq = JsonConvert.SerializeObject(commissionMerchantReq) });
            try
            {
                TransferAmountToMerchant(commissionMerchantReq, hostId, commissionMerchantReq.Amount);
                LogCommunicationMessage(childMerchantReq: commissionMerchantReq);
            }
            catch (Exception e)
            {
                LogCommunicationMessage(childMerchantReq: commissionMerchantReq);
                LogManager.LogException(e, currCommunicationLogId);
                throw;
            }
        }

        /// <summary>
        /// Inside a ReadCommitted scope, it saves a successful sale transaction flagged IsRefund,
        /// fills in the merchant's MoMo Pay mobile number as CardNo, and may notify the merchant.
        /// It returns the in-memory record with its new ID.
        /// </summary>
        public static Transaction StoreTransaction(Merchant merchant, Terminal terminal, long amountTxn, int currencyCode, string merchantReference, HostsCommunicator host)
        {
            #region Transaction
            string envName = SOLRANEX_App_GlobalResources.EnvironmentName;
            // Only in the environment named Defualt is the date taken from the bank's configured
            // UTC offset. Every other environment uses local time.
            DateTime dateTime = envName == EnvironmentName.Defualt.ToString()
                        ? GetDateTimeZone(bankId: merchant.BankId)
                        : DateTime.Now;
            var ovaTransactionId = 0L;
            Transaction transactionData = null;
            TransactionOptions _TransactionOptions = new TransactionOptions();
            _TransactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
            // TransactionScopeOption.Required joins an ambient transaction if one exists, so the
            // saves commit with it. An HTTP notification sent inside the scope is not undone if
            // the scope later rolls back.
            using (TransactionScope _TransactionScope = new TransactionScope(TransactionScopeOption.Required, _TransactionOptions))
            {
                transactionData = new Transaction
                {
                    Date = dateTime,
                    Amount = Convert.ToDecimal(amountTxn),
                    MerchantId = merchant.MerchantId,
                    MerchantRefId = merchant.MerchantRefId,
                    TerminalId = terminal.TerminalId,
                    TerminalNodeId = terminal.NodeId,
                    CurrencyId = (short)currencyCode,
                    ResponseCode = Convert.ToInt32(MiGSConstants.SuccessActionCode),
                    TxnTypeId = (int)TransactionTypes.Sale,
                    MerchantName = merchant.MerchantName,
                    AggregatorId = merchant.AggregatorId,
                    IsRefund = true,
                    HostRefId = host.HostRefId,
                    URN = merchantReference
                };
                ovaTransactionId = TransactionDBHelper.SaveTransaction(transactionData);
                transactionData.ID = ovaTransactionId;
                // CardNo is set after the first save, so it reaches the database only through the
                // second save on the notify path.
                transactionData.CardNo = MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId.GetValueOrDefault())?.MomoPayMobileNumber;


                #region Notification
                var fetchMerchantChannelResponse = new FetchMerchantChannel().ExecuteOperation(
                    new FetchMerchantChannelReq { Merchant = merchant });
                // Either a merchant or an aggregator notify URL enables this block. If only the
                // aggregator URL is set, no notification is sent here, but Reported still becomes
                // 1 and is saved.
                var notify = !string.IsNullOrWhiteSpace(fetchMerchantChannelResponse.NotifyURL) || !string.IsNullOrWhiteSpace(fetchMerchantChannelResponse.AggNotifyURL);
                int modeNumber = 1, modeSuccess = 1;
                if (notify)
                {
                    if (!string.IsNullOrWhiteSpace(fetchMerchantChannelResponse.NotifyURL))
                    {
                        // The stored notify key is RC4-decrypted. When it is blank, the default
                        // terminal secret key is used.
                        string secretKey = !string.IsNullOrWhiteSpace(fetchMerchantChannelResponse.NotifySecretKey) ? RC4DataEncryption.DecryptData(fetchMerchantChannelResponse.NotifySecretKey) : MwServerConstants.TerminalSecretKey;
                        NotifyPaymentReq notifierReq = new NotifyPaymentReq
                        {
                            MerchantId = merchant.MerchantId.ToString(),
                            TerminalId = terminal.TerminalId.ToString(),
                            DateTimeLocalTrxn = DateTime.Now.ToString("yyyyMMddHHmmss"),
                            AuthorizationDateTime = transactionData.Date.GetValueOrDefault().ToString("yyyyMMddHHmmss"),
                            Message = "Approved",
                            PaidThrough = TransactionChannel.MWServer.ToString(),
                            SystemReference = ovaTransactionId.ToString(),
                            Amount = amountTxn.ToString(),
                            Tip = transactionData.TipAmount.GetValueOrDefault().ToString(),
                            Currency = currencyCode.ToString(),
                            Status = "Success",
                            ActionCode = MiGSConstants.SuccessActionCode
                        };
                        // The send uses merchant.NotifyURL, while the check above uses the channel
                        // response's NotifyURL.
                        modeNumber = SendNotificationToMerchant.Notifiy(notifierReq, merchant.NotifyURL, secretKey, merchant.MerchantRefId, terminal.NodeId, false);
                    }
                    // Reported is at least 1. A send result of 0 stores 1, and a result of 3
                    // stores 3.
                    transactionData.Reported = modeNumber >= modeSuccess ? modeNumber : modeSuccess;
                    transactionData.ID = ovaTransactionId;
                    TransactionDBHelper.SaveTransaction(transactionData);
                }
                #endregion
                // Without Complete, disposing the scope rolls back both saves. An exception
                // anywhere above therefore leaves no transaction row.
                _TransactionScope.Complete();
            }
            return transactionData;
            #endregion
        }

        /// <summary>
        /// Posts the sale to the merchant's shadow balance in two calls with the same data: a limit
        /// check, then the success update. If the check throws, the success update never runs.
        /// </summary>
        public static void StoreAMSTransaction(Merchant merchant, Terminal terminal, Transaction transaction, long amount, decimal netAmount)
        {
            bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NotAllowedForPts, merchant.BankId), out var notAllowedForPoint);
            if (notAllowedForPoint)
            {
                // Applies only when the bank's NotAllowedForPts parameter parses as true. A
                // missing or unparsable value counts as false. Floor drops the fraction, so
                // 1234.75 becomes 1234 and -2.5 becomes -3.
                netAmount = Math.Floor(netAmount);
            }

            ValidateShadowBalance amsBalance_BL = new ValidateShadowBalance();
            amsBalance_BL.ShadowBalanceCheckLimit(new ValidateShadowBalanceReq()
            {
                CurrencyId = transaction.CurrencyId
                ,
                CurrentMerchant = merchant
                ,
                MDRValue = 0,
                TxnAmount = amount.ToString(),
                NetAmount = netAmount,
                TerminalId = terminal.TerminalId.ToString()
                ,
                Transaction = transaction
                ,
                TrxnId = transaction.ID
                ,
                TxnTypeId = (int)TransactionTypes.Sale
            }, false);


            // The only difference from the check request is IsSetNetAmount = true.
            amsBalance_BL.ShadowBalanceSuccess(new ValidateShadowBalanceReq()
            {
                CurrencyId = transaction.CurrencyId
                ,
                CurrentMerchant = merchant
                ,
                MDRValue = 0,
                TxnAmount = amount.ToString(),
                NetAmount = netAmount,
                TerminalId = terminal.TerminalId.ToString()
                ,
                Transaction = transaction
                ,
                TrxnId = transaction.ID
                ,
                TxnTypeId = (int)TransactionTypes.Sale
                ,
                IsSetNetAmount = true
            }, false);
        }

        /// <summary>
        /// Marks the bulk transaction's AMS entry settled. It then posts a type-999 reversing entry
        /// with the amounts negated, the fee fields zeroed, and the external financial transaction
        /// id as its reference.
        /// </summary>
        public static void SettleBulkTransaction(string financialTransactionId, Transaction bulkTransaction)
        {
            try
            {
                var amsMasterTransaction = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(bulkTransaction.ID);
                amsMasterTransaction.IsSettled = true;
                // This save and the reversal save below are separate calls with no scope around
                // them here.
                AMSTransactionsDBHelper.SaveAMSTransaction(amsMasterTransaction);

                var amsTransactionUpdate = new AMSTransactions
                {
                    TxnId = amsMasterTransaction.TxnId,
                    TransactionTypeId = 999,
                    Amount = amsMasterTransaction.Amount * -1,
                    CRDRType = decimal.Zero,
                    MDRCalcValue = decimal.Zero,
                    ConvFees = decimal.Zero,
                    Tips = decimal.Zero,
                    AcqFees = decimal.Zero,
                    NetAmount = amsMasterTransaction.NetAmount * -1,
                    CreateDateTime = DateTime.Now,
                    UpdateDateTime = DateTime.Now,
                    ConsumerAmount = decimal.Zero,
                    MerchantRefID = amsMasterTransaction?.MerchantRefID,
                    IsSettled = true,
                    IsWithdrawal = true,
                    IsSuspect = false,
                    ExternalReferenceId = financialTransactionId,
                };
                AMSTransactionsDBHelper.SaveAMSTransaction(amsTransactionUpdate);
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// Returns UTC shifted by the bank's DefaultAddedHourToTimezoneUTC parameter. A value of
        /// "3" gives UTC plus 3 hours and "-5" gives UTC minus 5. A missing or non-integer value
        /// such as "2.5" falls back to local time.
        /// </summary>
        static DateTime GetDateTimeZone(decimal? merchantId = null, long? bankId = null)
        {
            if (bankId == null)
            {
                // The merchant lookup runs only when no bank id is given. A null merchant id is
                // looked up as 0, and the bank stays null if no merchant is found.
                var merchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId.GetValueOrDefault());
                if (merchant != null)
                    bankId = merchant.BankId;
            }

            int hour = 0;

            if (int.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.DefaultAddedHourToTimezoneUTC, bankId),
                              out hour))
                return DateTime.UtcNow.AddHours(hour);

            return DateTime.Now;
        }
        /// <summary>
        /// Builds the same reversal as the string overload. Its reference is the status response's
        /// financialTransactionId, or null when the response is null. A change to either overload's
        /// entry likely belongs in both.
        /// </summary>
        public static void SettleBulkTransaction(GetTransferStatusRes getTransferStatusRes, Transaction bulkTransaction)
        {
            try
            {
                var amsMasterTransaction = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(bulkTransaction.ID);
                amsMasterTransaction.IsSettled = true;
                AMSTransactionsDBHelper.SaveAMSTransaction(amsMasterTransaction);

                var amsTransactionUpdate = new AMSTransactions
                {
                    TxnId = amsMasterTransaction.TxnId,
                    TransactionTypeId = 999,
                    Amount = amsMasterTransaction.Amount * -1,
                    CRDRType = decimal.Zero,
                    MDRCalcValue = decimal.Zero,
                    ConvFees = decimal.Zero,
                    Tips = decimal.Zero,
                    AcqFees = decimal.Zero,
                    NetAmount = amsMasterTransaction.NetAmount * -1,
                    CreateDateTime = DateTime.Now,
                    UpdateDateTime = DateTime.Now,
                    ConsumerAmount = decimal.Zero,
                    MerchantRefID = amsMasterTransaction?.MerchantRefID,
                    IsSettled = true,
                    IsWithdrawal = true,
                    IsSuspect = false,
                    ExternalReferenceId = getTransferStatusRes?.financialTransactionId,
                };
                AMSTransactionsDBHelper.SaveAMSTransaction(amsTransactionUpdate);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Sums NetAmount of the merchant's unsettled initial transactions, with 0 when there are
        /// none. It rejects a debt larger than that balance unless the bank enables
        /// EnableR2PFromOVA2Merchant, then hands both values to SettleMerchantWithOVAService.
        /// </summary>
        public static void CheckIfBalanceIncrease(int merchantRefId, int terminalNodeId, long transactionId, long? bankId, long debtAmount = 0)
        {
            var masterTransactionMerchantData = MomoPayTransferAfterDeliveryStatusDbHelper.GetMerchantInitialNotSettleTransactions(merchantRefId);

            var merchantZainCashBalance = 0L;
            if (masterTransactionMerchantData?.Any() == true)
            {
                merchantZainCashBalance = masterTransactionMerchantData.Sum(x => x.NetAmount);
            }

            var enableR2PFromOVA2Merchant = false;

            bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.EnableR2PFromOVA2Merchant, bankId), out enableR2PFromOVA2Merchant);

            // For a balance of 300 and a debt of 500, this throws AmountNotValid when the flag is
            // off or unparsable, and continues when it parses as true. With the default debt of 0,
            // it throws only for a negative balance.
            if (merchantZainCashBalance < debtAmount && !enableR2PFromOVA2Merchant)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AmountNotValid);
            }

            var settleMerchantWithOVAService = new SettleMerchantWithOVAService();

            // Unlike CheckMerchantBalance, the settlement uses the caller's transactionId and
            // debtAmount.
            settleMerchantWithOVAService.ExecuteOperation(new SettleMerchantWithOVAReq
            {
                MerchantRefId = merchantRefId,
                TerminalNodeId = terminalNodeId,
                MerchantBalance = merchantZainCashBalance,
                MerchantDebt = debtAmount,
                TransactionId = transactionId,
                MerchantTransferNonSettleRequests = masterTransactionMerchantData,
                BankId = bankId.GetValueOrDefault()
            });
        }
    }
}
