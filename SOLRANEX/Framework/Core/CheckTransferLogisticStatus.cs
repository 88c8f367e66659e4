/*
 * Confirms with the MoMo Pay host whether the transfer for a pending logistics callback has
 * completed. On success it settles the logistics record, books a withdrawal for the transferred
 * amount, and settles the master commission transaction once the related sub-merchant rows are all
 * settled. ExecuteOperation first runs the eligibility check, host lookup and CheckTransferStatus
 * request. Hard HTTP errors time the callback out, and any other failure queues it to run again.
 * After settling, it gathers the non-refund settlement rows that share the record's
 * MasterTransactionId and, depending on the commission account's AllowTransferCommissionAmount
 * flag, may leave the master commission row out of the check. The callback is then closed and the
 * exchange is logged in encrypted form.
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
using System.Linq;
using System.Net;

namespace Framework.Core
{
    /// <summary>
    /// Fixes the generic operation to CheckTransferLogisticReq and CheckTransferLogisticRes so
    /// callers have a concrete type.
    /// </summary>
    public class CheckTransferLogisticStatus : CheckTransferLogisticStatus<CheckTransferLogisticReq, CheckTransferLogisticRes>
    {

    }


    /// <summary>
    /// The request type must expose ReferenceId, TransactionId, MerchantRefId and
    /// TransactionAmount, all of which are read below.
    /// </summary>
    public class CheckTransferLogisticStatus<T, R> : SOLRANEXOperationBase<T, R>
        where T : CheckTransferLogisticReq, new()
        where R : CheckTransferLogisticRes, new()
    {
        /// <summary>
        /// Transaction type id written on both withdrawal rows this operation creates.
        /// </summary>
        private const int WithdrawalTransactionTypeId = 999;

        /// <summary>
        /// Set through the out parameter on the failure path; the success and exception paths pass
        /// its current value to LogManager.
        /// </summary>
        public long currCommunicationLogId;

        /// <summary>
        /// Every return hands back a new, unfilled R, so the results are recorded only in the
        /// callback record and the AMS and settlement tables.
        /// </summary>
        public override R ExecuteOperation(T requestParameter)
        {
            R response = new R();
            // Fetched before the try, so a failure here is not logged by the catch block.
            MomoPayCallBackRequest callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);

            try
            {
                // Only Logistics callbacks still in Pending go further; any other record returns
                // the empty response unlogged, so a rerun after success or timeout changes
                // nothing.
                if (callBackRequest != null && callBackRequest.CallBackType == (int)MOMOPayTransactionType.Logistics && callBackRequest.CallBackStatus == (int)CallBackStatusType.Pending)
                {
                    // log communication
                    InternalRequest = JsonConvert.SerializeObject(requestParameter);

                    // If no host matches the callback's HostRefId, nothing is sent or logged.
                    HostsCommunicator hostsCommunicator = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);

                    if (hostsCommunicator != null)
                    {
                        //Get Merchants data from MOMOPay for check transfer
                        MOMOPayConfigurations momoPayConfigurations = new MOMOPayConfigurations()
                        {
                            TransactionType = MOMOPayTransactionType.CheckTransferStatus,
                            RequestReferenceId = requestParameter.ReferenceId.ToString()   // for callback reference id
                        };

                        // log communication
                        ExternalRequest = JsonConvert.SerializeObject(momoPayConfigurations);

                        // The first argument is null; the configuration names CheckTransferStatus
                        // and passes ReferenceId as a string.
                        ExternalResponseBase hostResponse = hostsCommunicator.SendMessage(null, momoPayConfigurations);

                        // log communication
                        ExternalResponse = JsonConvert.SerializeObject(hostResponse);

                        MOMOPayExternalRes externalResponse = null;
                        GetTransferStatusRes getStatusRes = null;
                        if (hostResponse != null)
                        {
                            // A host response of any other type throws InvalidCastException into
                            // the catch block.
                            externalResponse = (MOMOPayExternalRes)hostResponse;

                            if (externalResponse != null && !string.IsNullOrWhiteSpace(externalResponse.ResponseStr))
                            {
                                // A body that is not valid JSON throws here, and the catch logs
                                // and rethrows it, bypassing the retry logic.
                                getStatusRes = JsonConvert.DeserializeObject<GetTransferStatusRes>(externalResponse.ResponseStr);
                            }
                        }

                        // Success needs a response, a body, HTTP 200, a parsed body and a status
                        // of exactly "SUCCESSFUL". As a result, getStatusRes is never null in the
                        // settlement code below.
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
                                // HTTP 500, 400 or 404 ends the check: the record becomes Timeout
                                // and leaves PendingRequests.
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out PendingRequest pendingRequest);
                            }
                            else
                            {
                                // Any other failure, such as a null response, HTTP 503, or a
                                // "PENDING" status under HTTP 200, keeps the record Pending and
                                // queues the ReferenceId for another CheckTransferStatus run.
                                callBackRequest.CallBackStatus = (int)CallBackStatusType.Pending;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                                //Add Check transfer service calling is still pending and sent it Check transfer dispatcher of jobrunner
                                MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, (int)MOMOPayTransactionType.CheckTransferStatus);
                            }

                            // log communication
                            InternalResponse = JsonConvert.SerializeObject(response);
                            // The second call below sets currCommunicationLogId through its out
                            // parameter.
                            CommunicationLog communicationLog = FillCommunicationLogObj(requestParameter);
                            SaveCommunicationLogsAndExceptionLogs(communicationLog, out currCommunicationLogId);

                            // None of the settlement steps below run on this path.
                            return response;
                        }

                        //Get MomoPay logistic record from DB
                        MomoPaySettelmentAfterDelivery logisticRecord = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(requestParameter.TransactionId, requestParameter.MerchantRefId);
                        // Found by the request's TransactionId and MerchantRefId. It is saved as
                        // settled before the sibling rows are read, so if it is among them it
                        // already counts as settled.
                        logisticRecord.IsSettled = true;
                        MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(logisticRecord);

                        //Set transaction isSettled flag to true
                        AMSTransactions logisticTransaction = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(logisticRecord.TransactionId.GetValueOrDefault());
                        // A null TransactionId becomes 0 through GetValueOrDefault. The AMS row is
                        // written only when it is not already settled.
                        if (logisticTransaction.IsSettled != true)    // a dublicated transaction is settled already
                        {
                            logisticTransaction.IsSettled = true;
                            AMSTransactionsDBHelper.SaveAMSTransaction(logisticTransaction);
                        }

                        // Add logistic withdrawal to master ams account
                        AMSTransactions withdrawalAmsTransaction = new AMSTransactions()
                        {
                            TxnId = logisticTransaction.TxnId,
                            TransactionTypeId = WithdrawalTransactionTypeId,
                            Amount = decimal.MinusOne * decimal.Parse( requestParameter.TransactionAmount.ToString()),
                            CRDRType = 0,
                            MDRCalcValue = 0,
                            ConvFees = 0,
                            Tips = 0,
                            AcqFees = 0,
                            NetAmount = decimal.Parse(requestParameter.TransactionAmount.ToString()) *decimal.MinusOne,
                            CreateDateTime = DateTime.Now,
                            UpdateDateTime = DateTime.Now,
                            ConsumerAmount = 0,
                            MerchantRefID = logisticTransaction.MerchantRefID,
                            IsSettled = true,
                            IsWithdrawal = true,
                            IsSuspect = false,
                            ExternalReferenceId = getStatusRes?.financialTransactionId
                        };
                        // The withdrawal row reuses the logistics transaction's TxnId and
                        // MerchantRefID, sets Amount and NetAmount to the negated request amount
                        // (converted through its string form), and keeps the host's
                        // financialTransactionId. For a TransactionAmount of 150, both become
                        // -150.
                        AMSTransactionsDBHelper.SaveAMSTransaction(withdrawalAmsTransaction);

                        // Get all customer complement discount sub merchant commission transactions
                        var moMoPaySettelmentAfterDeliveries= MomoPaySettelmentAfterDeliveryDbHelper.GetAllMasterTransactionSubMerchantsData(logisticRecord.MasterTransactionId).Where(x => x.IsRefund == false);

                        // get master sub merchant transaction 
                        MomoPaySettelmentAfterDelivery momoPaySettelmentAfterDeliveryMasterTxn = moMoPaySettelmentAfterDeliveries.FirstOrDefault(x => x.CommissionOriginalId != null && x.MasterTransactionId == logisticRecord.MasterTransactionId);

                        // The sibling rows are the non-refund settlement rows for the same
                        // MasterTransactionId, and the master row is the first of them with a
                        // CommissionOriginalId. Both filters are lazy LINQ and run when
                        // FirstOrDefault and Any enumerate them. Without a master row, every
                        // sibling takes part in the settled check.
                        if (momoPaySettelmentAfterDeliveryMasterTxn != null)
                        {
                            /// get commission account from OVA/AMS 
                            long? commissionBankId = hostsCommunicator.BankId;
                            // The commission account is reached from the host's BankId, through
                            // the bank's commission merchant and its MomoPayAccountId; each null
                            // id defaults to 0.
                            long? commSubMerchantRefId = MerchantDBHelper.GetBankCommissionMerchant(commissionBankId.GetValueOrDefault()).MomoPayAccountId;
                            // When this account has AllowTransferCommissionAmount set to false,
                            // the row whose Id equals the master row's CommissionOriginalId is
                            // dropped from the check, so that row's unsettled state does not hold
                            // back the master commission settlement.
                            MomoPayAccount commMomoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(commSubMerchantRefId.GetValueOrDefault());
                            //check if transfer of commission account is not allowed
                            if (commMomoPayAccount.AllowTransferCommissionAmount == false)
                            {
                                //get all refund records except master transaction record because it should not be transferred before main transaction is processed 
                                moMoPaySettelmentAfterDeliveries = moMoPaySettelmentAfterDeliveries.Where(x => x.Id != momoPaySettelmentAfterDeliveryMasterTxn.CommissionOriginalId.GetValueOrDefault());
                            }

                        }

                        //check that all customer sub merchant commission transactions are transferred so commission master trans will be transferred
                        bool isAllSubMerchantCommSettled = !moMoPaySettelmentAfterDeliveries.Any(x => x.IsSettled == false);

                        //Get current user commission transaction log record
                        AMSTransactions ovaCommissionTransaction = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(logisticRecord.MasterTransactionId);
                        // The master commission transaction is the AMS row whose TxnId is the
                        // MasterTransactionId. It is settled only while it is still unsettled and
                        // no remaining sibling has IsSettled false, and an empty sibling set
                        // counts as all settled. Example: with three siblings of which one is
                        // unsettled, it is left untouched on this run.
                        if (ovaCommissionTransaction.IsSettled == false)
                        {
                            if (isAllSubMerchantCommSettled)
                            {
                                //Mark current user commission transaction record to settled in ams
                                ovaCommissionTransaction.IsSettled = true;
                                AMSTransactionsDBHelper.SaveAMSTransaction(ovaCommissionTransaction);

                                // The matching withdrawal, under the same TxnId, negates the
                                // commission row's Amount and NetAmount, so 20 becomes -20. Unlike
                                // the first withdrawal, it carries no ExternalReferenceId.
                                AMSTransactions commissionSettlementTransaction = new AMSTransactions()
                                {
                                    TxnId = logisticRecord.MasterTransactionId,
                                    TransactionTypeId = WithdrawalTransactionTypeId,
                                    Amount = ovaCommissionTransaction.Amount * (-1),
                                    CRDRType = 0,
                                    MDRCalcValue = 0,
                                    ConvFees = 0,
                                    Tips = 0,
                                    AcqFees = 0,
                                    NetAmount = ovaCommissionTransaction.NetAmount * (-1),
                                    CreateDateTime = DateTime.Now,
                                    UpdateDateTime = DateTime.Now,
                                    ConsumerAmount = 0,
                                    MerchantRefID = ovaCommissionTransaction?.MerchantRefID,
                                    IsSettled = true,
                                    IsWithdrawal = true,
                                    IsSuspect = false
                                };
                                AMSTransactionsDBHelper.SaveAMSTransaction(commissionSettlementTransaction);
                            }

                        }


                        // The callback is closed as CallBackSuccess with the host body and the
                        // request's TransactionId, and then it is dropped from PendingRequests.
                        callBackRequest.IsProcessing = false;
                        callBackRequest.CallBackStatus = (int)CallBackStatusType.CallBackSuccess;
                        callBackRequest.ResponseStr = externalResponse.ResponseStr;
                        callBackRequest.TransactionId = requestParameter.TransactionId;
                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                        MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out PendingRequest removedRequest);

                        // The serialized empty response is what gets logged below.
                        InternalResponse = JsonConvert.SerializeObject(response);

                        // Log CommunicatLogAgent to udate communication log
                        string requestStr = string.IsNullOrWhiteSpace(InternalRequest) ? null : RC5DataEncryption.EncryptData(InternalRequest);
                        string responseStr = string.IsNullOrWhiteSpace(InternalResponse) ? null : RC5DataEncryption.EncryptData(InternalResponse);
                        string exRequestStr = string.IsNullOrWhiteSpace(ExternalRequest) ? null : RC5DataEncryption.EncryptData(ExternalRequest);
                        string exResponseStr = string.IsNullOrWhiteSpace(ExternalResponse) ? null : RC5DataEncryption.EncryptData(ExternalResponse);
                        long consumerAmount = 0;
                        // Each message is RC5-encrypted, and null or whitespace-only ones are
                        // logged as null. The consumer amount is logged as 0, and
                        // currCommunicationLogId is passed as it stands because this path does not
                        // set it.
                        LogManager.LogCommunicationMessage(requestStr, responseStr, exRequestStr, exResponseStr, consumerAmount,
                            int.Parse(callBackRequest.TerminalNodeId.ToString()), callBackRequest.MerchantRefId, null, null, 0, null,
                            currCommunicationLogId, "CheckTransferLogisticStatus");
                    }

                }


                // This return is also reached, with the empty response, when the callback is
                // ineligible or no host matches.
                return response;
            }
            catch (Exception ex)
            {
                // Logs whatever messages were captured before the exception, and any that are
                // still unset become null.
                string requestStr = string.IsNullOrWhiteSpace(InternalRequest) ? null : RC5DataEncryption.EncryptData(InternalRequest);
                string responseStr = string.IsNullOrWhiteSpace(InternalResponse) ? null : RC5DataEncryption.EncryptData(InternalResponse);
                string exRequestStr = string.IsNullOrWhiteSpace(ExternalRequest) ? null : RC5DataEncryption.EncryptData(ExternalRequest);
                string exResponseStr = string.IsNullOrWhiteSpace(ExternalResponse) ? null : RC5DataEncryption.EncryptData(ExternalResponse);
                long consumerAmount = 0;
                LogManager.LogCommunicationMessage(requestStr, responseStr, exRequestStr, exResponseStr, consumerAmount,
                    int.Parse(callBackRequest.TerminalNodeId.ToString()), callBackRequest.MerchantRefId, null, null, 0, null,
                    currCommunicationLogId, "CheckTransferLogisticStatus");

                // Log Exception
                LogManager.LogException(ex, currCommunicationLogId);
                // Rethrows the original exception, with its stack trace intact, after it has been
                // logged.
                throw;
            }

        }


    }
}
