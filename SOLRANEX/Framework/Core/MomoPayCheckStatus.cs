/*
 * Resolves one pending MoMo request to pay. Execute loads the call-back row under a process-wide
 * lock and asks MoMo for the status only while the row is still pending, so two concurrent checks
 * of the same reference cannot both settle it. Check turns the answer into an action code through
 * the host's message adapter, then approves, declines or reschedules the request; Paid applies an
 * approval. The reported result comes from the stored call-back status, so a request that has
 * already ended returns its old outcome without contacting MoMo again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BalanceManagement;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Common.Message.Framework.core;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Newtonsoft.Json;
using PayInterface.Models;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Utilities;
using TransactionType = Common.Constants.TransactionType;

namespace Framework.Core
{
    /// <summary>
    /// Checks at MoMo the result of a request to pay (RequestToPay, by its reference) and ends it. Paid: the order's
    /// transaction is approved with MoMo's financial transaction id, credited to the merchant's balance, and its shares
    /// (the sub merchants' of the order, else the merchant's own) are recorded for the transfers from the OVA
    /// (AddMomoPayMasterTransactions). Failed (MoMo answers 400, 404 or 500): the transaction is declined with MoMo's
    /// message. Still pending: checked again later. Run by the poller and by MomoPayCallBack.
    /// </summary>
    public class MomoPayCheckStatus : SOLRANEXOperationBase<MomoPayCheckStatusReq, MomoPayCheckStatusRes>
    {
        /// <summary>
        /// Delay before a request that is still pending is checked again.
        /// </summary>
        private const int RecheckSeconds = 10;
        /// <summary>
        /// Static, so checks from every instance queue on the same lock.
        /// </summary>
        private static readonly object checkLock = new object();

        protected override void Execute(MomoPayCheckStatusReq requestParameter, MomoPayCheckStatusRes responseParameter)
        {
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
            MomoPayCallBackRequest callBack;
            lock (checkLock)
            {
                callBack = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
                // Only RequestToPay rows are accepted. Any other type, or an unknown reference,
                // fails as TransactionNotFound.
                if (callBack == null || callBack.CallBackType != (int)MomoPayCallBackType.RequestToPay)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TransactionNotFound);
                }
                if (callBack.CallBackStatus == (int)MomoPayCallBackStatus.Pending)
                {
                    Check(callBack, responseParameter);
                }
            }

            // Read from the call-back after the lock, so it reflects either this check's outcome
            // or an earlier one.
            responseParameter.Success = callBack.CallBackStatus == (int)MomoPayCallBackStatus.Successful;
            responseParameter.ResponseStr = callBack.ResponseStr;
            // An earlier failure leaves Message empty, so it is rebuilt from the stored MoMo error
            // body.
            if (callBack.CallBackStatus == (int)MomoPayCallBackStatus.Failed && responseParameter.Message == null && callBack.ResponseStr != null)
            {
                responseParameter.Message = JsonConvert.DeserializeObject<ErrorResponseRes>(callBack.ResponseStr)?.message;
            }
            InternalResponse = JsonConvert.SerializeObject(responseParameter);
            long communicationLogId;
            // The log ties this check to the call-back's merchant, terminal and transaction.
            SaveCommunicationLogsAndExceptionLogs(new CommunicationLog
            {
                MerchantRefId = callBack.MerchantRefId,
                TerminalNodeId = (int?)callBack.TerminalNodeId,
                TransactionLogId = callBack.TransactionId
            }, out communicationLogId);
        }

        private void Check(MomoPayCallBackRequest callBack, MomoPayCheckStatusRes responseParameter)
        {
            // A host removed from the list since the request was made makes the check fail with
            // HostNotExist.
            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostRefId == callBack.HostRefId);
            if (host == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.HostNotExist);
            }
            MessageFormatId = (int)host.MessageFormat;
            MessageTypeId = (int)host.MessageType;
            // A PullPayment status query identified by the call-back's own id.
            var configurations = new MOMOPayConfigurations
            {
                TransactionType = MOMOPayConstants.MOMOPayTransactionType.PullPayment,
                RequestReferenceId = callBack.IdGuid.ToString()
            };
            ExternalRequest = JsonConvert.SerializeObject(configurations);
            var externalResponse = host.SendMessage(null, configurations) as MOMOPayExternalRes;
            ExternalResponse = JsonConvert.SerializeObject(externalResponse);
            responseParameter.ResponseCode = externalResponse?.ResponseCode;

            var hostResponse = new ExecuteTransactionRes();
            if (externalResponse != null)
            {
                // With no answer from MoMo, the adapter is skipped and the empty response is
                // judged as it stands.
                MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat).ConvertFromExternalResponse(externalResponse, hostResponse);
            }
            var transaction = TransactionDBHelper.GetTransaction(callBack.TransactionId.GetValueOrDefault());
            callBack.ResponseStr = externalResponse?.ResponseStr;
            // Only the success action code approves the request, and the retrieval reference
            // carries MoMo's financial transaction id into Paid.
            if (hostResponse.ActionCode == MiGSConstants.SuccessActionCode)
            {
                Paid(callBack, transaction, hostResponse.RetrievalRefNr);
                callBack.CallBackStatus = (int)MomoPayCallBackStatus.Successful;
            }
            else if (externalResponse != null && (externalResponse.ResponseCode == HttpStatusCode.BadRequest
                || externalResponse.ResponseCode == HttpStatusCode.NotFound || externalResponse.ResponseCode == HttpStatusCode.InternalServerError))
            {
                transaction.ResponseCode = (int)ResponseCode.Faild;
                TransactionDBHelper.SaveTransaction(transaction);
                callBack.CallBackStatus = (int)MomoPayCallBackStatus.Failed;
                responseParameter.Message = hostResponse.Message;
            }
            else
            {
                // The latest response body is saved before rescheduling. The return skips the
                // removal below, so the entry stays with its new RunTime.
                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBack);
                MoMoPayCallBackManager.ToReRunAgain(callBack.IdGuid, RecheckSeconds);
                return;
            }
            // Saved with its final status, then removed from memory so the poller stops checking
            // it.
            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBack);
            PendingRequest ended;
            MoMoPayCallBackManager.PendingRequests.TryRemove(callBack.IdGuid, out ended);
        }

        private static void Paid(MomoPayCallBackRequest callBack, Transaction transaction, string financialTransactionId)
        {
            decimal rrn;
            transaction.ResponseCode = (int)ResponseCode.Done;
            transaction.ExternalReceiptNo = financialTransactionId;
            // RRN is set only when the id parses as a number and is null otherwise, while
            // ExternalReceiptNo keeps the text either way.
            transaction.RRN = decimal.TryParse(financialTransactionId, out rrn) ? rrn : (decimal?)null;
            transaction.HostDate = DateTime.Now;
            TransactionDBHelper.SaveTransaction(transaction);

            var merchant = MerchantDBHelper.GetMerchant(callBack.MerchantRefId.GetValueOrDefault());
            var balanceRequest = new ValidateShadowBalanceReq
            {
                CurrencyId = transaction.CurrencyId,
                CurrentMerchant = merchant,
                TerminalId = transaction.TerminalId.ToString("0"),
                TrxnId = transaction.ID,
                TxnTypeId = (int)TransactionType.Sale,
                TxnAmount = callBack.TransactionAmount.ToString(),
                Transaction = transaction
            };
            // Both calls take the same request: the limit check runs first, then
            // ShadowBalanceSuccess.
            var shadowBalance = new ValidateShadowBalance();
            shadowBalance.ShadowBalanceCheckLimit(balanceRequest);
            shadowBalance.ShadowBalanceSuccess(balanceRequest);

            // A missing request body parses as an empty order, which has no sub-merchant data.
            var order = JsonConvert.DeserializeObject<RequestToPayReq>(callBack.RequestStr ?? "{}");
            var shares = string.IsNullOrWhiteSpace(order.MomoPaySubMerchantsDataStr) ? null
                : JsonConvert.DeserializeObject<MomoPaySubMerchantsData>(order.MomoPaySubMerchantsDataStr);
            // Without sub-merchant shares, the whole transaction amount goes to the merchant
            // itself. The amount is converted from piasters using the currency's decimal fraction.
            if (shares?.SubMerchantsData?.Any() != true)
            {
                shares = new MomoPaySubMerchantsData
                {
                    SubMerchantsData = new List<MomoPaySubMerchantData>
                    {
                        new MomoPaySubMerchantData { MerchantId = merchant.MerchantId.ToString("0"), TerminalId = transaction.TerminalId.ToString("0"),
                            Amount = AmountConverter.ConvertFromPiaster(transaction.Amount, CurrencyManagement.GetDecimalFraction(transaction.CurrencyId)) }
                    }
                };
            }
            // Runs with AllowAnonymous set and records the shares against the master transaction,
            // merchant, terminal node, currency and bank.
            new AddMomoPayMasterTransactions { AllowAnonymous = true }.ExecuteOperation(new AddMomoPayMasterTransactionsServiceReq
            {
                MasterTransactionId = transaction.ID,
                MerchantRefId = merchant.MerchantRefId,
                TerminalNodeId = transaction.TerminalNodeId.GetValueOrDefault(),
                CurrencyId = transaction.CurrencyId.GetValueOrDefault(),
                BankId = merchant.BankId.GetValueOrDefault(),
                MomoPaySubMerchantsData = shares
            });
        }
    }
}
