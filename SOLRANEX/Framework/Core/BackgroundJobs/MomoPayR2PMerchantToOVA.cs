/*
 * Asks a merchant's MoMo Pay account to pay the part of its debt that its balance does not cover,
 * using a request-to-pay sent through the MoMo Pay host of the merchant's bank. R2PMerchantToOVA
 * first tags the pending transfer records with a fresh reference GUID. It then builds and sends
 * the request and records the outcome as a refund-detail row. Only a 202 Accepted reply goes on to
 * store a callback request and queue an in-memory pending entry under that same GUID. Both the
 * success and failure paths write an encrypted communication log from the thread-static message
 * strings; failures are also logged as exceptions and rethrown.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Framework.Core.BackgroundJobs
{
    public class MomoPayR2PMerchantToOVA
    {
        /// <summary>
        /// Body of the request-to-pay. The same object is serialized for the log and handed to
        /// SendMessage, so these lower-case property names are what JsonConvert writes.
        /// </summary>
        private class SendR2PReqMoMo : ExternalRequestBase
        {
            public string amount { get; set; }
            public object currency { get; set; }
            public string externalId { get; set; }
            public object payer { get; set; }
            public string payerMessage { get; set; }
            public object payeeNote { get; set; }
        }

        #region Req-Res
        /// <summary>
        /// [ThreadStatic] gives each thread its own value, so jobs on different threads do not
        /// overwrite each other's logged messages. The field starts as null on every thread, and
        /// the IsNullOrWhiteSpace checks treat that as nothing to log.
        /// </summary>
        [ThreadStatic]
        private static string _InternalRequest;
        protected static string InternalRequest
        {
            get { return _InternalRequest; }
            set
            {
                // Each assignment stamps the local time as month/day/year on a 12-hour clock, with
                // milliseconds and an AM/PM marker.
                InternalRequestLogDateTime = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _InternalRequest = value;
            }
        }

        [ThreadStatic]
        private static string _InternalResponse;
        protected static string InternalResponse
        {
            get { return _InternalResponse; }
            set
            {
                InternalResponseLogDateTime = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _InternalResponse = value;
            }
        }

        [ThreadStatic]
        private static string _ExternalRequest;
        protected static string ExternalRequest
        {
            get { return _ExternalRequest; }
            set
            {
                ExternalRequestLogDateTime = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _ExternalRequest = value;
            }
        }

        [ThreadStatic]
        private static string _ExternalResponse;
        protected static string ExternalResponse
        {
            get { return _ExternalResponse; }
            set
            {
                ExternalResponseLogDateTime = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _ExternalResponse = value;
            }
        }

        /// <summary>
        /// Set by the four setters above; unlike the message strings, these are plain statics.
        /// </summary>
        private static string InternalRequestLogDateTime { get; set; }
        private static string InternalResponseLogDateTime { get; set; }
        private static string ExternalRequestLogDateTime { get; set; }
        private static string ExternalResponseLogDateTime { get; set; }
        #endregion
        /// <summary>
        /// Passed as the log id to both LogCommunicationMessage and LogException, and it keeps its
        /// initial 0 in this method.
        /// </summary>
        long currCommunicationLogId = 0;

        public void R2PMerchantToOVA(long merchantRefId, int terminalNodeId, long? masterTransactionId, long transactionId, long merchantBalance, long merchantDebt, List<MomoPayTransferAfterDeliveryStatus> merchantTransferNonSettleRequests)
        {
            // These lookups run before the try, so an exception from them reaches the caller
            // without the communication or exception log below.
            Merchant merchant = MerchantDBHelper.GetMerchant(merchantRefId);
            Terminal terminal = TerminalDBHelper.GetTerminal(terminalNodeId);

            try
            {
                // Takes the first host with the MomoPay format and the merchant's bank. With none,
                // the business exception goes to the catch, is logged and is rethrown.
                HostsCommunicator momoPayHostCommunicator = MWServer.Instance.HostsFactory.HostsList
                    .Where(s => s.MessageFormat == MessageFormat.MomoPay)
                    .Where(s => s.BankId == merchant.BankId)
                    .FirstOrDefault();

                if (momoPayHostCommunicator == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.HostNotExist);
                }

                // This one GUID is the request's externalId and RequestReferenceId, each transfer
                // record's HoldRequestRefId, the callback request's IdGuid and the pending-entry
                // key.
                Guid requestReferenceId = Guid.NewGuid();

                MOMOPayConfigurations momoPayConfigurations = new MOMOPayConfigurations()
                {
                    TransactionType = MOMOPayConstants.MOMOPayTransactionType.Sale,
                    RequestReferenceId = requestReferenceId.ToString(),
                };

                // The records are saved before sending, so they carry the new reference even when
                // the send later fails. An empty list skips this step.
                foreach (MomoPayTransferAfterDeliveryStatus momoPayTransferAfterDeliveryStatus in merchantTransferNonSettleRequests)
                {
                    momoPayTransferAfterDeliveryStatus.HoldReason = 3;
                    momoPayTransferAfterDeliveryStatus.HoldRequestRefId = requestReferenceId;
                    MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(momoPayTransferAfterDeliveryStatus);
                }

                var transaction = TransactionDBHelper.GetTransaction(transactionId);
                MomoPayAccount momoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId.GetValueOrDefault());
                // The currency comes from the transaction. Its DecimalPlace scales the amount, and
                // its Describtion is sent as the currency.
                var amountCurrency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == transaction.CurrencyId);

                // The uncovered debt in minor units. For example, a debt of 15000 and a balance of
                // 4000 give 11000, which ConvertFromPiaster scales by DecimalPlace. The minor-unit
                // value is what the refund, callback and pending records store.
                long amountInPiaster = merchantDebt - merchantBalance;
                var amount = AmountConverter.ConvertFromPiaster(amountInPiaster, amountCurrency.DecimalPlace);

                var sendR2PReqMoMo = new SendR2PReqMoMo
                {
                    amount = amount.ToString(),
                    currency = amountCurrency?.Describtion,
                    externalId = requestReferenceId.ToString(),
                    payer = new Common.Message.IntegrationMessages.MOMOPay.Payer
                    {
                        partyIdType = "MSISDN",
                        partyId = momoPayAccount.MomoPayMobileNumber
                    },
                    payerMessage = $"Request to pay to merchant {merchant.MerchantName} with merchant ID {merchant.MerchantId} to settle amount {amount} with OVA"
                };

                // The cap is 128 characters, so a 150-character message keeps characters 0 to 127.
                // The note is copied after trimming, so both fields match.
                if (sendR2PReqMoMo.payerMessage.Length > 128)
                {
                    sendR2PReqMoMo.payerMessage = sendR2PReqMoMo.payerMessage.Substring(0, 128);
                }
                sendR2PReqMoMo.payeeNote = sendR2PReqMoMo.payerMessage;

                // The request is stored before SendMessage so that, if sending throws, the catch
                // can still log what was sent.
                ExternalRequest = JsonConvert.SerializeObject(sendR2PReqMoMo);
                ExternalResponseBase externalResponse = momoPayHostCommunicator.SendMessage(sendR2PReqMoMo, momoPayConfigurations);
                ExternalResponse = JsonConvert.SerializeObject(externalResponse);

                // A non-null reply must be a MOMOPayExternalRes; otherwise the explicit cast
                // throws, which lands in the catch.
                MOMOPayExternalRes momoPaySharedRes = null;
                if (externalResponse != null)
                {
                    momoPaySharedRes = (MOMOPayExternalRes)externalResponse;
                }

                var momoPayRefundTxnDetails = new MomoPayRefundTxnDetails
                {
                    Stage = (int)MobileStage.LogMomoPayMerchantToOVAUpdateTxnStatusAndDetails,
                    MerchantRefId = merchant.MerchantRefId,
                    TerminalNodeId = terminal.NodeId,
                    TransactionAmount = amountInPiaster,
                    DateTime = DateTime.Now,
                    TransactionId = transactionId,
                    Reason = "R2P Merchant to OVA",
                    MasterTransactionId = masterTransactionId,
                };

                // Only HTTP 202 Accepted passes. A missing reply or any other status saves the row
                // as Fail and throws into the catch.
                if (momoPaySharedRes == null || momoPaySharedRes.ResponseCode != HttpStatusCode.Accepted)
                {
                    momoPayRefundTxnDetails.Status = (int)MwStatus.Fail;
                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetails);
                    throw new SOLRANEXException(MwServerConstants.ErrorInReadingMessageFromServer);
                }

                // Success here means the request was accepted. The outcome is left to the callback
                // records created next.
                momoPayRefundTxnDetails.Status = (int)MwStatus.Success;
                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetails);

                //Save MomoPay Payment CallBack Request
                MomoPayCallBackRequest momoPayR2PMerchantToOVACallBackRequest = new MomoPayCallBackRequest
                {
                    IdGuid = requestReferenceId,
                    CallBackType = 17,
                    CallBackStatus = (int)MobileRequestStatus.New,
                    MerchantRefId = merchant.MerchantRefId,
                    TerminalNodeId = terminal.NodeId,
                    MobileNumber = momoPayAccount.MomoPayMobileNumber,
                    TransactionId = transactionId,
                    HostRefId = momoPayHostCommunicator.HostRefId,
                    TransactionAmount = amountInPiaster,
                    MomoPayApiPassword = momoPayHostCommunicator.APIUserPassword,
                    MomoPayApiUser = momoPayHostCommunicator.APIUserId,
                    MerchantBalance = merchantBalance,
                    MerchantDebt = merchantDebt,
                    MasterTransactionId = masterTransactionId,
                };

                // Holds the same reference, amount, balance, debt and host credentials as the
                // in-memory entry below. This row stores HostRefId, while the entry stores HostID.
                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(momoPayR2PMerchantToOVACallBackRequest);

                // Keyed by the reference GUID and due five minutes from now. TryAdd returns false
                // without replacing anything if the key already exists.
                MoMoPayCallBackManager.PendingRequests.TryAdd(requestReferenceId, new PendingRequest
                {
                    RunTime = DateTime.Now.AddMinutes(5),
                    CallBackType = 17,
                    CallBackStatus = (int)MobileRequestStatus.New,
                    MerchantRefId = merchant.MerchantRefId,
                    TerminalNodeId = terminal.NodeId,
                    MobileNumber = momoPayAccount.MomoPayMobileNumber,
                    TransactionId = transactionId,
                    HostId = momoPayHostCommunicator.HostID,
                    TransactionAmount = amountInPiaster,
                    MomoPayApiPassword = momoPayHostCommunicator.APIUserPassword,
                    MomoPayApiUser = momoPayHostCommunicator.APIUserId,
                    MerchantBalance = merchantBalance,
                    MerchantDebt = merchantDebt,
                    MasterTransactionId = masterTransactionId
                });

                // Each message is encrypted only when it is non-blank; otherwise null is logged.
                // The transaction id is logged as 0, and the node id becomes an int through its
                // string form.
                var internalRequest = !string.IsNullOrWhiteSpace(InternalRequest) ? RC5DataEncryption.EncryptData(InternalRequest) : null;
                var internalResponse = !string.IsNullOrWhiteSpace(InternalResponse) ? RC5DataEncryption.EncryptData(InternalResponse) : null;
                var externalRequest = !string.IsNullOrWhiteSpace(ExternalRequest) ? RC5DataEncryption.EncryptData(ExternalRequest) : null;
                var externalResponse1 = !string.IsNullOrWhiteSpace(ExternalResponse) ? RC5DataEncryption.EncryptData(ExternalResponse) : null;
                var trxId = (long)0;
                var queryMerchantRefId = (int?)merchant.MerchantRefId;
                var queryTerminalNodeId = (int?)int.Parse(terminal.NodeId.ToString());

                LogManager.LogCommunicationMessage(internalRequest, internalResponse, externalRequest, externalResponse1, trxId, queryTerminalNodeId,
                    queryMerchantRefId, null, null, 0, null, currCommunicationLogId, "MomoPayR2PMerchantToOVA",
                    null, null, null, null, null);
            }
            catch (Exception ex)
            {
                // Logs whatever messages were set before the failure, then logs the exception and
                // rethrows it.
                var internalRequest = !string.IsNullOrWhiteSpace(InternalRequest) ? RC5DataEncryption.EncryptData(InternalRequest) : null;
                var internalResponse = !string.IsNullOrWhiteSpace(InternalResponse) ? RC5DataEncryption.EncryptData(InternalResponse) : null;
                var externalRequest = !string.IsNullOrWhiteSpace(ExternalRequest) ? RC5DataEncryption.EncryptData(ExternalRequest) : null;
                var externalResponse1 = !string.IsNullOrWhiteSpace(ExternalResponse) ? RC5DataEncryption.EncryptData(ExternalResponse) : null;
                var trxId = (long)0;
                var queryMerchantRefId = (int?)merchant.MerchantRefId;
                var queryTerminalNodeId = (int?)int.Parse(terminal.NodeId.ToString());

                LogManager.LogCommunicationMessage(internalRequest, internalResponse, externalRequest, externalResponse1, trxId, queryTerminalNodeId,
                    queryMerchantRefId, null, null, 0, null, currCommunicationLogId, "MomoPayR2PMerchantToOVA",
                    null, null, null, null, null);
                LogManager.LogException(ex, currCommunicationLogId);
                throw ex;
            }
        }
    }
}
