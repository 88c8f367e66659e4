/*
 * Settles a MoMo Pay commission transfer once the provider confirms it. The request's ReferenceId
 * locates a pending transfer-commission callback record, whose host is asked for the transfer
 * status. A response that is not a confirmed "SUCCESSFUL" marks the record failed on HTTP 500, 400
 * or 404, or keeps it pending and re-queues it otherwise. A success marks the due auto-settlement
 * row and the AMS transaction settled, writes a negated PayCommissions withdrawal entry and closes
 * the callback. Every exit, including exceptions, first saves the communication log built from the
 * request, response and host payloads.
 */
using System;
using System.Linq;
using System.Net;
using SOLRANEX.DBHelper;
using Common.Constants;
using Common.DbPropertyLayer;
using SOLRANEX.ISOEngine;
using Common.Exceptions;
using Common.Message;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Framework.Core;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.EntityDBHelper;
using Newtonsoft.Json;


namespace Framework.core
{
    public class CheckTransferAutoSettleCommission : CheckTransferAutoSettleCommission<CheckTransferAutoSettlementCommissionStatusReq, CheckTransferAutoSettlementCommissionStatusRes>
    {
    }

    public class CheckTransferAutoSettleCommission<T, R> : SOLRANEXOperationBase<T, R>
        where T : CheckTransferAutoSettlementCommissionStatusReq, new()
        where R : CheckTransferAutoSettlementCommissionStatusRes, new()
    {
        /// <summary>
        /// Receives the id of the communication log written on each exit; each save overwrites it.
        /// </summary>
        long currCommunicationLogId;
        public override R ExecuteOperation(T requestParameter)
        {
            var response = new R();

            try
            {               
                // Captured before any lookup so the log has the request even when no host is
                // reached.
                InternalRequest = JsonConvert.SerializeObject(requestParameter);

                var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
                // Missing records, other callback types or records no longer pending are left
                // untouched; the call then only logs and returns the empty response.
                if (callBackRequest != null && callBackRequest.CallBackType == (int)MOMOPayCallBackType.TransferCommission && callBackRequest.CallBackStatus == (int)MomoPayCallBackRequestType.Pending)
                {
                    // With no host matching the record's HostRefId, nothing is sent or changed and
                    // the record stays pending.
                    var hostObj = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);

                    if (hostObj != null)
                    {
                        // The host's message format and type go into the communication log.
                        MessageFormatId = (int)hostObj.MessageFormat;
                        MessageTypeId = (int)hostObj.MessageType;

                        var additionalConfigurations = new MOMOPayConfigurations {
                            TransactionType = MOMOPayConstants.MOMOPayTransactionType.GetTransferStatus,
                            RequestReferenceId = requestParameter.ReferenceId.ToString()
                        };

                        ExternalRequest = JsonConvert.SerializeObject(additionalConfigurations);
                        // Only the status query configuration is sent; no ISO message is passed.
                        var externalResponseBase = hostObj.SendMessage(null, additionalConfigurations);

                        MOMOPayExternalRes momoPayExternalResponse = null;
                        GetTransferStatusRes statusRes = null;

                        if (externalResponseBase != null)
                        {
                            // A host returning another response type throws here; the catch block
                            // logs it and rethrows.
                            momoPayExternalResponse = (MOMOPayExternalRes)externalResponseBase;
                            if (momoPayExternalResponse != null && !string.IsNullOrWhiteSpace(momoPayExternalResponse.ResponseStr))
                            {
                                statusRes = JsonConvert.DeserializeObject<GetTransferStatusRes>(momoPayExternalResponse.ResponseStr);
                            }
                        }
                        // Json.NET writes "null" when the body was missing or empty.
                        ExternalResponse = JsonConvert.SerializeObject(statusRes);

                        // Anything short of an OK HTTP code with a parsed body whose status is
                        // exactly "SUCCESSFUL" counts as not settled.
                        if (externalResponseBase == null || momoPayExternalResponse == null || momoPayExternalResponse.ResponseStr == null || momoPayExternalResponse.ResponseCode != HttpStatusCode.OK || statusRes == null || statusRes.status != "SUCCESSFUL")
                        {
                            callBackRequest.ResponseStr = momoPayExternalResponse?.ResponseStr;
                            callBackRequest.IsProcessing = false;

                            // Only 500, 400 and 404 end the callback as a failure and drop it from
                            // the in-memory pending map; other codes or no response keep it for
                            // another attempt.
                            if (momoPayExternalResponse != null && ((momoPayExternalResponse.ResponseCode == HttpStatusCode.InternalServerError) || (momoPayExternalResponse.ResponseCode == HttpStatusCode.BadRequest) || momoPayExternalResponse.ResponseCode == HttpStatusCode.NotFound))
                            {
                                callBackRequest.CallBackStatus = (int)MomoPayCallBackRequestType.Failure;

                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                PendingRequest pendingRequest;
                                MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out pendingRequest);
                            }
                            else
                            {
                                callBackRequest.CallBackStatus = (int)MomoPayCallBackRequestType.Pending;

                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, (int)MOMOPayCallBackType.Transfer);
                            }

                            // Nothing is settled on this path, so the returned response stays
                            // empty.
                            InternalResponse = JsonConvert.SerializeObject(response);

                            SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);

                            return response;
                        }

                        // Only the first auto-settlement row due as of now is marked; if none is
                        // due, the AMS entries below are still written.
                        var momoAutoSettelment = MomoPayAutoSettelmentTransactionsDbHelper.GetDueDateTransactions(DateTime.Now, requestParameter.TransactionId).FirstOrDefault();

                        if (momoAutoSettelment != null)
                        {
                            momoAutoSettelment.IsSettled = true;
                            MomoPayAutoSettelmentTransactionsDbHelper.SaveAutoSettelmentTransactions(momoAutoSettelment);
                        }

                        var amsTransaction = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(requestParameter.TransactionId);
                        // The transaction is assumed to exist; a null result would throw into the
                        // catch block.
                        amsTransaction.IsSettled = true;
                        AMSTransactionsDBHelper.SaveAMSTransaction(amsTransaction);

                        // Writes the payout as a mirror entry: an original Amount of 150 and
                        // NetAmount of 147 give -150 and -147, flagged as a settled withdrawal and
                        // carrying the provider's financialTransactionId.
                        AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
                        {
                            TxnId = amsTransaction.TxnId,
                            TransactionTypeId = (int)MOMOPayConstants.MOMOPayTransactionTypes.PayCommissions,
                            Amount = amsTransaction.Amount * -1,
                            CRDRType = 0,
                            MDRCalcValue = 0,
                            ConvFees = 0,
                            Tips = 0,
                            AcqFees = 0,
                            NetAmount = amsTransaction.NetAmount * -1,
                            CreateDateTime = DateTime.Now,
                            UpdateDateTime = DateTime.Now,
                            ConsumerAmount = 0,
                            MerchantRefID = amsTransaction.MerchantRefID,
                            IsSettled = true,
                            IsWithdrawal = true,
                            IsSuspect = false,
                            ExternalReferenceId = statusRes != null ? statusRes.financialTransactionId:null
                        });

                        // Cleared last so the callback shows success only after both AMS writes
                        // are saved.
                        callBackRequest.IsProcessing = false;
                        callBackRequest.CallBackStatus = (int)MomoPayCallBackRequestType.Success;
                        callBackRequest.ResponseStr = momoPayExternalResponse?.ResponseStr;
                        callBackRequest.TransactionId = requestParameter.TransactionId;
                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                        PendingRequest pendingRequestRes;
                        MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out pendingRequestRes);
                    }
                }
                // Reached after success or after the record or host checks skip all work.
                InternalResponse = JsonConvert.SerializeObject(response);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);
                return response;
            }
            catch (Exception ex)
            {
                // The response is still the empty instance; the exception is logged before being
                // rethrown with its stack intact.
                InternalResponse = JsonConvert.SerializeObject(response);
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLogId);
                throw;
            }

        }
    }
}
