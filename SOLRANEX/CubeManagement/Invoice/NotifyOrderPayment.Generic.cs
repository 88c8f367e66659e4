/*
 * Confirms payment of an InvoiceCloud order for a terminal, returns a newly generated payment
 * reference and, for digital-wallet payments, stores a cash transaction. ValidateRequest,
 * BeforeExecute and Execute must run in that order. First required fields are checked. Then
 * BeforeExecute rejects a replayed request key, checks the optional secure hash and the
 * terminal-merchant link. Last, Execute calls the host. Private fields carry the validation
 * result, the resolved merchant and terminal, the replay key and the stored transaction id between
 * stages, and FillCommunicationLogObj reads them.
 */
namespace SOLRANEX.CubeManagement.Invoice
{
    using Common.Constants;
    using Common.DbPropertyLayer;
    using Common.Exceptions;
    using Common.Message.CubeMessages.InvoiceCloudMessages;
    using Common.Message.IntegrationMessages.Invoice;
    using Framework.Core;
    using Framework.Manager;
    using HostsCommunicatorEngine;
    using Newtonsoft.Json;
    using SOLRANEX.DBHelper;
    using SOLRANEX.Security;
    using SOLRANEX.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Constrained to the payment-notification messages; new() makes both types constructible with
    /// no arguments.
    /// </summary>
    public class NotifyOrderPayment<T, R> : CubeOperationBase<T, R>
        where T : NotifyOrderPaymentReq, new()
        where R : NotifyOrderPaymentRes, new()
    {
        /// <summary>
        /// Id of the communication log row just written. It is passed to LogException, and the
        /// extra encrypted response is logged only when it is above zero.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// Starts false, so Execute rejects the request unless ValidateRequest passed;
        /// BeforeExecute can only clear it.
        /// </summary>
        private bool isRequestValid;
        private long? bankId;
        /// <summary>
        /// Cause recorded by a validator that returned false; Execute attaches it as the inner
        /// exception of its InvalidRequest error.
        /// </summary>
        private Exception validationEx;
        /// <summary>
        /// Only the DigitalWallets case in Execute assigns this, and Execute rejects the request
        /// while it is blank.
        /// </summary>
        private string braroNiaTxnSource;
        private Merchant requestMerchant;
        private Terminal requestTerminal;
        /// <summary>
        /// Replay key built in BeforeExecute. It stays null when the field check fails, so such
        /// requests are logged without it.
        /// </summary>
        private string requestId=null;
        /// <summary>
        /// Id returned by StoreCashTransaction; null unless that store ran.
        /// </summary>
        private long? transactionLogId=null;

        /// <summary>
        /// Puts requestId, not the request's own time, into RequestDateTime, which is the same
        /// value ValidateRequestReplay passes to CheckRequestReplay. The record also links the
        /// stored cash transaction when there is one.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog comLog = new CommunicationLog
            {
                RequestDateTime = requestId,
                
                MerchantRefId = requestMerchant == null ? null : (int?)requestMerchant.MerchantRefId,
                TerminalNodeId = requestTerminal == null ? null : (int?)requestTerminal.NodeId,
                TransactionLogId = transactionLogId
               
            };
            return comLog;
        }

        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Resolves the merchant and terminal from their numeric ids and requires a link between
        /// the terminal's NodeId and the merchant's MerchantRefId. A business exception is thrown
        /// at the first failed check. Because this runs from BeforeExecute, its exceptions do not
        /// pass through Execute's catch block.
        /// </summary>
        private void ValidateTerminalWithMerchant(T request)
        {
            decimal terminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            decimal merchantId = Convert.ToDecimal(request.CardAcceptorIDcode);
            requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId);
            if (requestMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }

            requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(terminalId);
            if (requestTerminal == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
            }
            var terminalMerchant = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId);
            if (terminalMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
            }
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            if (isRequestValid)
            {
                // A blank time is normalised to an empty string, so the replay key and the hash
                // input use the same value. ComposeData then leaves it out of the hashed text.
                if (string.IsNullOrWhiteSpace(requestParameter.DateTimeLocalTrxn))
                {
                    requestParameter.DateTimeLocalTrxn = string.Empty;
                }
                // The key is the local time followed by the full name of the closed generic type.
                // A time of "123" gives "123" plus that type name, so the same time under
                // different type arguments gives different keys.
                requestId = string.Format("{0}{1}", requestParameter.DateTimeLocalTrxn, typeof(NotifyOrderPayment<T, R>));
                // A key already recorded for this terminal stops the request here, before the hash
                // and terminal-merchant checks.
                isRequestValid = ValidateRequestReplay(requestParameter.CardAcceptorTerminalID, requestId);
                if (isRequestValid)
                {
                    FillInternalRequest(requestParameter);
                    bool isSecureHashEnabled = SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled);
                    if (isSecureHashEnabled)
                    {
                        // Runs only when the SecureHashEnabled setting is on, the same setting
                        // that makes SecureHash a required field.
                        isRequestValid = ValidateRequestSecureHash(requestParameter);
                    }
                }

                if (isRequestValid)
                {
                    ValidateTerminalWithMerchant(requestParameter);
                }
            }

        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // Any validation failure surfaces here as InvalidRequest, which the catch block
                // maps to the InvalidRequestError text.
                if (!isRequestValid)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }

                string requestLang = requestParameter.RequestLanguage;
                // Only an exact match with the ARB enum name selects Arabic; anything else,
                // including blank, falls back to English.
                if (!string.IsNullOrWhiteSpace(requestLang) && requestLang == CUBELang.ARB.ToString())
                {
                    RequestLanguage = CUBELang.ARB;
                }
                else
                {
                    RequestLanguage = CUBELang.ENG;
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = GetCulture(RequestLanguage);

                Merchant merchant = MerchantDBHelper.GetMerchantByMerchantId(Convert.ToDecimal(requestParameter.CardAcceptorIDcode));

                if (merchant == null)
                {
                    throw new SOLRANEXBusinessException(InvoiceCloudCommunicatorErrorsConstants.InvalidFetchBillerMerchantId);
                }

                // The merchant must be flagged for InvoiceCloud before the host is contacted.
                if (merchant.IsInvoiceCloud == false)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotInvoice);
                }

                // Only DigitalWallets sets braroNiaTxnSource. Cards, ChannelPartner, LightBox and
                // unknown values leave it unset on a fresh instance, so those requests fail with
                // InvalidPaymentMethod.
                switch (requestParameter.PaymentMethod)
                {
                    case InvoicePaymentMethod.DigitalWallets:
                        braroNiaTxnSource = InvoicePaymentMethod.DigitalWallets.ToString();
                        break;
                    case InvoicePaymentMethod.Cards:
                        break;
                    case InvoicePaymentMethod.ChannelPartner:
                        break;
                    case InvoicePaymentMethod.LightBox:
                        break;
                    default:
                        break;
                }

                if(string.IsNullOrWhiteSpace(braroNiaTxnSource))
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidPaymentMethod);
                }

                // PaymentRefNumber should be unique.

                var PaymentRefNumber = Guid.NewGuid().ToString("N");

                // The host gets the order id, the source label and a new 32-digit hex reference
                // without hyphens. That reference is also returned to the caller as
                // ReferenceNumber.
                ConfirmPaymentOrderExternalReq request = new ConfirmPaymentOrderExternalReq()
                {
                    OrderRefId = requestParameter.OrderId,
                    BraroNiaTxnSource = braroNiaTxnSource,
                    PaymentRefNumber = PaymentRefNumber
                };

                ExternalRequest = JsonConvert.SerializeObject(request);
                var response = InvoiceCloudCommunicator.Instance.SendRequest<ConfirmPaymentOrderExternalRes>(request, InvoiceCloudCommunicatorServices.Lookup_ConfirmPayment, this.RequestLanguage);
                // A null reply counts as a connection failure. A reply with Success false passes
                // the host's message back as a business error.
                if (response == null)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
                }
                ExternalResponse = JsonConvert.SerializeObject(response);
                if (!response.Success)
                {
                    throw new SOLRANEXBusinessException(response.Message);
                }
                // The cash transaction is stored only after the host confirms, using the request
                // amount, the merchant and terminal resolved in BeforeExecute, and a fresh token.
                // Its id is set before the log is written, so the record links to it.
                if(requestParameter.PaymentMethod== InvoicePaymentMethod.DigitalWallets)
                {
                    var tokenPayment = Guid.NewGuid().ToString("N");
                    var amount = requestParameter.AmountTrxn;
                    this.transactionLogId = base.StoreCashTransaction(amount, requestMerchant, requestTerminal, tokenPayment);
                }
                responseParameter.ReferenceNumber = PaymentRefNumber;
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
     
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                string mwMessage = string.Empty;
                // Every failure sets the Failed action code. InvalidRequest errors get the
                // InvalidRequestError text and others the generic text, and a business exception
                // overrides both with its own message.
                responseParameter.MWActionCode = Convert.ToString((int)SOLRANEXResultType.Failed);
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    mwMessage = GetErrorMessage(ErrorMessagesEnum.InvalidRequestError);
                }
                else
                {
                    mwMessage = GetErrorMessage(ErrorMessagesEnum.ErrorMessage);
                }

                if (ex is SOLRANEXBusinessException)
                {
                    mwMessage = ex.Message;
                }
                responseParameter.MWMessage = mwMessage;
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                // Saved first so LogException can tie the exception to the new communication log
                // id.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                long ticket = LogManager.LogException(ex, currCommunicationLog);
                // Non-business errors with a positive ticket get it prefixed: ticket 42 gives
                // ErrorTicketFormat filled with 42, a colon, then the earlier message. The updated
                // response is then RC5-encrypted and logged against the same row.
                if (ticket > 0 && !(ex is SOLRANEXBusinessException))
                {
                    mwMessage = string.Format(MwServerConstants.ErrorTicketFormat, ticket) + ":" + mwMessage;
                    responseParameter.MWMessage = mwMessage;
                    if (currCommunicationLog > 0)
                    {
                        var response = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(null, response, null, null, 0, null, null, null, null, 0, null, currCommunicationLog);
                    }
                }
            }
        }

        /// <summary>
        /// Collects every missing field: two missing ids build ",X,Y", which is trimmed to "X,Y"
        /// for the error text. The exception is caught, kept in validationEx and logged, and false
        /// is returned.
        /// </summary>
        private bool ValidateRequiredFields(T transaction)
        {
            try
            {
                string message = string.Empty;
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorIDcode))
                {
                    message = message + "," + MwServerConstants.CardAcceptorIDcode;
                }
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorTerminalID))
                {
                    message = message + "," + MwServerConstants.CardAcceptorTerminalID;
                }
                bool isSecureHashEnabled = SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled);
                if (isSecureHashEnabled && string.IsNullOrWhiteSpace(transaction.SecureHash))
                {
                    message = message + "," + MwServerConstants.SecureHash;
                }
                if (!string.IsNullOrWhiteSpace(message))
                {
                    message = message.Trim(',');
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, message));
                }
                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                LogManager.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Recomputes the hash over the terminal id, merchant id and local time and compares it
        /// with SecureHash by exact string match. A generation failure is recorded and replaced
        /// with SecureHashError. Any error or a mismatch sets validationEx and returns false.
        /// </summary>
        private bool ValidateRequestSecureHash(T transaction)
        {
            try
            {
                Dictionary<string, string> requestParameters = new Dictionary<string, string>();
                requestParameters.Add(MwServerConstants.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);
                requestParameters.Add(MwServerConstants.CardAcceptorIDcode, transaction.CardAcceptorIDcode);
                requestParameters.Add(MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);
                string data = ComposeData(requestParameters);
                string hashVal = string.Empty;
                try
                {
                    hashVal = SecureHash.GenerateSecureHash(data, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    this.ListExceptionDetails.Add(new ExceptionDetails(ex, null));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                if (transaction.SecureHash != hashVal)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }
                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                this.ListExceptionDetails.Add(new ExceptionDetails(ex, null));
            };
            return false;
        }

        /// <summary>
        /// Joins non-blank key=value pairs with '&amp;' in key order, so b="2", a="1", c="" gives
        /// "a=1&amp;b=2". The trailing '&amp;' is trimmed, and a null dictionary gives an empty
        /// string.
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
            {
                return string.Empty;
            }
            string data = string.Empty;

            requestParameters = requestParameters.OrderBy(pair => pair.Key)
                 .ToDictionary(pair => pair.Key, pair => pair.Value);

            foreach (var item in requestParameters)
            {
                if (item.Value != null && !string.IsNullOrWhiteSpace(item.Value))
                {
                    data += string.Format("{0}={1}&", item.Key, item.Value);
                }
            }
            return data.Trim('&');
        }

        /// <summary>
        /// Returns false, with validationEx set and the error logged, when the key was already used
        /// for the terminal or the lookup fails. A terminal id that does not parse as a decimal
        /// leaves terminalIdTemp at 0, so the check runs against terminal 0.
        /// </summary>
        private bool ValidateRequestReplay(string terminalId, string requestDateTime)
        {
            try
            {
                decimal terminalIdTemp;
                decimal.TryParse(terminalId, out terminalIdTemp);
                var isExecuted = CommunicationLogDBHelper.CheckRequestReplay(terminalIdTemp, requestDateTime);
                if (isExecuted)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.RequestAlreadyExecuted);
                }
                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;

                LogManager.LogException(ex);
            }
            return false;
        }
    }
}
