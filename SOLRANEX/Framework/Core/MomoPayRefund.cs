/*
 * Sends a refund of a mobile-money payment back through the host that handled the original
 * (master) transaction. ExecuteOperation loads the master transaction and picks its host. It sums
 * the request amounts into a RefundReq and sends it. A 202 Accepted reply is recorded as pending
 * in three places: a callback row in the database, an in-memory entry in
 * MoMoPayCallBackManager.PendingRequests, and a pending refund-detail row. All three are tied
 * together by one new GUID. Any other reply writes a failed refund-detail row and throws. A
 * communication log is saved on every path, and exceptions are recorded and rethrown.
 */
using Common.DbPropertyLayer;
using Common.Message;
using Common.Constants;
using Common.Exceptions;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Utilities;
using System;
using System.Linq;
using Common.Message.MoMoPayManagement;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.IntegrationMessages;
using Newtonsoft.Json;

namespace Framework.Core
{
    public class MomoPayRefund<T, R> : SOLRANEXOperationBase<T, R>
        where T : MomoPayRefundServiceReq, new()
        where R : MomoPayRefundServiceRes, new()
    {
        /// <summary>
        /// Receives the out value of each SaveCommunicationLogsAndExceptionLogs call; every later
        /// save in the same run overwrites it.
        /// </summary>
        long currCommunicationLog;
        public override R ExecuteOperation(T requestParameter)
        {
            R response = new R();
            try
            {
                // Serialized first, so the incoming request is on hand for the log even if any
                // later step throws.
                InternalRequest = JsonConvert.SerializeObject(requestParameter);
                // A null MasterTransactionId becomes 0 here rather than failing at this point.
                Transaction masterTransaction = TransactionDBHelper.GetTransaction(requestParameter.MasterTransactionId.GetValueOrDefault());
                // The refund must go through the same host as the master transaction, so the host
                // is matched on its HostRefId. If no host matches, the whole send block is
                // skipped. The response then keeps its defaults and only the communication log is
                // written.
                var hostObj = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == masterTransaction.HostRefId);
                if (hostObj != null)
                {
                    MessageFormatId = (int)hostObj.MessageFormat;
                    MessageTypeId = (int)hostObj.MessageType;
                    // This GUID does several jobs: it is the RequestReferenceId sent to the host,
                    // the key of the callback row and of the pending entry, and the ReferenceId
                    // returned to the caller. It is what links the later asynchronous callback to
                    // this refund.
                    var guid = Guid.NewGuid();
                    var optinalFields = new MOMOPayConfigurations()
                    {
                        TransactionType = MOMOPayConstants.MOMOPayTransactionType.Refund,
                        RequestReferenceId = guid.ToString(),
                    };
                    int currencyDecimalFraction = CurrencyManagement.GetDecimalFraction(masterTransaction.CurrencyId);

                    // The refund amount is transaction + delivery + logistic fees + discount, with
                    // missing optional parts counted as zero. The commission amount is left out.
                    // For example, 1000 + 200 + (null → 0) + 50 gives 1250 in minor units before
                    // conversion with the currency's decimal fraction.
                    var amntTxn = AmountConverter.ConvertFromPiaster(requestParameter.TransactionAmount + requestParameter.TransactionDeliveryAmount.GetValueOrDefault() + requestParameter.TransactionLogisticFees.GetValueOrDefault() + requestParameter.TransactionDiscountAmount.GetValueOrDefault(), currencyDecimalFraction);
                    RefundReq mOMOPayRefundReq = new RefundReq()
                    {
                        amount = AmountConverter.ToString(amntTxn),
                        currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == masterTransaction.CurrencyId)?.Describtion,
                        externalId = requestParameter.TransactionId.ToString(),
                        payerMessage = string.Format("Refund for transaction id {0} with amount {1} and URN {2}", requestParameter.TransactionId, amntTxn.ToString(), masterTransaction.URN),
                        referenceIdToRefund = requestParameter.ReferenceForR2P.ToString()
                    };
                    // The payer message is cut to 128 characters. The payee note is copied only
                    // after the cut, so both fields keep the same limit.
                    if (mOMOPayRefundReq.payerMessage.Length > 128)
                        mOMOPayRefundReq.payerMessage = mOMOPayRefundReq.payerMessage.Substring(0, 128);

                    mOMOPayRefundReq.payeeNote = mOMOPayRefundReq.payerMessage; 

                    // Serialized before sending, so it can be logged and also stored as RequestStr
                    // on the callback row.
                    ExternalRequest = JsonConvert.SerializeObject(mOMOPayRefundReq);
                    var res = hostObj.SendMessage(mOMOPayRefundReq, optinalFields);
                    ExternalResponse = JsonConvert.SerializeObject(res);
                    // This is a direct cast. A reply of another type throws InvalidCastException
                    // and lands in the catch block, while a null reply stays null and fails the
                    // check below.
                    var mOMOPayRefundRes = (MOMOPayExternalRes)res;
                    // Only HTTP 202 Accepted counts as success. It means the host took the
                    // request; the refund itself is confirmed later through the callback flow.
                    if(res == null || mOMOPayRefundRes == null || mOMOPayRefundRes.ResponseCode != System.Net.HttpStatusCode.Accepted)
                    {
                        // Failure record with status Fail. The GUID is put in the reason so the
                        // row can be matched to the reference sent to the host.
                        var momoPayRefundTxnDetails = new MomoPayRefundTxnDetails
                        {
                            MasterTransactionId = requestParameter.MasterTransactionId,
                            TransactionId = requestParameter.TransactionId,
                            MerchantRefId = (long)requestParameter.MerchantRefId.GetValueOrDefault(),
                            TerminalNodeId = requestParameter.TerminalNodeId,
                            Stage = (byte)TransactionStage.Refund,
                            Status = (byte)TransactionStatus.Fail,
                            Reason = string.Format("Error occured while refund amount to consumer with refrence id {0}", guid),
                            DateTime = DateTime.Now,
                            TransactionAmount = requestParameter.TransactionAmount,
                            TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount,
                            TransactionLogisticFees = requestParameter.TransactionLogisticFees,
                            TransactionCommissionAmount = requestParameter.TransactionCommissionAmount,
                        };
                        MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetails);

                        response.Success = false;
                        response.ReferenceId = guid;
                        // Logs are saved before throwing. The throw then enters the catch block,
                        // which serializes InternalResponse, saves a second communication log and
                        // rethrows.
                        var communicationLog = FillCommunicationLogObj(requestParameter);
                        SaveCommunicationLogsAndExceptionLogs(communicationLog, out currCommunicationLog);
                        throw new SOLRANEXSystemException(string.Format(MwServerConstants.MomoPayRefundError));
                    }
                    // The callback row starts as Pending and carries the sent request JSON plus
                    // every amount. Null optional amounts are stored as zero.
                    MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(new MomoPayCallBackRequest
                    {
                        IdGuid = guid,
                        CallBackType = (byte)CallBackType.MomoTransactionRefund,
                        CallBackStatus = (byte)CallBackStatus.Pending,
                        MerchantRefId = requestParameter.MerchantRefId,
                        RequestStr = ExternalRequest,
                        TerminalNodeId = requestParameter.TerminalNodeId,
                        MobileNumber = masterTransaction.Mobile,
                        TransactionId = requestParameter.TransactionId,
                        HostRefId = hostObj.HostRefId,
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        TransactionAmount = requestParameter.TransactionAmount,
                        TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount.GetValueOrDefault(),
                        TransactionLogisticFees = requestParameter.TransactionLogisticFees.GetValueOrDefault(),
                        TransactionCommissionAmount = requestParameter.TransactionCommissionAmount.GetValueOrDefault(),
                        TransactionDiscountAmount = requestParameter.TransactionDiscountAmount.GetValueOrDefault(),
                    });
                    // Queued in memory under the same GUID. RunTime is 30 seconds ahead when the
                    // host has ManualCheckStatus set, and five minutes ahead otherwise. The result
                    // of TryAdd is not checked; a fresh GUID makes a key clash unlikely.
                    MoMoPayCallBackManager.PendingRequests.TryAdd(guid, new PendingRequest
                    {
                        RunTime = hostObj.ManualCheckStatus ? DateTime.Now.AddSeconds(30) : DateTime.Now.AddMinutes(5),
                        CallBackType = (byte)CallBackType.MomoTransactionRefund,
                        MobileNumber = masterTransaction.Mobile,
                        HostId = hostObj.HostID,
                        TransactionId = requestParameter.TransactionId,
                        MerchantRefId = requestParameter.MerchantRefId,
                        TerminalNodeId = requestParameter.TerminalNodeId,
                        TransactionAmount = requestParameter.TransactionAmount,
                        CallBackStatus = (byte)CallBackStatus.Pending,
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount.GetValueOrDefault(),
                        TransactionLogisticFees = requestParameter.TransactionLogisticFees.GetValueOrDefault(),
                        TransactionCommissionAmount = requestParameter.TransactionCommissionAmount.GetValueOrDefault(),
                        TransactionDiscountAmount = requestParameter.TransactionDiscountAmount.GetValueOrDefault(),
                    });
                    // Success-path counterpart of the failure record: same stage, but status
                    // Pending and no reason text.
                    var momoPayRefundTxnDetail = new MomoPayRefundTxnDetails
                    {
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        TransactionId = requestParameter.TransactionId,
                        MerchantRefId = (long)requestParameter.MerchantRefId.GetValueOrDefault(),
                        TerminalNodeId = requestParameter.TerminalNodeId,
                        Stage = (byte)TransactionStage.Refund,
                        Status = (byte)TransactionStatus.Pending,
                        DateTime = DateTime.Now,
                        TransactionAmount = requestParameter.TransactionAmount,
                        TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount.GetValueOrDefault(),
                        TransactionLogisticFees = requestParameter.TransactionLogisticFees.GetValueOrDefault(),
                        TransactionCommissionAmount = requestParameter.TransactionCommissionAmount.GetValueOrDefault()
                    };
                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(momoPayRefundTxnDetail);

                    // Success here means only that the host accepted the refund request, not that
                    // the money has moved.
                    response.Success = true;
                    response.ReferenceId = guid;
                }
                // Runs after both the accepted path and the no-host path; the failed path never
                // reaches it because it throws first.
                var communicationLog2 = FillCommunicationLogObj(requestParameter);
                SaveCommunicationLogsAndExceptionLogs(communicationLog2, out currCommunicationLog);
            }
            catch (Exception e)
            {
                // The exception is added to ListExceptionDetails and logged with the failed
                // response, then rethrown, so the caller never receives the response object.
                response.Success = false;
                ListExceptionDetails.Add(new ExceptionDetails(e));
                InternalResponse = JsonConvert.SerializeObject(response);
                var communicationLog1 = FillCommunicationLogObj(requestParameter);
                SaveCommunicationLogsAndExceptionLogs(communicationLog1, out currCommunicationLog);
                throw e;
            }

            return response;
        }
    }
}
