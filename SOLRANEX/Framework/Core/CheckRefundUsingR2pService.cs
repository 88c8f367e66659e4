/*
 * Checks the R2P status of a pending MoMo Pay callback record and, once the host reports success,
 * starts the refund of the master transaction. ExecuteOperation validates the stored callback
 * request, queries the host, and then takes one of three routes: it marks the callback Failed and
 * notifies the merchant, keeps it Pending and schedules a re-run through MoMoPayCallBackManager,
 * or marks it Submitted and enqueues RefundConsumer as a Hangfire background job. RefundConsumer
 * picks the refund route from the host's message format and a per-bank configuration flag: a
 * direct MoMo transfer tracked by a new RefundStatus callback, MomoPayRefundService, or a Cube
 * refund. Request and response JSON go into the base class properties used for communication
 * logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// Non-generic entry point that fixes the request and response types to the CheckRefundUsingR2p
    /// messages.
    /// </summary>
    public class CheckRefundUsingR2pService : CheckRefundUsingR2pService<Common.Message.MoMoPayManagement.CheckRefundUsingR2pReq, Common.Message.MoMoPayManagement.CheckRefundUsingR2pRes> { }

    /// <summary>
    /// The new() constraints let ExecuteOperation build an empty R as its default result.
    /// </summary>
    public class CheckRefundUsingR2pService<T, R> : SOLRANEXOperationBase<T, R>
        where T : Common.Message.MoMoPayManagement.CheckRefundUsingR2pReq, new()
        where R : Common.Message.MoMoPayManagement.CheckRefundUsingR2pRes, new()
    {
        /// <summary>
        /// Receives the log id produced by SaveCommunicationLogsAndExceptionLogs through its out
        /// parameter.
        /// </summary>
        private long currCommunicationLogId;
        /// <summary>
        /// Failures are reported through the callback record's status and the logs rather than
        /// through the returned object, so callers get a default response on every early exit.
        /// </summary>
        public override R ExecuteOperation(T requestParameter)
        {
            // Returned unchanged on each early exit, so its Success keeps the default value unless
            // the not-successful branch sets it.
            R responseParameter = new R();
            try
            {
                // Captured first so the request is available to the exception log even if a later
                // step throws.
                InternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(requestParameter);
                //validate callBackRequest
                var callBackRequest = SOLRANEX.DBHelper.MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
                // Only a callback of type RetriveR2p that is still Pending is processed; a
                // missing, already-finished or other-type record ends the call without a host
                // query or a log entry.
                if (callBackRequest is null || callBackRequest.CallBackType != (int)Common.Constants.MomoPayCallBackType.RetriveR2p || callBackRequest.CallBackStatus != (int)Common.Constants.MomoPayCallBackStatus.Pending)
                {
                    return responseParameter;
                }
                // The host comes from the request's HostId, not from the master transaction.
                var host = MWServer.Instance.HostsFactory.GetHost(requestParameter.HostId);
                if (host is null)
                {
                    return responseParameter;

                }
                // GetValueOrDefault turns a null id into 0 before each lookup.
                var masterTransaction = SOLRANEX.DBHelper.TransactionDBHelper.GetTransaction(callBackRequest.MasterTransactionId.GetValueOrDefault());
                var merchant = SOLRANEX.DBHelper.MerchantDBHelper.GetMerchant((long)callBackRequest.MerchantRefId.GetValueOrDefault(), false);
                var terminal = SOLRANEX.DBHelper.TerminalDBHelper.GetTerminal(masterTransaction.TerminalNodeId.GetValueOrDefault());
                var currency = Framework.Manager.CacheManager.Instance.CurrencyList.FirstOrDefault(x => x.Id == masterTransaction.CurrencyId);
                // A status query only, so SendMessage gets no message body and the reference id
                // alone identifies the R2P.
                var additionalConfigurations = new SOLRANEX.HostsCommunicatorEngine.MOMOPayConfigurations()
                {
                    TransactionType = Common.Constants.MOMOPayConstants.MOMOPayTransactionType.RetrieveR2pTransactionInfo,
                    RequestReferenceId = requestParameter.ReferenceId.ToString(),
                };
                ExternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(additionalConfigurations);
                // The host's reply is expected to be a MOMOPayExternalRes whose ResponseStr holds
                // the JSON status document.
                var responseMessage = host.SendMessage(null, additionalConfigurations);

                ExternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseMessage);
                // check for external response base null, response code null, or success null/failed
                Common.Message.IntegrationMessages.MOMOPay.MOMOPayExternalRes res = null;
                Common.Message.IntegrationMessages.MOMOPay.GetR2PStatusRes data = null;
                if (responseMessage is not null)
                {
                    // An explicit cast, so a reply of another type throws InvalidCastException and
                    // lands in the catch block below.
                    res = (Common.Message.IntegrationMessages.MOMOPay.MOMOPayExternalRes)responseMessage;
                    if (res is not null && !string.IsNullOrWhiteSpace(res.ResponseStr))
                    {
                        // Deserialized only when there is text, so data stays null for an empty
                        // body.
                        data = Newtonsoft.Json.JsonConvert.DeserializeObject<Common.Message.IntegrationMessages.MOMOPay.GetR2PStatusRes>(res.ResponseStr);
                    }
                }
                // Anything short of HTTP 200 with status exactly "SUCCESSFUL" takes this branch;
                // for example, a 200 reply with status "PENDING" is neither success nor a final
                // failure and goes to the re-run path.
                if (responseMessage is null || res is null || string.IsNullOrWhiteSpace(res.ResponseStr) || res.ResponseCode != System.Net.HttpStatusCode.OK || data is null || data.status != "SUCCESSFUL")
                {
                    // The raw host text is kept on the record in both outcomes; it is null when
                    // the cast produced no object.
                    callBackRequest.ResponseStr = res?.ResponseStr;
                    callBackRequest.IsProcessing = false;
                    // Final failures are HTTP 500, 400 or 404, or HTTP 200 with status FAILED or
                    // REJECTED; all other outcomes, including no reply at all, are treated as
                    // retryable.
                    if (res is not null && (res.ResponseCode == System.Net.HttpStatusCode.InternalServerError
                        || (res.ResponseCode == System.Net.HttpStatusCode.BadRequest
                        || res.ResponseCode == System.Net.HttpStatusCode.NotFound)
                        || (res.ResponseCode == System.Net.HttpStatusCode.OK && data is not null && (data.status == "FAILED" || data.status == "REJECTED"))))
                    {
                        // Saved before the in-memory pending entry is dropped, so the database
                        // shows the final state even if later steps throw.
                        callBackRequest.CallBackStatus = (int)Common.Constants.MomoPayCallBackStatus.Failed;
                        // save in db as failed
                        SOLRANEX.DBHelper.MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                        // Removing the entry stops MoMoPayCallBackManager from checking this
                        // reference again.
                        MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out _);
                        // Merchants without a notify URL are only updated in the database.
                        if (!string.IsNullOrWhiteSpace(merchant.NotifyURL))
                        {
                            NotifyMerchant(callBackRequest, masterTransaction, merchant, terminal, currency, Common.Constants.MomoPayCallBackStatus.Failed);
                        }
                    }
                    else
                    {
                        // The record returns to Pending with IsProcessing cleared so the scheduled
                        // re-run passes the check at the top of this method again.
                        callBackRequest.CallBackStatus = (int)Common.Constants.MomoPayCallBackStatus.Pending;
                        SOLRANEX.DBHelper.MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                        // Reschedules the same reference id through MoMoPayCallBackManager with
                        // the value 10.
                        MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, 10);
                    }
                    // Success here means the status check was handled, not that the refund went
                    // through.
                    responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
                    InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);
                    return responseParameter;
                }

                // Submitted keeps a later run of this method from passing the Pending check, so
                // the refund is started once per callback.
                callBackRequest.IsProcessing = false;
                callBackRequest.CallBackStatus = (int)Common.Constants.MomoPayCallBackStatus.Submitted;
                callBackRequest.ResponseStr = res?.ResponseStr;
                SOLRANEX.DBHelper.MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                // Hangfire serializes callBackRequest into the job, so RefundConsumer works on a
                // copy as saved at this point.
                Hangfire.BackgroundJob.Enqueue(() => RefundConsumer(callBackRequest));
                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);
                // Logs are written here and in the catch block only; the early returns above leave
                // no communication log.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId, null);
            }
            catch (Exception ex)
            {
                // Exceptions are recorded for the log instead of being rethrown, so the caller
                // still receives a response object.
                ListExceptionDetails.Add(new ExceptionDetails(ex, null));
                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId, null);
            }
            // Reached after the Submitted path or an exception, returning the response without
            // further changes.
            return responseParameter;
        }

        /// <summary>
        /// Sends the merchant a refund notification for the callback's transaction amount.
        /// </summary>
        private static void NotifyMerchant(Common.DbPropertyLayer.MomoPayCallBackRequest callBackRequest,
                                           Common.DbPropertyLayer.TransactionData masterTransaction,
                                           Common.DbPropertyLayer.Merchant merchant, Common.DbPropertyLayer.Terminal terminal, Common.DbPropertyLayer.Currency currency, Common.Constants.MomoPayCallBackStatus momoPayCallBackStatus)
        {
            // Uses the merchant's own key after RC4 decryption when one is stored, otherwise the
            // shared terminal secret key constant.
            string secretKeyForInstantEncryption = !string.IsNullOrWhiteSpace(merchant.NotifySecretKey) ? SOLRANEX.Security.RC4DataEncryption.DecryptData(merchant.NotifySecretKey) : Common.Constants.MwServerConstants.TerminalSecretKey;
            // Both timestamps are the server's local time in yyyyMMddHHmmss form; Message carries
            // the passed status while Status is always set to Failed.
            SendNotificationToMerchant.NotifiyWithTrails(new Common.Message.IntegrationMessages.NotifyPaymentReq()
            {
                MerchantId = masterTransaction.MerchantId.GetValueOrDefault().ToString(),
                TerminalId = terminal.TerminalId.ToString(),
                DateTimeLocalTrxn = DateTime.Now.ToString("yyyyMMddHHmmss"),
                AuthorizationDateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                Message = momoPayCallBackStatus.ToString(),
                PaidThrough = Common.Constants.TransactionChannel.MwMOMOPay.ToString(),
                SystemReference = masterTransaction.ID.ToString(),
                NetworkReference = masterTransaction.ExternalReceiptNo,
                MerchantReference = masterTransaction.URN,
                Amount = SOLRANEX.Utilities.AmountConverter.ConvertFromPiaster(callBackRequest.TransactionAmount, currency.DecimalPlace).ToString(),
                Currency = masterTransaction.Currency.ToString(),
                PayerAccount = masterTransaction.Mobile,
                Status = Common.Constants.MomoPayCallBackStatus.Failed.ToString(),
                TxnType = SOLRANEX.Utilities.TransactionTypeLookup.Refund,
                SubMerchantId = merchant != null ? merchant.MerchantId.ToString("0") : null,
                SubTerminalId = terminal != null ? terminal.TerminalId.ToString("0") : null                
            }, merchant.NotifyURL, secretKeyForInstantEncryption, merchant.MerchantRefId, terminal.NodeId,true);
        }

        /// <summary>
        /// Public so Hangfire can invoke it as a background job; any exception it throws fails that
        /// job instead of reaching ExecuteOperation.
        /// </summary>
        public void RefundConsumer(Common.DbPropertyLayer.MomoPayCallBackRequest callBackRequest)
        {
           
            var masterTransaction = SOLRANEX.DBHelper.TransactionDBHelper.GetTransaction(callBackRequest.MasterTransactionId.GetValueOrDefault());
            // The host is matched by the master transaction's HostRefId among the loaded hosts.
            var host = MWServer.Instance.HostsFactory?.HostsList?.FirstOrDefault(s => s.HostRefId == masterTransaction.HostRefId);
            // The merchant comes from the cache, and its BankId selects the configuration value
            // read below.
            var merchant = Framework.Manager.CacheManager.Instance.MerchantList.FirstOrDefault(x => x.MerchantRefId == callBackRequest.MerchantRefId);
            //check if dmr support multiple accounts
            if (host.MessageFormat == Common.Constants.MessageFormat.MomoPayTransfer)
            {
                //try to convert r2p transfer to individual request
                 bool.TryParse(Framework.Manager.SysConfigurationManager.GetConfParameterValue(Common.Constants.ConfParameterConstants.EnableMomoRefundUsingR2p, merchant.BankId), out bool R2pRefundEnabled);
                // A missing or unparsable setting leaves TryParse with false, so the fallback
                // refund service is used.
                if (R2pRefundEnabled)
                {
                    // The new guid is both the host reference id of the transfer and the IdGuid of
                    // the callback record that tracks it.
                    var guid = Guid.NewGuid();
                    //do individual request 
                    var additionalConfigurations = new SOLRANEX.HostsCommunicatorEngine.MOMOPayConfigurations()
                    {
                        TransactionType = Common.Constants.MOMOPayConstants.MOMOPayTransactionType.Refund,
                        RequestReferenceId = guid.ToString(),
                    };
                    var currency = Framework.Manager.CacheManager.Instance.CurrencyList.FirstOrDefault(x => x.Id == masterTransaction.CurrencyId);
                    // Converted with the currency's DecimalPlace and then turned into text by
                    // AmountConverter.ToString for the transfer body.
                    var amount = SOLRANEX.Utilities.AmountConverter.ConvertFromPiaster(callBackRequest.TransactionAmount, currency.DecimalPlace);
                    var transferMessage = new Common.Message.IntegrationMessages.MOMOPay.TransferReq()
                    {
                        // status for r2p is INVALID_AMOUNT when sent a fraction. Therefore, we need to send amount as int
                        amount = SOLRANEX.Utilities.AmountConverter.ToString(amount),
                        currency = currency?.Describtion,
                        externalId = callBackRequest.TransactionId.ToString(),
                        payee = new Common.Message.IntegrationMessages.MOMOPay.Payer()
                        {
                            partyId = masterTransaction.Mobile,
                            partyIdType = "MSISDN"
                        },
                        payerMessage = $"Transfer for trx id {callBackRequest.TransactionId} with net amount {amount.ToString()}, URN {callBackRequest.MerchantReference}",
                    };
                    // The message is cut to its first 128 characters, so a 150-character text
                    // keeps only its start, and the payee note repeats it.
                    if (transferMessage.payerMessage.Length > 128) transferMessage.payerMessage = transferMessage.payerMessage.Substring(0, 128);
                    transferMessage.payeeNote = transferMessage.payerMessage;
                    // Stored in the Additional properties so the status query's request and
                    // response stay separate in the logs.
                    AdditionalExternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(transferMessage);
                    var responseMessage = host.SendMessage(transferMessage, additionalConfigurations);
                    AdditionalExternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseMessage);
                    // A missing reply or anything other than HTTP 202 Accepted fails the job
                    // before any tracking record is written.
                    if (responseMessage is null)
                        throw new Common.Exceptions.SOLRANEXBusinessException(Common.Constants.MwServerConstants.ErrorResponseCode);
                    var res = (Common.Message.IntegrationMessages.MOMOPay.MOMOPayExternalRes)responseMessage;
                    if (res is null || res.ResponseCode != System.Net.HttpStatusCode.Accepted)
                    {
                        throw new Common.Exceptions.SOLRANEXBusinessException(Common.Constants.MwServerConstants.ErrorResponseCode);
                    }
                    // Creates a new Pending RefundStatus callback keyed by the guid so the
                    // transfer outcome can be checked later.
                    SOLRANEX.DBHelper.MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(new Common.DbPropertyLayer.MomoPayCallBackRequest()
                    {
                        IdGuid = guid,
                        CallBackType = (int)Common.Constants.MomoPayCallBackType.RefundStatus,
                        CallBackStatus = (int)Common.Constants.MomoPayCallBackStatus.Pending,
                        MerchantRefId = callBackRequest.MerchantRefId,
                        RequestStr = ExternalRequest,
                        TerminalNodeId = callBackRequest.TerminalNodeId,
                        MobileNumber = masterTransaction.Mobile,
                        TransactionId = callBackRequest.TransactionId,
                        HostRefId = host.HostRefId,
                        TransactionAmount = callBackRequest.TransactionAmount,
                        MasterTransactionId = masterTransaction.ID,
                        MerchantReference = callBackRequest.MerchantReference
                    });
                    // Registers the same guid with MoMoPayCallBackManager; the first status check
                    // waits 5 minutes when ManualCheckStatus is false and 30 seconds otherwise.
                    MoMoPayCallBackManager.PendingRequests.TryAdd(guid,
                    new PendingRequest()
                    {
                        //wait period before initiating the status check
                        RunTime = host.ManualCheckStatus == false ? DateTime.Now.AddMinutes(5) : DateTime.Now.AddSeconds(30),
                        CallBackType = (int)Common.Constants.MomoPayCallBackType.RefundStatus,
                        CallBackStatus = (int)Common.Constants.MomoPayCallBackStatus.Pending,
                        MerchantRefId = masterTransaction.MerchantRefId,
                        TerminalNodeId = masterTransaction.TerminalNodeId.HasValue ? (long?)masterTransaction.TerminalNodeId : null,
                        MobileNumber = masterTransaction.Mobile,
                        TransactionId = callBackRequest.TransactionId,
                        HostId = host.HostID,
                        TransactionAmount = callBackRequest.TransactionAmount,
                        MasterTransactionId = masterTransaction.ID,
                        MerchantReference = callBackRequest.MerchantReference
                    });

                }
                else
                {
                    //Call MomoPayRefundService, for old dmrs which don't support multiple account refunding
                    var refundService = new Framework.Core.MomoPayRefundService();
                    // ReferenceForR2P links the refund to the originating callback through its
                    // IdGuid.
                    var refundServiceReq = new Common.Message.MoMoPayManagement.MomoPayRefundServiceReq()
                    {
                        MasterTransactionId = callBackRequest.MasterTransactionId,
                        TransactionId = callBackRequest.TransactionId.GetValueOrDefault(),
                        MerchantRefId = callBackRequest.MerchantRefId,
                        TerminalNodeId = callBackRequest.TerminalNodeId.GetValueOrDefault(),
                        TransactionAmount = callBackRequest.TransactionAmount,
                        ReferenceForR2P = callBackRequest.IdGuid
                    };
                    // The returned response is not inspected, so failures stay inside
                    // MomoPayRefundService.
                    refundService.ExecuteOperation(refundServiceReq);
                }
            }
            else // for DMR which does not support R2P
            {
                //Cube refund to be called here
                var terminal = SOLRANEX.DBHelper.TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(callBackRequest.MerchantRefId.GetValueOrDefault());
                // Uses the merchant's default terminal; long.Parse of the ToString values converts
                // the ids to long and throws on text that is not a whole number.
                var cubeRefundTransactionReq = new Common.Message.MoMoPayManagement.CubeRefundReq()
                {
                    TransactionAmount = callBackRequest.TransactionAmount,
                    MerchantId = long.Parse(merchant.MerchantId.ToString()),
                    TerminalId = long.Parse(terminal.TerminalId.ToString()),
                    TransactionId = callBackRequest.TransactionId,
                    MasterTransactionId = callBackRequest.MasterTransactionId
                };
                // Runs the Cube refund synchronously inside this background job.
                var response = new CubeRefundTransaction().ExecuteOperation(cubeRefundTransactionReq);
                // Any response other than Success with the MiGS success action code throws, which
                // marks the Hangfire job as failed.
                if (response is null || response.Success == false || response.ActionCode != Common.Constants.MiGSConstants.SuccessActionCode)
                {
                    throw new Common.Exceptions.SOLRANEXBusinessException(Common.Constants.MwServerConstants.ErrorInReadingMessageFromServer);
                }
            }
        }
    }
}
