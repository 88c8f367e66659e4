using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPay;
using Framework.Definitions;
using Framework.Manager;
using Hangfire;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using static Common.Constants.MOMOPayConstants;

namespace Framework.Core.BackgroundJobs
{
    /// <summary>
    /// Momo defined in technical documentation that:
    /// Partner will check the status of the Request. If the Request status is Successful, 
    /// Partner will settle the transaction to the Merchant. If Request status is Failed,
    /// do not release to the Merchant.
    /// But in other large network based solution change this request timeout but too early to delay Merchant money
    /// So Momo in this version to solve this problem it is should be from merchant side handle request status 
    /// and do not litmit it until oprator force by himmeslf to refund.
    /// because in refund if we transfr from MOMO to merchant then we will never lie his tansaction for this reason while terminal request this service we jump the step of object request "TransferStautsReq"
    /// </summary>
    public static class MomoPayTransferFromOVAToMerchant
    {
        /// <summary>
        /// Each thread gets its own copy of these four message buffers, so concurrent transfers on
        /// different threads do not overwrite each other's logged JSON. A value stays on its thread
        /// between calls until it is assigned again.
        /// </summary>
        [ThreadStatic]
        private static string _InternalRequest;
        [ThreadStatic]
        private static string _InternalResponse;
        [ThreadStatic]
        private static string _ExternalRequest;
        [ThreadStatic]
        private static string _ExternalResponse;
        /// <summary>
        /// Every setter below also stamps a matching log timestamp at the moment of assignment. The
        /// format is a 12-hour clock with millisecond precision and an AM/PM marker.
        /// </summary>
        private static string InternalRequest
        {
            get
            {
                return _InternalRequest;
            }
            set
            {
                InternalRequestLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _InternalRequest = value;
            }
        }
        private static string InternalResponse
        {
            get
            {
                return _InternalResponse;
            }
            set
            {
                InternalResponseLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _InternalResponse = value;
            }
        }
        private static string ExternalRequest
        {
            get
            {
                return _ExternalRequest;
            }
            set
            {
                ExternalRequestLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _ExternalRequest = value;
            }
        }
        private static string ExternalResponse
        {
            get
            {
                return _ExternalResponse;
            }
            set
            {
                ExternalResponseLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _ExternalResponse = value;
            }
        }
        /// <summary>
        /// These timestamps are ordinary statics, not thread-static, so all threads share them,
        /// unlike the message buffers they describe.
        /// </summary>
        private static string InternalRequestLogDateTime { get; set; }
        private static string InternalResponseLogDateTime { get; set; }
        private static string ExternalRequestLogDateTime { get; set; }
        private static string ExternalResponseLogDateTime { get; set; }
        /// <summary>
        /// Passed as the communication log id to every LogManager call in this method.
        /// </summary>
        private static long currCommunicationLogId;
        /// <summary>
        /// Moves a refund amount from the OVA to the merchant's MoMo account and parks the
        /// merchant's non-settled delivery records on hold under one reference GUID. It sends the
        /// transfer through the MoMo REST host for the merchant's bank. Only an HTTP 202 reply
        /// leads to a WaitingRefundResponse detail, a stored callback request and a pending entry
        /// due 30 seconds later. Any other reply records a Failed detail and throws. Both paths
        /// write an encrypted communication log before returning or rethrowing.
        /// </summary>
        public static void TransferFromOVAToMerchant(long merchantRefId, int terminalNodeId, long? masterTransactionId, long transactionId, long transferAmountPts, List<MomoPayTransferAfterDeliveryStatus> merchantTransferNonSettleRequests)
        {
            // These two lookups sit outside the try because the catch block reads terminal.NodeId
            // and merchant.MerchantRefId. A failure here propagates without the communication log.
            var merchant = MerchantDBHelper.GetMerchant(merchantRefId);
            var terminal = TerminalDBHelper.GetTerminal(terminalNodeId);
            try
            {
                // Records the caller's inputs as the internal request, which the final log call
                // uses.
                InternalRequest = JsonConvert.SerializeObject(new { merchantRefId = merchantRefId, transferAmountPts = transferAmountPts, masterTransactionId = masterTransactionId, transactionId = transactionId, merchantTransferNonSettleRequests = merchantTransferNonSettleRequests });
                MomoPayAccount momoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId.Value);
                var transaction = TransactionDBHelper.GetTransaction(transactionId);
                var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(x => x.Id == transaction.CurrencyId);
                // This single GUID links the hold records, the host configuration's
                // RequestReferenceId, the callback record's IdGuid and the pending-request key.
                var refGUIDHolding = Guid.NewGuid();
                foreach (var merchantTransferReq in merchantTransferNonSettleRequests)
                {
                    // Hold records are saved before the external call, so they stay marked
                    // ReqStatusTimeOut with this GUID even if the transfer later fails.
                    merchantTransferReq.HoldReason = (int)MOMOPayTransferAfterDeliveryHoldReason.ReqStatusTimeOut;
                    merchantTransferReq.HoldRequestRefId = refGUIDHolding;
                    MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(merchantTransferReq);
                }

                MOMOPayConfigurations momoPayconfiguration = new MOMOPayConfigurations
                {
                    TransactionType = MOMOPayTransactionType.RefundFromOVAToMerchant,
                    RequestReferenceId = refGUIDHolding.ToString(),
                };

                // The amount arrives in the currency's minor units (the "Pts" suffix). It is
                // converted to a decimal using the currency's DecimalPlace before being sent as a
                // string.
                var amountDecimal = AmountConverter.ConvertFromPiaster(transferAmountPts, currency.DecimalPlace);
                long currMOMOPayExternalResId = 0;
                // The merchant is the payee, identified by the mobile number on its MoMo account
                // with party type MSISDN. The local transaction ID goes out as externalId.
                TransferReq MOMOMPayReq = new TransferReq()
                {
                    amount = amountDecimal.ToString(),
                    currency = currency?.Describtion,
                    externalId = transaction.ID.ToString(),
                    payee = new Payer { partyId = momoPayAccount.MomoPayMobileNumber, partyIdType = "MSISDN" },
                    payerMessage = $"Transfer from OVA to Merchant {merchant.MerchantName} with MerchantId { merchant.MerchantId } Amount {amountDecimal} while refund Transaction ID {transaction.ID}"
                };
                // Caps the message at 128 characters. For example, a 150-character message keeps
                // only its first 128 characters.
                if(MOMOMPayReq.payerMessage.Length > 128)
                {
                    MOMOMPayReq.payerMessage = MOMOMPayReq.payerMessage.Substring(0, 128);
                }
                // The payee note reuses the message after truncation, so it obeys the same
                // 128-character cap.
                MOMOMPayReq.payeeNote = MOMOMPayReq.payerMessage;
                ExternalRequest = JsonConvert.SerializeObject(MOMOMPayReq);
                // Takes the first host that uses the MoMo REST format and belongs to the
                // merchant's bank. If none matches, communicator is null, the next line throws,
                // and the catch block handles it.
                var communicator = MWServer.Instance.HostsFactory?.HostsList?.Where(s=> s.MessageFormat == MessageFormat.MOMPayREST).Where(s => s.BankId == merchant.BankId).FirstOrDefault();
                // The as-cast turns any response of another type into null, which the status check
                // below treats as a failure.
                var momopayRes = (communicator.SendMessage(MOMOMPayReq, momoPayconfiguration) as MOMOPayExternalRes);
                ExternalResponse = JsonConvert.SerializeObject(momopayRes);
                // Builds a readable list of the held transaction IDs for the Reason text. IDs 7
                // and 9 give "7, 9, ", with a trailing separator.
                var merchantTransferingTransactionIds = string.Empty;
                foreach (var merchantTransferNonSettleRequest in merchantTransferNonSettleRequests)
                {
                    merchantTransferingTransactionIds += merchantTransferNonSettleRequest.TransactionId.ToString();
                    merchantTransferingTransactionIds += ", ";
                }
                var momoPayRefundTxnDetail = new MomoPayRefundTxnDetails
                {
                    Stage = (int)MomoPayRefundTxnDetailStage.CheckTransferStatus,
                    MerchantRefId = merchant.MerchantRefId,
                    TerminalNodeId = terminal.NodeId,
                    TransactionAmount = transferAmountPts,
                    DateTime = DateTime.Now,
                    TransactionId = transactionId,
                    MasterTransactionId = masterTransactionId,
                    Reason = $"Transfer with ref. ID {refGUIDHolding} from OVA to Merchant and waiting for check status with hold transactions {merchantTransferingTransactionIds}"
                };
                // Only HttpStatusCode.Accepted (202) counts as success. A null response or any
                // other code saves the detail as Failed and throws the response text. The catch
                // then writes the communication log and logs the exception a second time.
                if (momopayRes == null || momopayRes.ResponseCode != System.Net.HttpStatusCode.Accepted)
                {
                    momoPayRefundTxnDetail.Status = (int)MomoPayRefundTxnDetailStatus.Failed;
                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetail);
                    LogManager.LogException(new Exception(momopayRes?.ResponseStr), currCommunicationLogId);
                    throw new Exception(momopayRes?.ResponseStr);
                }
                // Acceptance only means the host took the request. The detail therefore stays at
                // stage CheckTransferStatus, waiting for the refund outcome.
                momoPayRefundTxnDetail.Status = (int)MomoPayRefundTxnDetailStatus.WaitingRefundResponse;
                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetail);
                #region save MomoPayCallBack

                // Persists what the callback manager needs to match a later MoMo callback to this
                // transfer, including the exact JSON sent as RequestStr.
                var momoPayCallbackRequest = new MomoPayCallBackRequest
                {
                    IdGuid = refGUIDHolding,
                    CallBackType = (int)MOMOPayCallBackType.TransactionRefundFromMerchantToMOMO,
                    CallBackStatus = (int)MomoPayCallBackStatus.WaitingConfirmation,
                    MerchantRefId = merchant.MerchantRefId,
                    TerminalNodeId = terminal.NodeId,
                    MobileNumber = momoPayAccount.MomoPayMobileNumber,
                    TransactionId = transactionId,
                    HostRefId = communicator.HostRefId,
                    TransactionAmount = transferAmountPts,
                    MerchantReference = transaction.URN,
                    MasterTransactionId = masterTransactionId,
                    RequestStr = ExternalRequest
                };
                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(momoPayCallbackRequest);
                // Queues the request in memory for a status check after 30 seconds. TryAdd does
                // not replace an existing key, but the key is a freshly generated GUID.
                MoMoPayCallBackManager.PendingRequests.TryAdd(refGUIDHolding, new PendingRequest() { RunTime = DateTime.Now.AddSeconds(30), CallBackType = (int)MOMOPayCallBackType.TransactionRefundFromMerchantToMOMO, CallBackStatus = (int)MomoPayCallBackStatus.WaitingConfirmation, MerchantRefId = merchant.MerchantRefId, TerminalNodeId = terminal.NodeId, MobileNumber = momoPayAccount.MomoPayMobileNumber, TransactionId = transactionId, HostId = communicator.HostID, TransactionAmount = transferAmountPts, MerchantReference = transaction.URN, MasterTransactionId = masterTransactionId });
                #endregion
                // Each non-blank message is encrypted with RC5DataEncryption before logging, and
                // blank ones are logged as null.
                LogManager.LogCommunicationMessage(string.IsNullOrWhiteSpace(InternalRequest) ? null : RC5DataEncryption.EncryptData(InternalRequest), string.IsNullOrWhiteSpace(InternalResponse) ? null : RC5DataEncryption.EncryptData(InternalResponse), string.IsNullOrWhiteSpace(ExternalRequest) ? null : RC5DataEncryption.EncryptData(ExternalRequest), string.IsNullOrWhiteSpace(ExternalResponse) ? null : RC5DataEncryption.EncryptData(ExternalResponse), 0, terminal.NodeId, merchant.MerchantRefId, null, null, (int)OTPReplacementStatus.None, null, currCommunicationLogId, "MomoPayTransferFromOVAToMerchant");
            }
            catch (Exception ex)
            {
                LogManager.LogCommunicationMessage(string.IsNullOrWhiteSpace(InternalRequest) ? null : RC5DataEncryption.EncryptData(InternalRequest), string.IsNullOrWhiteSpace(InternalResponse) ? null : RC5DataEncryption.EncryptData(InternalResponse), string.IsNullOrWhiteSpace(ExternalRequest) ? null : RC5DataEncryption.EncryptData(ExternalRequest), string.IsNullOrWhiteSpace(ExternalResponse) ? null : RC5DataEncryption.EncryptData(ExternalResponse), 0, terminal.NodeId, merchant.MerchantRefId, null, null, (int)OTPReplacementStatus.None, null, currCommunicationLogId, "MomoPayTransferFromOVAToMerchant");
                LogManager.LogException(ex,currCommunicationLogId);
                // Rethrows after both logs are written, so the caller still sees the failure.
                throw ex;
            }
        }
    }
}
