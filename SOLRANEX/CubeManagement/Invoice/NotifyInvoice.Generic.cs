/*
 * Handles an invoice payment notification from a terminal: it checks the request, forwards it to
 * the invoice cloud service, and sends back a reference number and display data. ValidateRequest
 * sets isRequestValid, and BeforeExecute only moves on while that flag stays true, so it must run
 * first. BeforeExecute builds a unique request id, rejects replays, checks the secure hash when it
 * is enabled, and ties the terminal to the merchant. Execute converts the amount, calls the
 * service, stores cash payments, and queues a background SMS job. Every failure becomes a failure
 * action code and is logged to the communication log.
 */
using SOLRANEX.Utilities;
using SOLRANEX.Security;
using System;
using System.Linq;
using Framework.Core;
using Common.Constants;
using Common.Exceptions;
using System.Threading;
using SOLRANEX.CubeManagement;
using System.Data.SqlClient;
using Framework.Manager;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Common.Message.IntegrationMessages.Invoice;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.DBHelper;
using Common.Message.BankNotificationManagement;

namespace SOLRANEX.CubeManagement.Invoice
{

    public class NotifyInvoice<T, R> : CubeOperationBase<T, R>
        where T : NotifyInvoiceReq, new()
        where R : NotifyInvoiceRes, new()
    {
        /// <summary>
        /// Id of the saved communication log, set through the out parameter of
        /// SaveCommunicationLogsAndExceptionLogs; exception logs and the re-logged encrypted
        /// response are linked to it.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// Gate shared by ValidateRequest, BeforeExecute and Execute; once false, the later checks
        /// are skipped and Execute throws InvalidRequest.
        /// </summary>
        private bool isRequestValid = false;
        private long? bankId;
        /// <summary>
        /// First validation failure caught by the bool-returning checks; Execute wraps it as the
        /// inner exception of its InvalidRequest error.
        /// </summary>
        private Exception validationEx;
        /// <summary>
        /// Resolved in ValidateTerminalWithMerchant; stays null if validation stopped before that
        /// step, so FillCommunicationLogObj writes null ids.
        /// </summary>
        private Merchant requestMerchant;
        private Terminal requestTerminal;
        static System.Random random = new System.Random(DateTime.Now.Millisecond);
        /// <summary>
        /// Built by GetRequestUniqueId and written into the log's RequestDateTime; the replay check
        /// is made against it.
        /// </summary>
        private string requestId;
        /// <summary>
        /// Set only for cash payments, to the stored transaction's id, so the communication log can
        /// point to it.
        /// </summary>
        private long? transactionLogId;

        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            // Each value here may still be unset when the log is saved from the error path, so
            // merchant and terminal are null-checked.
            return new CommunicationLog()
            {
                RequestDateTime = requestId,
                MerchantRefId = requestMerchant == null ? null : (int?)requestMerchant.MerchantRefId,
                TerminalNodeId = requestTerminal == null ? null : (int?)requestTerminal.NodeId,
                TransactionLogId = transactionLogId
            };
        }

        protected override void ValidateRequest(T requestParameter)
        {
            // First Check The Required Fields are Present in The Request Parameters
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Unlike the other checks, this one neither catches nor sets isRequestValid: a failed
        /// lookup or a non-numeric id (Convert.ToDecimal throws FormatException) throws straight
        /// out of BeforeExecute.
        /// </summary>
        private void ValidateTerminalWithMerchant(T request)
        {
            decimal terminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            decimal merchantId = Convert.ToDecimal(request.CardAcceptorIDcode);
            requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId);
            if (requestMerchant == null)
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);

            requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(terminalId);
            if (requestTerminal == null)
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);

            TerminalMerchant tm;
            // A merchant and a terminal that each exist still fail here unless a terminal-merchant
            // link joins the terminal's NodeId to the merchant's MerchantRefId.
            if ((tm = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId)) == null)
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            if (isRequestValid)
            {
                // The id is built before the replay check because the check searches earlier logs
                // for this same id on this terminal.
                isRequestValid = GetRequestUniqueId(requestParameter, out requestId);
                if (isRequestValid)
                {
                    isRequestValid = ValidateRequestReplay(requestParameter.CardAcceptorTerminalID, requestId);
                    if (isRequestValid)
                    {
                        // Runs before the secure hash check, so the internal request is filled
                        // even if the hash later fails.
                        FillInternalRequest(requestParameter);
                        //Second Validate Secure Hash if it is enabled in configuration
                        if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                        {
                            isRequestValid = ValidateRequestSecureHash(requestParameter);
                        }
                        //Third Validate Terminal with Merchant
                        if (isRequestValid)
                        {
                            ValidateTerminalWithMerchant(requestParameter);
                        }
                    }
                }
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                if (!isRequestValid)
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);

                // First throws if no cached currency matches by case-insensitive description, and
                // ToLower throws if Currency is null; both end in the generic unknown-error
                // message.
                int decimalFraction = CacheManager.Instance.CurrencyList.First((s) =>
                         s.Describtion.ToLower() == requestParameter.Currency.ToLower()).DecimalPlace;

                //fill the amount paisa 100
                if (requestParameter.AmountTrxn > 0)
                    requestParameter.Amount = AmountConverter.ConvertFromPiaster(requestParameter.AmountTrxn,
                                        decimalFraction);

                // A positive AmountTrxn overrides Amount. Otherwise the Amount supplied by the
                // caller must already be positive.
                if (requestParameter.Amount <= 0)
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);

                //set the language from request
                string reqLang = requestParameter.RequestLanguage;
                // Only the exact string "Arabic" chooses Arabic. Any other value, including
                // "arabic" or blank, falls back to English.
                if (!string.IsNullOrWhiteSpace(reqLang) && reqLang == CUBELang.Arabic.ToString())
                    base.RequestLanguage = CUBELang.Arabic;
                else
                    base.RequestLanguage = CUBELang.English;

                //set the culture
                Thread.CurrentThread.CurrentCulture = base.GetCulture(base.RequestLanguage);

                // The merchant and terminal are loaded again here. These copies supply bankId and
                // go to the SMS job, while the cash record uses the ones found in BeforeExecute.
                Merchant merchant = MerchantDBHelper.GetMerchantByMerchantId(Convert.ToDecimal(requestParameter.CardAcceptorIDcode));
                if(merchant == null)
                    throw new SOLRANEXBusinessException(InvoiceCloudCommunicatorErrorsConstants.InvalidFetchBillerMerchantId);

                Terminal terminal = TerminalDBHelper.GetTerminalByTerminalId(Convert.ToDecimal(requestParameter.CardAcceptorTerminalID));
                if(terminal == null)
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidTerminal);

                bankId = merchant.BankId;

                // StatusCode is always sent as 0. TransactionRefNo comes from ReferneceNumber on
                // the request.
                NotifyInvoiceExReq notifyInvoiceExReq = new NotifyInvoiceExReq()
                {
                    MerchantId = requestParameter.CardAcceptorIDcode,
                    TerminalId = requestParameter.CardAcceptorTerminalID,
                    ServiceId = requestParameter.ServiceId,
                    Amount = requestParameter.Amount,
                    Currency = requestParameter.Currency,
                    PaymentMethod = requestParameter.PaymentMethod,
                    StatusCode = 0,
                    TransactionRefNo = requestParameter.ReferneceNumber,
                    InvoiceNumber = requestParameter.InvoiceNo,
                    CheqNum = requestParameter.CheqNum,
                    SystemTraceNum = requestParameter.SystemTraceNr
                };

                // Field and service lists are copied only when they are non-empty, so an empty
                // list reaches the service as null. A non-numeric Id makes Convert.ToInt64 throw.
                if (requestParameter.Fields != null && requestParameter.Fields.Any())
                    notifyInvoiceExReq.Fields = requestParameter.Fields.ConvertAll(f => new FieldExData()
                    {
                        Id = Convert.ToInt64(f.Id),
                        Value = f.Value
                    });

                // Each service amount is converted from its own AmountTrxn with the request
                // currency's decimal places, falling back to the service's Amount when AmountTrxn
                // is not positive.
                if (requestParameter.Services != null && requestParameter.Services.Any())
                    notifyInvoiceExReq.Services = requestParameter.Services.ConvertAll(s => new ServiceExData()
                    {
                        Id = Convert.ToInt64(s.Id),
                        Amount = s.AmountTrxn > 0 ? AmountConverter.ConvertFromPiaster(s.AmountTrxn, decimalFraction) : s.Amount,
                        Fileds = s.Fields == null ? null : s.Fields.ConvertAll(f => new FieldExData()
                        {
                            Id = Convert.ToInt64(f.Id),
                            Value = f.Value
                        })
                    });

                //Fill the EXternalRequest Object to be presisted in the CommunicationLog Table
                this.ExternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(notifyInvoiceExReq);
                //Call invoice cloud service
                var invRes = InvoiceCloudCommunicator.Instance.SendRequest<NotifyInvoiceExRes>(notifyInvoiceExReq,
                    InvoiceCloudCommunicatorServices.NotifyInvoice, this.RequestLanguage, true);
                //Fill the ExternalResponse from external services
                this.ExternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(invRes);
                //Check External Response
                if (!invRes.Success)
                    throw new SOLRANEXBusinessException(invRes.Message);
                // ReferenceNumber and DisplayData are set to an empty string, never null, when the
                // service returns nothing.
                responseParameter.ReferenceNumber = string.Empty;
                if (!string.IsNullOrWhiteSpace(invRes.ReferenceNumber))
                {
                    responseParameter.ReferenceNumber = invRes.ReferenceNumber;
                }
                responseParameter.DisplayData = invRes.DisplayData;
                if(responseParameter.DisplayData == null)
                {
                    responseParameter.DisplayData = string.Empty;
                }

                // Only cash payments are stored locally and can trigger an SMS receipt. Other
                // payment methods just return the service response.
                if (requestParameter.PaymentMethod == InvoicePaymentMethod.Cash)
                {
                    //Save the cash transaction
                    string trxId = Guid.NewGuid().ToString("N");
                    // The amount is scaled by 100 and truncated: 12.345 becomes 1234, and 12.5
                    // becomes 1250. The currency argument is fixed to EGP, whatever the request
                    // currency.
                    int amountPaisa = (int)(requestParameter.Amount * 100);
                    this.transactionLogId = StoreCashTransaction(amountPaisa, requestMerchant, requestTerminal, trxId,
                        requestParameter.MobileNo, invRes.ExtraInformation,
                        invRes.InvoiceNumber, requestParameter.SystemTraceNr, null, null,
                        null, TransactionTypeLookup.NotifyInvoice, null, TransactionCurrency.EGP);

                    //check if we have the sms
                    if (!string.IsNullOrWhiteSpace(invRes.SMSReceipt) && !string.IsNullOrWhiteSpace(requestParameter.MobileNo))
                    {
                        //the link in SMS
                        string paysyQR = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.BraroNiaRoot);
                        // trxId is the dashless GUID just used for the cash transaction, so the
                        // receipt link points at that stored record.
                        string longURL = string.Format(MwServerConstants.ReceiptLongURLFormat, paysyQR, trxId);
                        //shorten the long URL
                        string shortenURL = UrlShortenerManager.GetShortUrl(longURL);
                        // A blank result from the shortener falls back to the long URL. Either way
                        // the link is appended to the receipt text after a comma.
                        if (!string.IsNullOrWhiteSpace(shortenURL))
                        {
                            string shortURL = string.Format(MwServerConstants.ReceiptShortURLFormat, paysyQR, shortenURL);
                            invRes.SMSReceipt += "," + shortURL;
                        }
                        else
                            invRes.SMSReceipt += "," + longURL;

                        // hangfire job to call notify in order to make sure that it will notify the bank weather timeout or not. since it needs to interact with bank direclt. 
                        // the job runs with another connection other than the current one
                        // if there is a change in the Notify parameters list, the change should be reflect in the chosen parameters here
                        Hangfire.BackgroundJob.Enqueue(
                            () => this.Notify(requestParameter, merchant, terminal, invRes, currCommunicationLog, bankId)
                        );
                    }
                }

                // The response is serialized before the log is saved so that the saved log holds
                // the final internal response.
                this.InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);
                // Saving happens only after all work succeeds. Any throw above skips it, and the
                // catch block saves the log instead.
                SaveCommunicationLogsAndExceptionLogs(this.FillCommunicationLogObj(requestParameter), out this.currCommunicationLog);
            }
            catch (Exception ex)
            {
                string errorMsg = string.Empty;
                // Failure is set first so that every error path returns it. The message is then
                // chosen from the exception: an InvalidRequest message maps to the generic
                // invalid-request text, a business exception shows its own message, and anything
                // else gets the unknown-error text.
                responseParameter.MWActionCode = Convert.ToString((int)MWActionCodeEnum.Failure);
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                    errorMsg = GetErrorMessage(ErrorMessagesEnum.InvalidRequest);
                else if (ex is SOLRANEXBusinessException)
                    errorMsg = ex.Message;
                else
                    errorMsg = GetErrorMessage(ErrorMessagesEnum.UnkownMWServerErrMsg);

                responseParameter.MWMessage = errorMsg;
                this.InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);

                // The log is saved before the exception is logged so that the exception can be
                // linked to currCommunicationLog.
                SaveCommunicationLogsAndExceptionLogs(this.FillCommunicationLogObj(requestParameter), out this.currCommunicationLog);
                long exLogId = LogManager.LogException(ex, this.currCommunicationLog);
                // With an exception log id, the message gets the ticket prefix. The response is
                // then encrypted and logged again against the communication log, because the
                // InternalResponse saved above lacks the prefix.
                if (exLogId > 0)
                {
                    errorMsg = string.Format(MwServerConstants.ErrorTicketFormat, exLogId) + ":" + errorMsg;
                    responseParameter.MWMessage = errorMsg;
                    if (this.currCommunicationLog > 0)
                    {
                        string encryptedResponse = RC5DataEncryption.EncryptData(Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(null, encryptedResponse, null, null, 0, null, null, null, null, 0, null, this.currCommunicationLog);
                    }
                }
            }
        }
        
        // The implementation for sending receipt to add a job for hangfire in case the timeout and here the logging is also offline
        // IMPORTANT: if this method is change the job that is added in hangfire queue should also be changed to match the new changes
        public void Notify(T requestParameter, Merchant merchant, Terminal terminal, NotifyInvoiceExRes invRes, long currCommunicationLog, long? bankId)
        {
            // Hangfire records the call and its serialized arguments rather than this object, so
            // this method uses only its parameters and no instance fields.
            try
            {
                BankNotificationModel additionalInfo = null;
                //add more data in the notification service as the beneficiary information
                if (bankId.HasValue)
                {
                    var bankConf = CacheManager.Instance.GetBankConfiguration(bankId.Value);
                    if(bankConf != null)
                    {
                        // Bank details are attached only when the bank's configuration has a
                        // positive HostRefIdForNotification; in every other case additionalInfo
                        // stays null.
                        if(bankConf.HostRefIdForNotification != null && bankConf.HostRefIdForNotification > 0)
                        {
                            additionalInfo = new BankNotificationModel()
                            {
                                MerchantId = merchant == null ? null : merchant.MerchantId.ToString(),
                                MerchantName = merchant == null ? null : merchant.MerchantName,
                                TerminalId = terminal == null ? null : terminal.TerminalId.ToString(),
                                Action = BankNotificationManagementConstants.SendReceipt,
                                TransactionAmount = requestParameter?.AmountTrxn.ToString(),
                                ExternalReceiptNo = requestParameter?.InvoiceNo,
                                MerchantRefId = merchant == null ? null : merchant.MerchantRefId.ToString(),
                                TerminalNodeId = terminal == null ? null : terminal.NodeId.ToString(),
                            };
                        }
                    }
                }
                // The receipt text is passed twice, as both SendSms message arguments.
                SendSms(requestParameter.MobileNo, invRes.SMSReceipt, invRes.SMSReceipt, currCommunicationLog, bankId, additionalInfo);
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown, so the background job ends as failed
                // instead of succeeding quietly.
                var exLogId = LogManager.LogException(ex);
                throw ex;
            }
        }    


        private bool ValidateRequiredFields(T transaction)
        {
            try
            {
                // Missing field names are collected with a leading comma. If both ids are missing,
                // ",A,B" is trimmed to "A,B" for the error text.
                string msgFields = string.Empty;
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorIDcode))
                {
                    msgFields = msgFields + "," + MwServerConstants.CardAcceptorIDcode;
                }
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorTerminalID))
                {
                    msgFields = msgFields + "," + MwServerConstants.CardAcceptorTerminalID;
                }
                // SecureHash is required only while secure hashing is enabled in configuration,
                // which matches the check in BeforeExecute.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled)
                    && string.IsNullOrWhiteSpace(transaction.SecureHash))
                {
                    msgFields = msgFields + "," + MwServerConstants.SecureHash;
                }
                if (!string.IsNullOrWhiteSpace(msgFields))
                {
                    msgFields = msgFields.Trim(',');
                    throw new SOLRANEXSystemException(String.Format(MwServerConstants.RequestFieldsRequiredError, msgFields));
                }

                return true;
            }
            catch (Exception ex)
            {
                // The thrown error is kept for Execute to wrap, and the method returns false
                // instead of throwing.
                validationEx = ex;
                LogManager.LogException(ex);
            }

            return false;
        }

        private bool ValidateRequestSecureHash(T transaction)
        {
            try
            {
                // Only the terminal id, merchant id and local transaction time are hashed; the
                // rest of the request is not part of the hash.
                System.Collections.Generic.Dictionary<string, string> requestData = new System.Collections.Generic.Dictionary<string, string>();
                requestData.Add(MwServerConstants.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);
                requestData.Add(MwServerConstants.CardAcceptorIDcode, transaction.CardAcceptorIDcode);
                requestData.Add(MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);
                string composedData = ComposeData(requestData);

                string computedSecureHash = string.Empty;
                try
                {
                    // A failure in hash generation is recorded and replaced by a SecureHashError.
                    // The outer catch then stores it as validationEx.
                    computedSecureHash = SecureHash.GenerateSecureHash(composedData, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    this.ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // An exact, case-sensitive string comparison; any mismatch makes the request
                // invalid.
                if (transaction.SecureHash != computedSecureHash)
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                this.ListExceptionDetails.Add(new ExceptionDetails(ex));
            }

            return false;
        }

        private string ComposeData(System.Collections.Generic.Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
                return string.Empty;

            string composedData = string.Empty;

            // Keys are sorted so that the composed string does not depend on the order in which
            // they were added.
            requestParameters = requestParameters.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value);

            foreach (var parameter in requestParameters)
            {
                // Blank values are dropped with their keys. For {b=2, a=1, c=""} the result is
                // "a=1&b=2" once the trailing ampersand is trimmed.
                if (parameter.Value != null && !string.IsNullOrWhiteSpace(parameter.Value))
                {
                    composedData += string.Format("{0}={1}&", parameter.Key, parameter.Value);
                }
            }

            return composedData.Trim('&');
        }

        private bool ValidateRequestReplay(string terminalId, string requestDateTime)
        {
            try
            {
                decimal terminalIdDec;
                // The TryParse result is ignored, so a non-numeric terminal id is checked for
                // replay as terminal 0.
                decimal.TryParse(terminalId, out terminalIdDec);
                if (CommunicationLogDBHelper.CheckRequestReplay(terminalIdDec, requestDateTime))
                    throw new SOLRANEXBusinessException(MwServerConstants.RequestAlreadyExecuted);

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                LogManager.LogException(ex);
            }

            return false;
        }
        
        private bool GetRequestUniqueId(T request, out string uniqueId)
        {
            // The id is the local transaction time, then a type name, then a Base64 HMAC-SHA256 of
            // the whole serialized request. Identical requests therefore produce identical ids,
            // which the replay check relies on.
            uniqueId = request.DateTimeLocalTrxn;
            try
            {
                //lets use the serialied request object
                var serializedRequest = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                uniqueId += typeof(NotifyInvoice).ToString();
                // The HMAC key comes from hex-decoding the terminal secret key constant.
                using (var hmac = new System.Security.Cryptography.HMACSHA256(Utilities.HexConverter.StringToByteArray(MwServerConstants.TerminalSecretKey)))
                {
                    var hash = hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(serializedRequest));
                    uniqueId += Convert.ToBase64String(hash);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // On failure, uniqueId may hold only a partial value; the false result stops
                // BeforeExecute from using it.
                LogManager.LogException(ex);
                return false;
            }
        }
    }

    /// <summary>
    /// Fixes the type arguments of FetchInvoice to FetchInvoiceReq and FetchInvoiceRes.
    /// </summary>
    public class FetchInvoice : FetchInvoice<FetchInvoiceReq, FetchInvoiceRes> { }
}
