/*
 * Refunds one sub-transaction of a MomoPay master payment. ExecuteOperation loads the stored
 * sub-transaction and its master, runs the refund-limit and merchant/terminal activity checks,
 * then sends a refund request built mostly from the master's card and reference data through
 * ExecuteTransaction. It records the outcome as MomoPay refund details. On success it also adds or
 * updates the settlement-after-delivery and transfer status rows. When every sub-merchant original
 * under the master is matched by refunds, it stores a refund transaction for the master itself and
 * books it against the shadow balance. A communication log is saved on every exit path, including
 * the exception path, which rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

using RestSharp;
using Framework.Manager;
using Common.Constants;
using Common.Message;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.Framework.core;
using Common.Message.BalanceManagement;
using SOLRANEX.Adapters;
using SOLRANEX.Utilities;
using SOLRANEX.DBHelper;
using Common.Constants.Resources;
using Common.DbPropertyLayer;
using Framework.Core;
using Common.Message.MoMoPayManagement;
using Transaction = Common.DbPropertyLayer.Transaction;
using TransactionType = Common.Constants.TransactionType;

namespace Framework.Core
{
    /// <summary>
    /// Closes the generic operation over the base CubeRefundReq and CubeRefundRes types, so callers
    /// that need no derived message types can use it directly.
    /// </summary>
    public class CubeRefundTransaction : CubeRefundTransaction<CubeRefundReq, CubeRefundRes> { }
    public class CubeRefundTransaction<T, R> : SOLRANEXOperationBase<T, R> where T : CubeRefundReq, new()
        where R : CubeRefundRes, new()
    {
        /// <summary>
        /// Receives the id written by each SaveCommunicationLogsAndExceptionLogs call; a later save
        /// overwrites it.
        /// </summary>
        long currCommunicationLogId;
        public override R ExecuteOperation(T requestParameter)
        {
            // Created up front so the failure branch and the catch block can serialize it even
            // though its fields are not set yet.
            R serviceResponse = new R();

            try
            {
                // A null TransactionId is looked up as 0.
                Transaction transaction = TransactionDBHelper.GetTransaction(requestParameter.TransactionId.GetValueOrDefault());
                if (transaction == null)
                {
                    // A missing transaction is a system error, while a stored transaction whose
                    // ResponseCode is null or non-zero is a business error: only successful
                    // transactions may be refunded.
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }
                else if (null == transaction.ResponseCode || transaction.ResponseCode != 0)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TransactionIsNotValidToRefund);
                }

                // The terminal is the merchant's default terminal, found by MerchantRefId rather
                // than taken from the stored transaction.
                Merchant merchant = MerchantDBHelper.GetMerchantByMerchantId((decimal)requestParameter.MerchantId, false);
                Terminal terminal = TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId((decimal)merchant.MerchantRefId);
                CurrencyManagement.GetDecimalFraction((int?)transaction.CurrencyId);
                // The master transaction supplies the card, terminal, merchant ids and host for
                // the outgoing request; the sub-transaction supplies currency and URN.
                Transaction transactionMaster = TransactionDBHelper.GetTransaction(requestParameter.MasterTransactionId.GetValueOrDefault());
                Host host = HostsDBHelper.GetHost((long)transactionMaster.HostRefId.GetValueOrDefault());

                #region Executing Transaction

                if (null != host)
                {
                    // Null host ids become 0 through GetValueOrDefault.
                    this.MessageFormatId = host.CommunicationMessageFormatId.GetValueOrDefault();
                    this.MessageTypeId = host.CommuncationMessageTypeId.GetValueOrDefault();
                }

                //----------Check The Original Refund Limit
                CheckTransactionForRefund checkForRefund = new CheckTransactionForRefund();
                // Null delivery amount and logistic fees count as zero, e.g. amount 100, delivery
                // null, fees 5 gives 105. That combined sum is checked against the limit together
                // with TotalAmountRefunded and IsRefunded from the stored transaction.
                var refundCheckReq = new CheckTransactionForRefundReq()
                {
                    TransactionId = transaction.ID,
                    TxnTypeId = transaction.TxnTypeId,
                    IsRefunded = transaction.IsRefunded,
                    Amount = requestParameter.TransactionAmount + (requestParameter.TransactionDeliveryAmount ?? 0) + (requestParameter.TransactionLogisticFees ?? 0),
                    TransactionAmount = (decimal)(requestParameter.TransactionAmount + (requestParameter.TransactionDeliveryAmount ?? 0) + (requestParameter.TransactionLogisticFees ?? 0)),
                    BankId = merchant.BankId,
                    TotalAmountRefunded = transaction.TotalAmountRefunded,
                    Merchant = merchant,
                    HostRefId = transaction.HostRefId,
                    TxnDate = transaction.Date
                };
                checkForRefund.ExecuteOperation(refundCheckReq);
                // FirstOrDefault yields 0 when no cached transaction type matches. If the parse
                // fails, the out value is the enum's default.
                int channelFlag = CacheManager.Instance.TransactionTypesList.Where(x => x.TransactionTypeId == transaction.TxnTypeId).Select(x => x.TransactionChannel).FirstOrDefault();
                Enum.TryParse(channelFlag.ToString(), out TransactionChannel transactionChanelFlag);

                //Check Merchant & Terminal Activity
                var checkActivityMerchantTerminalReq = new CheckActivityMerchantAndTerminalReq { CurrentMerchant = merchant, CurrentTerminal = terminal, CheckForChannel = transactionChanelFlag };
                CheckActivityMerchantAndTerminal checkActivityMerchantandTerminal = new CheckActivityMerchantAndTerminal();
                CheckActivityMerchantAndTerminalRes resultCheckMerchantandTerminal = checkActivityMerchantandTerminal.ExecuteOperation(checkActivityMerchantTerminalReq);
                // This check runs before any host call, so a rejection here stores no refund
                // details; only the catch block's log is written.
                if (!resultCheckMerchantandTerminal.IsValid)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InActiveMerchantOrTerminal);

                }

                var refundTransactionDetails = new RefundTransactionDetails();

                FillRefundTransactionDetails(refundTransactionDetails);

                var executeCubeTransactionReq = new ExecuteTransactionReq
                {
                    PAN = transactionMaster.CardNo,
                    AmountTrxn = (requestParameter.TransactionAmount + (requestParameter.TransactionDeliveryAmount ?? 0) + (requestParameter.TransactionLogisticFees ?? 0) + (requestParameter.TransactionDiscountAmount ?? 0)).ToString(),
                    DateTimeLocalTrxn = DateTime.Now.ToString("yyMMddHHmmss"),
                    CardAcceptorTerminalID = (transactionMaster.TerminalId).ToString("0"),
                    CardAcceptorIDcode = (transactionMaster.MerchantId).GetValueOrDefault().ToString("0"),
                    SystemTraceNr = new Random().Next(0, 9999).ToString("D4"),
                    TransactionNo = transactionMaster.ExternalReceiptNo,
                    CurrencyCodeTrxn = transaction.CurrencyId.GetValueOrDefault().ToString(),
                    HostID = (int)host.HostId,
                    ProcessingCode = MiGSConstants.refundPC,
                    POSEntryMode = MwServerConstants.ManualEntryMode,
                    MessageTypeID = MiGSConstants.MTID,
                    IsWebRequest = true,
                    OriginalTransactionId = transactionMaster.ID,
                    CardHolderName = transactionMaster.CardHolderName,
                    MerchantReference = transaction.URN
                };

                // For hosts using this message format, the receipt number is assigned again
                // through Convert.ToString.
                if (host.CommunicationMessageFormatName == MessageFormat.SampleTCPMessageFormat.ToString())
                {
                    executeCubeTransactionReq.TransactionNo = Convert.ToString(transactionMaster.ExternalReceiptNo);
                }

                executeCubeTransactionReq.RefundReason = refundTransactionDetails.RefundReason;
                executeCubeTransactionReq.RefundSource = refundTransactionDetails.RefundSource;
                executeCubeTransactionReq.RefundUserCreatorId = refundTransactionDetails.RefundUserCreatorId;


                // The request is serialized into ExternalRequest before the call and the result
                // into ExternalResponse after it, so both are on the operation when the
                // communication log is filled.
                var executeTransaction = new Core.ExecuteTransaction { AllowAnonymous = true };
                ExternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(executeCubeTransactionReq);
                var transactionResult = executeTransaction.ExecuteOperation(executeCubeTransactionReq);
                ExternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(transactionResult);

                #endregion
                // A non-success action code stores a FAILURE row keyed by the request's
                // TransactionId. It does not throw: execution continues to set the response from
                // the host result, and a second communication log is saved below.
                if (transactionResult.ActionCode != MiGSConstants.SuccessActionCode)
                {
                    var momoPayRefundTxnDetails = new MomoPayRefundTxnDetails
                    {
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        TransactionId = requestParameter.TransactionId,
                        MerchantRefId = (long)merchant.MerchantRefId,
                        TerminalNodeId = (long)terminal.NodeId,
                        Stage = (int)MomoPayRefundTransactionStages.EXECUTE,
                        Status = (int)MomoPayRefundTransactionStatus.FAILURE,
                        Reason = "Execute transaction action code = " + transactionResult.ActionCode,
                        DateTime = DateTime.Now,
                        TransactionAmount = requestParameter.TransactionAmount,
                        TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount ?? 0,
                        TransactionLogisticFees = requestParameter.TransactionLogisticFees ?? 0,
                        TransactionCommissionAmount = requestParameter.TransactionCommissionAmount ?? 0
                    };
                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetails);
                    // At this point serviceResponse still holds default values.
                    InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(serviceResponse);
                    CommunicationLog communication = FillCommunicationLogObj(requestParameter);
                    SaveCommunicationLogsAndExceptionLogs(communication, out currCommunicationLogId);
                }
                else
                {
                    // Only the transaction id is used for this lookup; the merchant filter is
                    // passed as null.
                    var momoPayStAfterDeliveryWithTxnId = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(requestParameter.TransactionId ?? 0, null);
                    if (null != momoPayStAfterDeliveryWithTxnId)
                    {
                        // The refund row points back to the original settlement row through
                        // OriginalId and carries the new refund's SystemReference as its
                        // TransactionId.
                        var momoPaySettlementAfterDelivery = new MomoPaySettelmentAfterDelivery
                        {
                            IsRefund = true,
                            OriginalId = momoPayStAfterDeliveryWithTxnId.Id,
                            TransactionId = transactionResult.SystemReference,
                            TerminalNodeId = momoPayStAfterDeliveryWithTxnId.TerminalNodeId,
                            MerchantRefId = momoPayStAfterDeliveryWithTxnId.MerchantRefId,
                            MasterTransactionId = momoPayStAfterDeliveryWithTxnId.MasterTransactionId,
                            Amount = requestParameter.TransactionAmount, // Because of amount will be 0 for master transactions, amount shlould have the same amount as original
                            DeliveryAmount = requestParameter.TransactionDeliveryAmount ?? 0,
                            LogisticFeesAmount = requestParameter.TransactionLogisticFees ?? 0,
                            CommissionAmount = requestParameter.TransactionCommissionAmount ?? 0,
                            DiscountAmount = requestParameter.TransactionDiscountAmount ?? 0
                        };
                        MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(momoPaySettlementAfterDelivery);
                    }

                    // On success the row is keyed by the new refund's SystemReference rather than
                    // by the refunded sub-transaction's id.
                    var momoPayRefundTxnDetails = new MomoPayRefundTxnDetails
                    {
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        TransactionId = transactionResult.SystemReference,
                        MerchantRefId = (long)merchant.MerchantRefId,
                        TerminalNodeId = (long)terminal.NodeId,
                        Stage = (int)MomoPayRefundTransactionStages.EXECUTE,
                        Status = (int)MomoPayRefundTransactionStatus.SUCCESS,
                        DateTime = DateTime.Now,
                        TransactionAmount = requestParameter.TransactionAmount,
                        TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount ?? 0,
                        TransactionLogisticFees = requestParameter.TransactionLogisticFees ?? 0,
                        TransactionCommissionAmount = requestParameter.TransactionCommissionAmount ?? 0,
                    };
                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetails);

                    var momoPayTransferAfterDeliveryStatus = MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(requestParameter.TransactionId);
                    if (null != momoPayTransferAfterDeliveryStatus)
                    {
                        // These fields are assigned, not added to, so the status row holds the
                        // amounts of the latest refund.
                        momoPayTransferAfterDeliveryStatus.RefundAmount = requestParameter.TransactionAmount;
                        momoPayTransferAfterDeliveryStatus.RefundedLogisticFees = requestParameter.TransactionLogisticFees ?? 0;
                        momoPayTransferAfterDeliveryStatus.RefundDeliveryAmount = requestParameter.TransactionDeliveryAmount ?? 0;
                        momoPayTransferAfterDeliveryStatus.RefundedCommissionAmount = requestParameter.TransactionCommissionAmount ?? 0;
                        momoPayTransferAfterDeliveryStatus.RefundedDiscountAmount = requestParameter.TransactionDiscountAmount ?? 0;
                        MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(momoPayTransferAfterDeliveryStatus);
                    }

                    // Check if this is the last sub transaction to refund, then store the master reversal in the MomoPaySettlementAfterDelivery table
                    var settlementWithMasterTransactionIdNotRefunded = MomoPaySettelmentAfterDeliveryDbHelper.GetAllMasterTransactionSubMerchantsData(requestParameter.MasterTransactionId ?? 0);
                    // A null or empty result skips the master reversal.
                    if (settlementWithMasterTransactionIdNotRefunded?.Any() == true)
                    {
                        // when the refunded amount equals the original amount, store an entry for the master transaction being reversed
                        var origionalTransaction = settlementWithMasterTransactionIdNotRefunded.Where(x => x.DeliveryOriginalId.HasValue).ToList();
                        // Rows with DeliveryOriginalId are originals and rows with OriginalId are
                        // refunds. Equal sums mean the whole master is refunded, e.g. originals 60
                        // + 40 = 100 against refunds of 60 do not match, but after the 40 is
                        // refunded 100 = 100 triggers the entry.
                        var reversalTransaction = settlementWithMasterTransactionIdNotRefunded.Where(x => x.OriginalId.HasValue).ToList();
                        if (origionalTransaction.Sum(x => x.Amount) == reversalTransaction.Sum(x => x.Amount))
                        {
                            var merchantReversal = MerchantDBHelper.GetMerchant((long)transactionMaster.MerchantRefId.GetValueOrDefault(), false);
                            var terminalReversal = TerminalDBHelper.GetTerminal(transactionMaster.TerminalNodeId.GetValueOrDefault());
                            // The master-level refund row uses the master id as both
                            // MasterTransactionId and TransactionId, with amounts summed from the
                            // refund rows.
                            MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(new MomoPaySettelmentAfterDelivery
                            {
                                IsRefund = true,
                                LogisticFeesAmount = reversalTransaction.Sum(x => x.LogisticFeesAmount),
                                Amount = reversalTransaction.Sum(x => x.Amount),
                                DeliveryAmount = reversalTransaction.Sum(x => x.DeliveryAmount),
                                MerchantRefId = merchantReversal.MerchantRefId,
                                TerminalNodeId = terminalReversal.NodeId,
                                MasterTransactionId = transactionMaster.ID,
                                TransactionId = transactionMaster.ID
                            });

                            // in case of refund of all transactions, we should store the amount of the master transaction same as the original to be able reverse the amount for the merchant
                            Transaction transactionReversal = StoreTransaction(merchantReversal, terminalReversal, decimal.ToInt64(transactionMaster.Amount.GetValueOrDefault()), transactionMaster.CurrencyId.GetValueOrDefault(), transactionMaster.URN, host.HostRefId);
                            // decimal.ToInt64 truncates the master amount, e.g. 150.75 stores 150.
                            // The stored Amount then prints as "150", which long.Parse accepts,
                            // while the untruncated 150.75 is passed as the net amount.
                            StoreAMSTransaction(merchantReversal, terminalReversal, transactionReversal, long.Parse(transactionReversal.Amount.GetValueOrDefault().ToString()), transactionMaster.Amount.GetValueOrDefault());
                        }
                    }

                }

                // The response comes from the host result on both branches; SystemReference is
                // returned as a string.
                serviceResponse.ActionCode = transactionResult.ActionCode;
                serviceResponse.Success = transactionResult.Success;
                serviceResponse.TransactionId = Convert.ToString(transactionResult.SystemReference);

                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(serviceResponse);
                CommunicationLog communicationSave = FillCommunicationLogObj(requestParameter);
                SaveCommunicationLogsAndExceptionLogs(communicationSave, out currCommunicationLogId);

                return serviceResponse;
            }
            catch (Exception e)
            {
                // The exception is recorded and logged with whatever serviceResponse holds, then
                // rethrown unchanged so callers still see it.
                ListExceptionDetails.Add(new ExceptionDetails(e, null));
                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(serviceResponse);
                CommunicationLog communication = FillCommunicationLogObj(requestParameter);
                SaveCommunicationLogsAndExceptionLogs(communication, out currCommunicationLogId);
                throw;
            }
        }

        /// <summary>
        /// RefundUserCreatorId is not set here, so the request receives the type's default for it.
        /// </summary>
        private void FillRefundTransactionDetails(RefundTransactionDetails transactionDetails)
        {
            transactionDetails.RefundReason = "MomoPay Refund Transaction";
            transactionDetails.RefundSource = (int)ManualOperationSource.OPERATION;
        }

        private Transaction StoreTransaction(Merchant merchant, Terminal terminal, long amountTxn, int currencyCode, string merchantReference, int hostRefID)
        {
            DateTime transactionDateTime;
            string environmentName = SOLRANEX_App_GlobalResources.EnvironmentName;
            // In release mode the date comes from the bank's time zone via GetDateTimeZone;
            // otherwise the server's local time is used.
            transactionDateTime = environmentName == EnvironmentName.ReleaseMode.ToString() ? GetDateTimeZone(null, merchant.BankId) : DateTime.Now;
            long storeTransactionResult = 0; // will be equal to id of new created transaction

            Transaction transactionStore = null;
            // The ambient scope wraps the save and the merchant channel fetch. If either throws
            // before Complete, disposing the scope rolls the enlisted work back.
            using (TransactionScope txScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
            {
                transactionStore = new Transaction();
                transactionStore.Date = transactionDateTime;
                transactionStore.Amount = Convert.ToDecimal(amountTxn);
                transactionStore.MerchantId = merchant.MerchantId;
                transactionStore.MerchantRefId = merchant.MerchantRefId;
                transactionStore.TerminalId = terminal.TerminalId;
                transactionStore.TerminalNodeId = terminal.NodeId;
                transactionStore.CurrencyId = (short)currencyCode;
                // Marking the row with the success action code makes it read as a successful
                // transaction.
                transactionStore.ResponseCode = Convert.ToInt32(MiGSConstants.SuccessActionCode);
                transactionStore.TxnTypeId = (int)TransactionType.RefundTransaction;
                transactionStore.MerchantName = merchant.MerchantName;
                transactionStore.AggregatorId = merchant.AggregatorId;
                transactionStore.IsRefund = true;
                transactionStore.HostRefId = hostRefID;
                transactionStore.URN = merchantReference;
                storeTransactionResult = TransactionDBHelper.SaveTransaction(transactionStore);
                // SaveTransaction returns the new row's id, which is copied onto the returned
                // object for the balance update.
                transactionStore.ID = storeTransactionResult;
                // CardNo is filled only on the returned object after the save. It is null when the
                // account lookup returns null; a null MomoPayAccountId is looked up as 0.
                transactionStore.CardNo = MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId ?? 0)?.MomoPayMobileNumber;
                var fetchMerchantChannelReq = new FetchMerchantChannelReq { Merchant = merchant };
                new FetchMerchantChannel().ExecuteOperation(fetchMerchantChannelReq);
                txScope.Complete();
            }
            return transactionStore;
        }

        private void StoreAMSTransaction(Merchant merchant, Terminal terminal, Transaction transaction, long amount, decimal netAmount)
        {
            #region Am Shadow Balance

            // A missing or unparsable setting leaves the flag false; when true the net amount is
            // floored, e.g. 150.75 becomes 150.
            bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NotAllowedForPts, merchant.BankId), out bool notAllowedForPts);
            if (notAllowedForPts)
            {
                netAmount = Math.Floor(netAmount);
            }

            ValidateShadowBalance shadowBalance = new ValidateShadowBalance();
            // The limit check runs first, then ShadowBalanceSuccess with the same values. MDR is
            // fixed at zero, and only the success call sets IsSetNetAmount.
            shadowBalance.ShadowBalanceCheckLimit(new ValidateShadowBalanceReq
            {
                CurrencyId = (int?)transaction.CurrencyId,
                CurrentMerchant = merchant,
                MDRValue = 0.0M,
                TxnAmount = amount.ToString(),
                NetAmount = netAmount,
                TerminalId = terminal.TerminalId.ToString(),
                Transaction = transaction,
                TrxnId = transaction.ID,
                TxnTypeId = (int)TransactionType.RefundTransaction
            }, false, false);

            shadowBalance.ShadowBalanceSuccess(new ValidateShadowBalanceReq
            {
                CurrencyId = (int?)transaction.CurrencyId,
                CurrentMerchant = merchant,
                MDRValue = 0.0M,
                TxnAmount = amount.ToString(),
                NetAmount = netAmount,
                TerminalId = terminal.TerminalId.ToString(),
                Transaction = transaction,
                TrxnId = transaction.ID,
                TxnTypeId = (int)TransactionType.RefundTransaction,
                IsSetNetAmount = true
            }, false);

            #endregion

        }

    }
}
