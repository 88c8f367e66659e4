/*
 * Runs one payment request end to end. It validates the request and amount, resolves TxnTypeId,
 * then picks a host and calls it through HostCallExecute. The host comes from the request's
 * HostID, a retry on the MiGS host, or the bank configuration: a domestic route, a route table or
 * an ordered host list. The message type then decides the outcome: 0400/0800 only serialize the
 * response, and 0500 handles settlement and the terminal batch. A loggable transaction is stored,
 * its shadow balance updated and notifications queued, while a duplicate replays the cached
 * transaction. Instance fields such as transactionMerchant, currCommunicationLog, braroNiaRefNo
 * and isShadowUpdated link these steps to the catch block, which logs every exception and stores a
 * failed transaction for business exceptions.
 */
using Common.Constants;
using Common.Constants.Resources;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.Framework.core;
using Framework.Manager;
using Hangfire;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Framework.Core
{
    public partial class ExecuteTransaction<T, R> : CubeOperationBase<T, R>
        where T : ExecuteTransactionReq, new()
        where R : ExecuteTransactionRes, new()
    {
        /// <summary>
        /// Returns nothing: results go into responseParameter and into instance fields such as
        /// InternalResponse, braroNiaRefNo and currCommunicationLog, which later steps and the
        /// catch block read.
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // A rejected request makes no host call; any exception raised here goes straight
                // to the catch block below.
                if (!isRequestValid)
                {
                    ThrowExceptionForInvalidRequest();
                }

                // Amount validation comes before batch checks and routing, so any exception it
                // raises leaves no host called.
                ValidateTransactionAmount(requestParameter);

                // The same isAutoBatch flag later decides whether a settlement uploads or closes
                // the terminal batch.
                if (isAutoBatch)
                {
                    CheckTransactionBatch(requestParameter, responseParameter);
                }
                if (requestParameter.IsSaveCard && AllowAnonymous && requestParameter.IsWebRequest) //Tokenization with payment anonymous
                {
                    // TokenizationAccount set here is read again after a successful payment to
                    // decide whether a card token is created.
                    SetTokenizationAccount();
                }

                // Stays empty unless a host call returns a receipt token; the Benefit and
                // duplicate paths never fill it.
                string receiptToken = string.Empty;

                CheckStatusForOrderOrInvoiceStatus(requestParameter);

                // Both codes are parsed with int.Parse, so a non-numeric code throws a
                // FormatException; that is not a business exception, so the catch block stores no
                // failed transaction. A null isOfflinePinValid counts as false. TxnTypeId is
                // passed on to Notify later.
                TxnTypeId = (int)CacheManager.Instance.WrapTransactionLookup(int.Parse(requestParameter.MessageTypeID), int.Parse(requestParameter.ProcessingCode), requestParameter.isOfflinePinValid ?? false, null);

                //Call Hosts
                if (requestParameter.HostID == BenefitConstants.BenefitHostId)
                {
                    // The Benefit host gets no host call: the request's values are copied into the
                    // response. isShadowUpdated is set so that the catch block still applies a
                    // shadow success when the action code is a success.
                    responseParameter.HostID = requestParameter.HostID;
                    responseParameter.ActionCode = requestParameter.ActionCode;
                    responseParameter.TransactionNo = requestParameter.BenefitPaymentId;
                    ExtraInformation = requestParameter.ExtraInformation;
                    invoiceReference3 = requestParameter.BenefitPaymentId;
                    isShadowUpdated = true;
                }
                else if (requestParameter.HostID > 0)
                {
                    // A positive HostID means the caller chose the host, so it is called directly
                    // with the current communication log and bank.
                    receiptToken = HostCallExecute(requestParameter, responseParameter, currCommunicationLog, bankId);

                    if (responseParameter.ChallengeRequired)
                    {
                        /*challenge bank*/
                        //This response is to ignore response got from host
                        //"00" to make pos not void the transaction.
                        responseParameter.ActionCode = "00";
                        // The return skips storing the transaction and the final
                        // SaveCommunicationLogsAndExceptionLogs call, so a challenged transaction
                        // leaves only its shadow balance failure.
                        ShadowBalanceFail(requestParameter, transactionMerchant.MerchantRefId);
                        return;
                    }

                    // A failed route gets one retry, only for a 0200 request with processing code
                    // 000000 whose configured host has IsMiGSEnabled set.
                    if (responseParameter.RoutingResult == RoutingResult.Failure)
                    {
                        var host = (HostsCommunicator)MWServer.Instance.HostsFactory.GetHost(requestParameter.HostID); //Configured Host
                        if (host != null && host.IsMiGSEnabled && requestParameter.MessageTypeID == MessageTypeConstants.MT0200 && requestParameter.ProcessingCode == ProcessingCodeConstants.PC000000)
                        {
                            // RoutingResult is reset to None so that the failure check after
                            // routing reflects only the retry. LogInternalRequest gives the retry
                            // its own currCommunicationLog.
                            requestParameter.HostID = MWServer.Instance.MiGSHostId;
                            responseParameter.RoutingResult = Common.Constants.RoutingResult.None;
                            LogInternalRequest(requestParameter, out currCommunicationLog);
                            receiptToken = HostCallExecute(requestParameter, responseParameter, currCommunicationLog, bankId);

                            if (responseParameter.ChallengeRequired)
                            {
                                /*challenge bank*/
                                //This response is to ignore response got from host
                                //"00" to make pos not void the transaction.
                                responseParameter.ActionCode = "00";
                                ShadowBalanceFail(requestParameter, transactionMerchant.MerchantRefId);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // With no host given, the bank decides. A null bankId becomes 0 through
                    // GetValueOrDefault, and a missing configuration ends in the RequestError
                    // system exception further down.
                    BankCommunicator bank = MWServer.Instance.BankFactory.GetBank(bankId);
                    bool processed = false;
                    var bankConfig = CacheManager.Instance.GetBankConfiguration(bankId.GetValueOrDefault());

                    if (bankConfig != null)
                    {
                        // This may set HostID from the original transaction; the routing steps
                        // below run only when it is still 0.
                        UpdateHostIdByOriginalTrxn(requestParameter, bankConfig);
                        if (requestParameter.HostID == 0)
                        {
                            // The domestic route needs both the bank flag and the merchant channel
                            // flag. If the chosen domestic host is not registered in the factory,
                            // HostID stays 0 and the request falls to the host-order branch.
                            if (bankConfig.DomesticRoute && merchantChannel.IsDomesticRoute)
                            {
                                // Lower-casing IsLibya means "True" and "TRUE" also select the
                                // DRAVOLIN host, but only in the UAT environment.
                                if (SOLRANEX_App_GlobalResources.EnvironmentName == EnvironmentName.UAT.ToString() && SOLRANEX_App_GlobalResources.IsLibya.ToLower() == "true")
                                {
                                    if (MWServer.Instance.HostsFactory.GetHost(DRAVOLINConstants.DRAVOLINHostId) != null)
                                    {
                                        requestParameter.HostID = DRAVOLINConstants.DRAVOLINHostId;
                                    }
                                }
                                else
                                {
                                    if (MWServer.Instance.HostsFactory.GetHost(NPSConstants.NPSHostId) != null)
                                    {
                                        requestParameter.HostID = NPSConstants.NPSHostId;
                                    }
                                }
                            }
                            else
                            {
                                // Outside the domestic route, HostID may be set from the routes
                                // configured for the merchant's support-services reference.
                                CheckTransactionRoutsWithUpdateHostId(requestParameter, merchantChannel.MerchantRefIdForSupportServices);
                            }
                        }

                        if (requestParameter.HostID > 0)
                        {
                            // Any host picked above must pass the bank configuration check or the
                            // request fails with HostNotEnabledBankError. The last argument here
                            // is false, unlike the host-order loop, which leaves it at its
                            // default.
                            if (!ValidateHostWithBankConfg(requestParameter.HostID, requestParameter.IsWebRequest, bankConfig, transactionMerchant, false))
                            {
                                throw new SOLRANEXBusinessException(MwServerConstants.HostNotEnabledBankError);
                            }

                            // Reset before the call so that a stale RoutingResult cannot trip the
                            // failure check after routing.
                            responseParameter.RoutingResult = Common.Constants.RoutingResult.None;
                            receiptToken = HostCallExecute(requestParameter, responseParameter, currCommunicationLog, bankId);

                            if (responseParameter.ChallengeRequired)
                            {
                                /*challenge bank*/
                                //This response is to ignore response got from host
                                //"00" to make pos not void the transaction.
                                responseParameter.ActionCode = "00";
                                ShadowBalanceFail(requestParameter, transactionMerchant.MerchantRefId);
                                return;
                            }
                        }
                        else if ((bankConfig.IsEcommerce_ICS && requestParameter.IsWebRequest) ||
                            (bankConfig.IsPos_ICS && !requestParameter.IsWebRequest))
                        {

                            // Web requests use the ecommerce host order and all others use the POS
                            // order, matching the flag that chose this branch.
                            List<int> hostsOrder = requestParameter.IsWebRequest ? bank.HostsOrderEcommerce : bank.HostsOrderPOS;

                            if (hostsOrder != null && hostsOrder.Any())
                            {
                                // Each listed host that passes validation is called in turn until
                                // one does not fail routing. Example: order [5, 7, 9] where 5
                                // fails validation, 7 returns Failure and 9 succeeds ends with
                                // HostID 9. If every called host fails, RoutingResult stays
                                // Failure and the check after routing throws
                                // ServerConnectionError.
                                foreach (int hostID in hostsOrder)
                                {
                                    requestParameter.HostID = hostID;
                                    if (ValidateHostWithBankConfg(requestParameter.HostID, requestParameter.IsWebRequest, bankConfig, transactionMerchant))
                                    {
                                        processed = true;
                                        responseParameter.RoutingResult = Common.Constants.RoutingResult.None;
                                        receiptToken = HostCallExecute(requestParameter, responseParameter, currCommunicationLog, bankId);

                                        if (responseParameter.ChallengeRequired)
                                        {
                                            /*challenge bank*/
                                            //This response is to ignore response got from host
                                            //"00" to make pos not void the transaction.
                                            responseParameter.ActionCode = "00";
                                            ShadowBalanceFail(requestParameter, transactionMerchant.MerchantRefId);
                                            return;
                                        }

                                        if (responseParameter.RoutingResult != RoutingResult.Failure)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // processed is set only when a host passes validation, so this
                                // error means no listed host was even attempted.
                                if (!processed)
                                {
                                    throw new SOLRANEXBusinessException(MwServerConstants.HostNotEnabledBankError);
                                }
                            }
                            else
                            {
                                // An empty or null host list and a bank without ICS for this
                                // channel both give HostOrderError.
                                throw new SOLRANEXBusinessException(MwServerConstants.HostOrderError);
                            }
                        }
                        else
                        {
                            throw new SOLRANEXBusinessException(MwServerConstants.HostOrderError);
                        }
                    }
                    else
                    {
                        throw new SOLRANEXSystemException(MwServerConstants.RequestError);
                    }
                }
                // Every routing path that ends in Failure becomes a business exception here; the
                // catch block then stores it as a failed transaction.
                if (responseParameter.RoutingResult == RoutingResult.Failure)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.ServerConnectionError);
                }
                // host1 is looked up by the final HostID and may be null; each later use checks it
                // first.
                var host1 = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(m => m.ID == requestParameter.HostID);
                if (requestParameter.MessageTypeID == MessageTypeConstants.MT0400 || requestParameter.MessageTypeID == MessageTypeConstants.MT0800)
                {
                    // Reversal and network messages are not stored as transactions; only the
                    // serialized response is kept.
                    InternalResponse = JsonConvert.SerializeObject(responseParameter);
                   
                }
                else if (requestParameter.MessageTypeID == MessageTypeConstants.MT0500)
                {
                    if (responseParameter.ActionCode == MiGSConstants.SuccessActionCode)
                    {
                        // Hangfire serializes the call's arguments into the job, so the settlement
                        // is stored later from copies of the request, merchant and terminal.
                        BackgroundJob.Enqueue(() => StoreSettlementInDB(requestParameter, transactionMerchant, transactionTerminal)); //running as anonymous, because we will not wait for this to be completed.
                    }
                    else
                    {
                        // On NTF1 hosts a failed settlement with auto batching fills the response
                        // and uploads the batch automatically instead.
                        if (host1 != null && host1.MessageFormat == MessageFormat.NTF1 && responseParameter.ActionCode != MiGSConstants.SuccessActionCode)
                        {
                            if (isAutoBatch)
                            {
                                FillResponseIfSettlementNotSucess(responseParameter);
                                UploadBatchAutomaticWithSettlementAsync(requestParameter, responseParameter);
                            }
                        }
                    }

                    // && binds tighter than ||, so with auto batching and a batch present, it
                    // closes on success, or on failure when host1 is non-null and not NTF1.
                    // Example: a failed NTF1 settlement does not close; a failed settlement on
                    // another format does.
                    if (isAutoBatch && transactionBatch != null && (responseParameter.ActionCode == MiGSConstants.SuccessActionCode || host1 != null && host1.MessageFormat != MessageFormat.NTF1))
                    {
                        CloseTerminalBatch(responseParameter);
                    }
                }
                else if (IsLogTransaction(requestParameter, host1))
                {
                    TxnNotificationStatus status = TxnNotificationStatus.NotApplicable;
                    // Hosts with the Braronia_ECRTLES format, or a null host1, skip storage,
                    // shadow balance and notifications entirely.
                    if (host1 != null && (int)host1.MessageFormat != (int)MessageFormat.Braronia_ECRTLES)
                    {
                        DateTime? transactionDateTime;
                        decimal? trxAmount;
                        string trxCurrencyCode;
                        // The returned reference is kept in braroNiaRefNo because the shadow
                        // balance calls, notifications and the catch block all read it.
                        braroNiaRefNo =
                            StoreTransactionInDB(
                                requestParameter,
                                responseParameter,
                                receiptToken,
                                (int)status,
                                out transactionDateTime,
                                out trxAmount,
                                out trxCurrencyCode);
                        if (host1 != null && host1.MessageFormat == MessageFormat.MPGS)
                        {
                            // MPGS-format hosts get an extra record on top of the common
                            // transaction row.
                            StoreMPGSTransaction(requestParameter);
                        }
                        responseParameter.SystemReference = braroNiaRefNo;

                        // PlugNPay would need the return in Domestic solution to update it's system.
                        if (!requestParameter.IsWebRequest && host1 != null && host1.MessageFormat == MessageFormat.PayS2S)
                        {
                            responseParameter.TransactionNo = braroNiaRefNo.ToString();
                        }

                        // Runs after SystemReference and TransactionNo are set, so the response
                        // carries the stored reference along with the reformatted STAN.
                        UpdateStanFormatForResponse(requestParameter, responseParameter);
                        //For Shadow Balance
                        if (!string.IsNullOrWhiteSpace(responseParameter.ActionCode) && responseParameter.ActionCode.Equals(MiGSConstants.SuccessActionCode))
                        {
                            //For Momo Pay --- Calculate the Total of all Sub Merchants Delivery Amount
                            if (AllowAnonymous && transactionMerchant.IsMoMoPay && transactionMerchant.MomoPayAccountId.HasValue && !IsRefund)
                            {
                                // Only non-master accounts on successful non-refund anonymous
                                // payments add their sub-merchants' delivery amounts before the
                                // shadow update.
                                var momoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(transactionMerchant.MomoPayAccountId.Value);

                                if (!momoPayAccount.IsMaster)
                                {
                                    if (requestParameter.MomoPaySubMerchantsData?.SubMerchantsData?.Any() == true)
                                    {
                                        foreach (var momoPaySubMerchantData in requestParameter.MomoPaySubMerchantsData?.SubMerchantsData)
                                        {
                                            // Each DeliveryAmount is scaled by 100 before being
                                            // added. Example: sub-merchants with 2.5 and 1.0 add
                                            // 350 to MomoPayOrderTotalDeliveryAmount.
                                            requestParameter.MomoPayOrderTotalDeliveryAmount += momoPaySubMerchantData.DeliveryAmount * 100; //In TotalDeliveryAmount is count the Credit amount (For Shadow Credit Balance On MomoPay Master Cash Out)
                                        }
                                    }
                                }
                            }

                            // Only a non-empty action code equal to the success code reaches
                            // ShadowBalanceSuccess; anything else goes to ShadowBalanceFail.
                            ShadowBalanceSuccess(requestParameter, responseParameter, braroNiaRefNo, transactionMerchant.MerchantRefId);
                        }
                        else
                        {
                            ShadowBalanceFail(requestParameter, transactionMerchant.MerchantRefId);
                        }
                        //For Invoice Notify
                        if (responseParameter.ActionCode == MiGSConstants.SuccessActionCode && requestParameter.IsICNotify && requestParameter.MessageTypeID == MessageTypeConstants.MT0200 && requestParameter.ProcessingCode == ProcessingCodeConstants.PC000000)
                        {
                            // Invoice notification is limited to successful 0200 purchases with
                            // processing code 000000 that set IsICNotify.
                            NotifyInvoicePayment(responseParameter, requestParameter, braroNiaRefNo);
                        }                                        

                        // Card tokens are created only for successful save-card requests whose
                        // tokenization account has the MIGS type.
                        if (requestParameter.IsSaveCard && responseParameter.ActionCode == MiGSConstants.SuccessActionCode && TokenizationAccount != null && TokenizationAccount.TokenizationType == (int)TokenizationType.MIGS)
                        {
                            try
                            {
                                // With no TokenCustomerId a customer is created with the card;
                                // otherwise the card is added to the existing customer.
                                if (string.IsNullOrWhiteSpace(requestParameter.TokenCustomerId))
                                {
                                    CallBraroNiaTokenCreateCustomerWithCard(requestParameter, responseParameter);
                                }
                                else
                                {
                                    CallBraroNiaTokenCreateCard(requestParameter, responseParameter);
                                }
                            }
                            catch (Exception tokenException)
                            {
                                // Token errors are logged and swallowed, so a failed token call
                                // never turns a paid transaction into an error response.
                                LogManager.LogException(tokenException, currCommunicationLog);
                            }
                        }

                        Task.Run(() =>
                        {
                            // The Enqueue runs on a pool thread, so this request does not wait for
                            // the job to be created. Hangfire serializes every argument, including
                            // the channel's notify URLs and secret keys.
                            BackgroundJob.Enqueue(() => Notify(requestParameter, responseParameter, braroNiaRefNo, transactionDateTime, TxnTypeId, maskedCardNo, transactionMerchant, transactionTerminal, merchantChannel.NotifyURL, merchantChannel.NotifySecretKey, merchantChannel.AggNotifyURL, merchantChannel.AggNotifySecretKey, null));
                        });
                    }
                }
                else if (currentTransaction != null)
                {
                    //For Duplicate transaction, override response from cached transaction
                    if (string.IsNullOrEmpty(responseParameter.RetrievalRefNr))
                    {
                        // For a duplicate, the cached ExternalReceiptNo fills RetrievalRefNr only
                        // when the host gave none.
                        responseParameter.RetrievalRefNr = currentTransaction.ExternalReceiptNo;
                    }
                    //stan computation
                    responseParameter.SystemTraceNr = currentTransaction.STAN;

                    if (currentTransaction.ResponseCode != null)
                    {
                        // The cached numeric response code becomes the action code, and its
                        // description, if listed in TransactionResponseList, becomes the message.
                        responseParameter.ActionCode = currentTransaction.ResponseCode.Value.ToString();
                        responseParameter.SystemReference = currentTransaction.ID;
                        //For Getting proper transaction response
                        TransactionResponseCode transactionResponseCode =
                            CacheManager.Instance.TransactionResponseList.FirstOrDefault(
                                m => m.Code.Equals(currentTransaction.ResponseCode));
                        if (transactionResponseCode != null)
                        {
                            responseParameter.Message = transactionResponseCode.Description;
                        }
                    }
                    if (string.IsNullOrWhiteSpace(responseParameter.Message))
                    {
                        // Covers both a cached transaction with no response code and a code
                        // missing from the response list.
                        responseParameter.Message = "Transaction Declined";
                    }
                    // Saves the replayed response so the duplicate returns the same result as the
                    // original.
                    InternalResponse = JsonConvert.SerializeObject(responseParameter);
                }
                //CommunicationLog insert
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                //For Shadow Balance
                if (responseParameter == null)
                {
                    // Guards the property reads and writes below against a null response.
                    responseParameter = new R();
                }
                if (transactionMerchant != null)
                {
                    // Any exception without a success action code releases the merchant's shadow
                    // balance as a failure.
                    if (string.IsNullOrWhiteSpace(responseParameter.ActionCode) || !responseParameter.ActionCode.Equals(MiGSConstants.SuccessActionCode))
                    {
                        ShadowBalanceFail(requestParameter, transactionMerchant.MerchantRefId);
                    }
                }
                // isShadowUpdated is set only on the Benefit path, so only a successful Benefit
                // result that later throws is still counted as a shadow success.
                if (isShadowUpdated && !string.IsNullOrWhiteSpace(responseParameter.ActionCode) && responseParameter.ActionCode.Equals(MiGSConstants.SuccessActionCode))
                {
                    ShadowBalanceSuccess(requestParameter, responseParameter, braroNiaRefNo, transactionMerchant.MerchantRefId);
                }
                if (requestParameter != null)
                {
                    // Logged before LogException so that currCommunicationLog is current when the
                    // exception is tied to it.
                    SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                }
                long exceptionID = LogManager.LogException(ex, currCommunicationLog);
                // An error message is built only when the exception was logged with a positive ID;
                // the encrypted response is logged only when a communication log exists.
                if (exceptionID > 0)
                {
                    responseParameter.MWMessage = FillErrorMessage(requestParameter, responseParameter, ex, exceptionID);
                    if (currCommunicationLog > 0)
                    {
                        InternalResponse = JsonConvert.SerializeObject(responseParameter);
                        // The response is encrypted with RC5DataEncryption before it is written to
                        // the communication log.
                        string xmlEncrypted = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));

                        LogManager.LogCommunicationMessageAsync(null, xmlEncrypted, null, null, 0, null, null,
                            null, null, 0, null, currCommunicationLog, null);
                    }
                }
                // The type name is compared exactly, ignoring case, so subclasses with other names
                // and SOLRANEXSystemException (such as the missing bank configuration) store no
                // failed transaction.
                if (ex.GetType().Name.ToLower() == "SOLRANEXBusinessException".ToLower())
                {
                    responseParameter.TxnResponseCode = "100";
                    responseParameter.AmountTrxn = requestParameter.AmountTrxn;
                    // The exception message is stored with the failed transaction through
                    // invoiceReference1, and the receipt token is left empty.
                    invoiceReference1 = ex.Message;
                    TxnNotificationStatus status2 = TxnNotificationStatus.NotApplicable;
                    DateTime? transactionDateTime1;
                    decimal? trxAmount1;
                    string trxCurrencyCode1;
                    responseParameter.SystemReference = StoreTransactionInDB(
                        requestParameter,
                        responseParameter,
                        string.Empty,
                        (int)status2,
                        out transactionDateTime1,
                        out trxAmount1,
                        out trxCurrencyCode1
                        );

                }
            }
        }
    }
}
