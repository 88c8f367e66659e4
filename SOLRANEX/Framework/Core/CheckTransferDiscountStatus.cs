/*
 * Confirms with the MoMo Pay host whether the transfer for a pending sale callback has completed.
 * Once it has, it marks the matching settlement-after-delivery record and its AMS transaction as
 * settled. ExecuteOperation loads the callback record by ReferenceId, finds the host communicator
 * whose HostRefId matches, sends a CheckTransferStatus request and parses the body as
 * GetTransferStatusRes. Anything short of HTTP 200 with status "SUCCESSFUL" either times the
 * callback out or queues it to be run again; success closes the callback. Each path that reaches
 * the host writes the serialized messages to the communication log, and the catch block logs them
 * too before rethrowing.
 */
using static Common.Constants.MOMOPayConstants;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Framework.Core
{
    /// <summary>
    /// The request type must expose ReferenceId, TransactionId and MerchantRefId, all read below;
    /// the response type only needs a parameterless constructor, because it is returned empty.
    /// </summary>
    public class CheckTransferDiscountStatus<T, R> : SOLRANEXOperationBase<T, R>
        where T : ChkTransferFromOVAToMerchantReq, new()
        where R : ChkTransferFromOVAToMerchantRes, new()
    {
        /// <summary>
        /// Id of the communication log entry: SaveCommunicationLogsAndExceptionLogs sets it on the
        /// failure path, and the success and exception paths pass its current value to LogManager.
        /// </summary>
        public long currCommunicationLogId;

        /// <summary>
        /// Every return hands back a new, unfilled R, so the outcome is recorded only in the
        /// callback record and the settlement and AMS tables.
        /// </summary>
        public override R ExecuteOperation(T requestParameter)
        {
            R response = new R();
            // Read before the try, so an exception thrown here propagates without the
            // communication logging done in the catch block.
            MomoPayCallBackRequest callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);

            try
            {
                // Only a sale callback still in Pending is checked. A missing, non-sale or already
                // resolved record falls through to the empty response with nothing logged, so a
                // rerun after success or timeout changes nothing.
                if (callBackRequest != null && callBackRequest.CallBackType == (int)MOMOPayTransactionType.Sale && callBackRequest.CallBackStatus == (int)CallBackStatusType.Pending)
                {
                    // log communication
                    InternalRequest = JsonConvert.SerializeObject(requestParameter);

                    // Uses the host that handled the original callback; if no host in the server's
                    // list matches HostRefId, the method returns the empty response without
                    // sending or logging anything.
                    HostsCommunicator hostsCommunicator = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);

                    if (hostsCommunicator != null)
                    {
                        //Get Merchants data from MOMOPay for check transfer
                        MOMOPayConfigurations momoPayConfigurations = new MOMOPayConfigurations()
                        {
                            TransactionType = MOMOPayTransactionType.CheckTransferStatus,
                            RequestReferenceId = requestParameter.ReferenceId.ToString()   // For callback reference id
                        };

                        // log communication
                        ExternalRequest = JsonConvert.SerializeObject(momoPayConfigurations);

                        // The first argument is null; the configuration object names the
                        // CheckTransferStatus operation and carries the reference id as a string.
                        ExternalResponseBase hostResponse = hostsCommunicator.SendMessage(null, momoPayConfigurations);

                        // log communication
                        ExternalResponse = JsonConvert.SerializeObject(hostResponse);

                        MOMOPayExternalRes externalResponse = null;
                        GetTransferStatusRes getStatusRes = null;
                        if (hostResponse != null)
                        {
                            // Explicit cast: a host response of any other type throws
                            // InvalidCastException, which lands in the catch block.
                            externalResponse = (MOMOPayExternalRes)hostResponse;

                            if (externalResponse != null && !string.IsNullOrWhiteSpace(externalResponse.ResponseStr))
                            {
                                // A body that is not valid JSON throws here and goes to the catch
                                // block rather than to the retry logic below.
                                getStatusRes = JsonConvert.DeserializeObject<GetTransferStatusRes>(externalResponse.ResponseStr);
                            }
                        }

                        // Success needs all of these: a response, a body, HTTP 200, a parsed body
                        // and a status of exactly "SUCCESSFUL" (case-sensitive). For example, HTTP
                        // 200 with status "PENDING" takes this branch.
                        if (hostResponse == null || externalResponse == null || externalResponse.ResponseStr == null || externalResponse.ResponseCode != HttpStatusCode.OK || getStatusRes == null || getStatusRes.status != "SUCCESSFUL")
                        {
                            // Both failure outcomes clear IsProcessing and store the host body, or
                            // null when there was no response.
                            callBackRequest.IsProcessing = false;
                            callBackRequest.ResponseStr = externalResponse?.ResponseStr;

                            //Check external invalid status to abandon check transfer status
                            if (externalResponse != null && (externalResponse.ResponseCode == HttpStatusCode.InternalServerError || externalResponse.ResponseCode == HttpStatusCode.BadRequest || externalResponse.ResponseCode == HttpStatusCode.NotFound))
                            {
                                //Change data state from pending to Timeout
                                callBackRequest.CallBackStatus = (int)CallBackStatusType.Timeout;
                                // HTTP 500, 400 and 404 are treated as final: the record becomes
                                // Timeout and its entry leaves PendingRequests, so this path does
                                // not queue it again.
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out PendingRequest pendingRequest);
                            }
                            else
                            {
                                // Any other failure, such as a null response, HTTP 503, or a
                                // non-SUCCESSFUL status under HTTP 200, keeps the record Pending
                                // and queues the same ReferenceId for another CheckTransferStatus
                                // run.
                                callBackRequest.CallBackStatus = (int)CallBackStatusType.Pending;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                //Add Check transfer service calling is still pending and sent it Check transfer dispatcher of jobrunner
                                MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, (int)MOMOPayTransactionType.CheckTransferStatus);
                            }

                            // log communication
                            InternalResponse = JsonConvert.SerializeObject(response);
                            // Logging on this path goes through FillCommunicationLogObj and
                            // SaveCommunicationLogsAndExceptionLogs, and the second call writes
                            // currCommunicationLogId through its out parameter.
                            CommunicationLog communicationLog = FillCommunicationLogObj(requestParameter);
                            SaveCommunicationLogsAndExceptionLogs(communicationLog, out currCommunicationLogId);

                            return response;
                        }

                        //Get MomoPay Discount record from DB
                        MomoPaySettelmentAfterDelivery discountRecord = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(requestParameter.TransactionId, requestParameter.MerchantRefId);
                        // The settlement-after-delivery row is found by the request's
                        // TransactionId and MerchantRefId, and it is marked settled before the AMS
                        // transaction it points to.
                        discountRecord.IsSettled = true;
                        MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(discountRecord);

                        //Set transaction isSettled flag to true
                        AMSTransactions discountTransaction = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(discountRecord.TransactionId.GetValueOrDefault());
                        // GetValueOrDefault above turns a null TransactionId into 0. The AMS row
                        // is saved only when IsSettled is not already true, so a repeat run does
                        // not write it again.
                        if (discountTransaction.IsSettled != true)    // a dublicated transaction is settled already
                        {
                            discountTransaction.IsSettled = true;
                            AMSTransactionsDBHelper.SaveAMSTransaction(discountTransaction);
                        }

                        // The callback is closed with status CallBackSuccess, the host body and
                        // the request's TransactionId, and then its entry is removed from
                        // PendingRequests.
                        callBackRequest.IsProcessing = false;
                        callBackRequest.CallBackStatus = (int)CallBackStatusType.CallBackSuccess;
                        callBackRequest.ResponseStr = externalResponse.ResponseStr;
                        callBackRequest.TransactionId = requestParameter.TransactionId;
                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                        // TryRemove returns false without error when the key is already gone.
                        MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out PendingRequest removedRequest);

                        // The empty response is serialized here so that it is what gets logged
                        // below.
                        InternalResponse = JsonConvert.SerializeObject(response);

                        // Log CommunicatLogAgent to udate communication log
                        string requestStr = string.IsNullOrWhiteSpace(InternalRequest) ? null : RC5DataEncryption.EncryptData(InternalRequest);
                        string responseStr = string.IsNullOrWhiteSpace(InternalResponse) ? null : RC5DataEncryption.EncryptData(InternalResponse);
                        string exRequestStr = string.IsNullOrWhiteSpace(ExternalRequest) ? null : RC5DataEncryption.EncryptData(ExternalRequest);
                        string exResponseStr = string.IsNullOrWhiteSpace(ExternalResponse) ? null : RC5DataEncryption.EncryptData(ExternalResponse);
                        // Each message above is RC5-encrypted, and null or whitespace-only ones
                        // are logged as null. The consumer amount is logged as 0, and
                        // currCommunicationLogId is passed as it stands because this path does not
                        // set it.
                        long consumerAmount = 0;
                        LogManager.LogCommunicationMessage(requestStr, responseStr, exRequestStr, exResponseStr, consumerAmount,
                            int.Parse(callBackRequest.TerminalNodeId.ToString()), callBackRequest.MerchantRefId, null, null, 0, null,
                            currCommunicationLogId, "CheckTransferDiscountStatus");
                    }

                }


                // This return is also reached when the callback is ineligible or no host matches.
                return response;
            }
            catch (Exception ex)
            {
                // Logs whatever messages were captured before the exception, and any that are
                // still empty are passed as null.
                string requestStr = string.IsNullOrWhiteSpace(InternalRequest) ? null : RC5DataEncryption.EncryptData(InternalRequest);
                string responseStr = string.IsNullOrWhiteSpace(InternalResponse) ? null : RC5DataEncryption.EncryptData(InternalResponse);
                string exRequestStr = string.IsNullOrWhiteSpace(ExternalRequest) ? null : RC5DataEncryption.EncryptData(ExternalRequest);
                string exResponseStr = string.IsNullOrWhiteSpace(ExternalResponse) ? null : RC5DataEncryption.EncryptData(ExternalResponse);
                long consumerAmount = 0;
                LogManager.LogCommunicationMessage(requestStr, responseStr, exRequestStr, exResponseStr, consumerAmount,
                    int.Parse(callBackRequest.TerminalNodeId.ToString()), callBackRequest.MerchantRefId, null, null, 0, null,
                    currCommunicationLogId, "CheckTransferDiscountStatus");

                // Log Exception
                LogManager.LogException(ex, currCommunicationLogId);
                // throw; rethrows the same exception with its original stack trace, after it has
                // been logged against currCommunicationLogId.
                throw;
            }
            
        }


    }
}
