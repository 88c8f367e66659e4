/*
 * Answers an order status inquiry by checking the request, confirming that the terminal belongs to
 * the merchant, and asking the invoice cloud service for the order's status. ValidateRequest
 * records whether the required fields are present. BeforeExecute fills the internal request,
 * checks the secure hash when configuration enables it, and then looks up the merchant and
 * terminal. Execute builds a freshly timed and signed outgoing request, maps the reply and saves a
 * communication log. State passes between these steps through instance fields, so they must run in
 * order on one instance, and any failure inside Execute is reported with generic invalid-request
 * or system-error text.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Common.Message.IntegrationMessages.Invoice;
using Common.Exceptions;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Utilities;
using System.Collections.Generic;

namespace SOLRANEX.CubeManagement.Invoice
{
    /// <summary>
    /// Non-generic form that fixes the inquiry's request and response types.
    /// </summary>
    public class OrderStatusInqService : OrderStatusInqService<OrderStatusInqReq, OrderStatusInqRes>
    {
    }

    public class OrderStatusInqService<T, R> : CubeOperationBase<T, R>
        where T : OrderStatusInqReq, new()
        where R : OrderStatusInqRes, new()
    {
        long currCommunicationLog;
        bool isRequestValid = false;
        long? bankId = null;
        Exception validationEx;
        /// <summary>
        /// Both hold the lookup results from ValidateTerminalWithMerchant and stay null until then
        /// or when not found, which leaves the matching ids out of the log entry.
        /// </summary>
        Merchant requestMerchant = null;
        Terminal requestTerminal = null;
        /// <summary>
        /// Reads the merchant and terminal as they stand at call time, so a log entry written after
        /// the merchant was found but the terminal check failed still carries the merchant's
        /// reference id.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            return new CommunicationLog
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                MerchantRefId = (requestMerchant == null ? (int?)null : requestMerchant.MerchantRefId),
                TerminalNodeId = (requestTerminal == null ? (int?)null : requestTerminal.NodeId),
            };
        }

        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Looks up the merchant by acceptor id code, then the terminal by acceptor terminal id,
        /// then the link between them, and throws a business exception at the first one missing.
        /// Both ids go through Convert.ToDecimal, so non-numeric text throws a FormatException
        /// before any lookup. All of these throws happen in BeforeExecute, outside Execute's try
        /// block.
        /// </summary>
        void ValidateTerminalWithMerchant(T request)
        {
            decimal terminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            decimal merchantCode = Convert.ToDecimal(request.CardAcceptorIDcode);

            // check existence of merchant
            requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(merchantCode);
            if (requestMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }

            // check existence of terminal
            requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(terminalId);
            if (requestTerminal == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
            }

            // check if terminal belong to merchant
            if (TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId) == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
            }
        }

        /// <summary>
        /// The membership check runs only after the field and hash checks pass, so a request with
        /// missing fields or a bad hash never reaches the database lookups.
        /// </summary>
        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            if (isRequestValid)
            {
                FillInternalRequest(requestParameter);

                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                {
                    isRequestValid = ValidateRequestSecureHash(requestParameter);
                }
            }

            if (isRequestValid)
            {
                ValidateTerminalWithMerchant(requestParameter);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // A saved validation failure becomes a system exception carrying it as the inner
                // exception, and the single catch below handles it.
                if (!isRequestValid)
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);

                string requestLanguage = requestParameter.RequestLanguage;
                // Only a value equal to the name of CUBELang.AR selects Arabic; anything else,
                // including null or blank, selects English.
                if (!string.IsNullOrWhiteSpace(requestLanguage))
                {
                    if (requestLanguage == CUBELang.AR.ToString())
                        RequestLanguage = CUBELang.AR;
                    else
                        RequestLanguage = CUBELang.EN;
                }
                else
                    RequestLanguage = CUBELang.EN;
                // Sets the current thread's culture from the chosen language; it stays set on this
                // thread after the method returns.
                System.Threading.Thread.CurrentThread.CurrentCulture = GetCulture(RequestLanguage);

                // Convert.ToInt64 throws on a non-numeric or out-of-range order id, which ends in
                // the catch with the system-error message.
                OrderStatusInqExReq integrationRequestParameteres = new OrderStatusInqExReq { OrderId = Convert.ToInt64(requestParameter.OrderId) };
                // re-assign date time and hash to keep them actual
                integrationRequestParameteres.TxnDateTime = DateTime.Now.ToString("yyMMddHHmmss");
                // The hmac is computed from the request object after its time is set: twelve
                // digits of server local time, two each for year, month, day, hour, minute and
                // second.
                integrationRequestParameteres.hmac = InvoiceCloudCommunicator.Instance.GetOrderStatusHmac(integrationRequestParameteres);

                ExternalRequest = JsonConvert.SerializeObject(integrationRequestParameteres);
                OrderStatusInqExRes integrationResponseParameteres =
                    InvoiceCloudCommunicator.Instance.SendRequest<OrderStatusInqExRes>(integrationRequestParameteres,
                                                                                InvoiceCloudCommunicatorServices.ActiveOrCheckStatus,
                                                                                    RequestLanguage, false);

                // check integration response for success
                if (!integrationResponseParameteres.Success)
                {
                    // The service's message is thrown as a business exception, but the catch below
                    // replaces it with the system-error text unless it equals
                    // MwServerConstants.InvalidRequest.
                    throw new SOLRANEXBusinessException(integrationResponseParameteres.Message);
                }

                // ExternalResponse is set only after the success check, so it holds only
                // successful replies.
                ExternalResponse = JsonConvert.SerializeObject(integrationResponseParameteres);

                // Handle response mapping
                responseParameter.OrderStatus = integrationResponseParameteres.OrderStatus;
                responseParameter.OrderStatusCode = integrationResponseParameteres.OrderStatusCode.ToString();
                responseParameter.TransactionRefNo = integrationResponseParameteres.TransactionRefNo;
                responseParameter.BraroNiaTxnSource = integrationResponseParameteres.BraroNiaTxnSource;
                // Success travels as text, "True" here and "False" in the catch.
                responseParameter.Success = true.ToString();

                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                // One catch handles every exception, business or system: the caller sees only the
                // invalid-request text when the message equals MwServerConstants.InvalidRequest,
                // and the system-error text otherwise.
                responseParameter.Success = false.ToString();
                string errorMessage;
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.InvalidRequest);
                }
                else
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.SystemError);
                }

                responseParameter.Message = errorMessage;
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                // Logs the exception against the communication log just saved; a positive error id
                // means an entry was created.
                long errorId = LogManager.LogException(ex, currCommunicationLog);
                if (errorId > 0)
                {
                    // The response was saved before this prefix was added, so when the log id is
                    // positive the prefixed response is encrypted with RC5DataEncryption and
                    // logged again against the same row.
                    errorMessage = string.Format(MwServerConstants.ErrorTicketFormat, errorId) + ":" + errorMessage;
                    responseParameter.Message = errorMessage;
                    if (currCommunicationLog > 0)
                    {
                        var internalResponse = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(null, internalResponse, null, null, 0, null, null, (int?)null, (int?)null, 0, null, currCommunicationLog);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the names of all missing fields into one message: missing first and third
        /// fields give ",A,C", and Trim(',') leaves "A,C". The throw is caught here, so the
        /// exception stays in validationEx and the method returns false.
        /// </summary>
        private bool ValidateRequiredFields(T requestParameter)
        {
            try
            {
                string requiredFieldsMisssing = string.Empty;

                if (string.IsNullOrWhiteSpace(requestParameter.CardAcceptorIDcode))
                    requiredFieldsMisssing += ("," + MwServerConstants.CardAcceptorIDcode);

                if (string.IsNullOrWhiteSpace(requestParameter.CardAcceptorTerminalID))
                    requiredFieldsMisssing += ("," + MwServerConstants.CardAcceptorTerminalID);

                if (string.IsNullOrWhiteSpace(requestParameter.DateTimeLocalTrxn))
                    requiredFieldsMisssing += ("," + MwServerConstants.DateTimeLocalTrxn);

                if (string.IsNullOrWhiteSpace(requestParameter.OrderId))
                    requiredFieldsMisssing += ("," + MwServerConstants.OrderId);

                // The secure hash is required only while SecureHashEnabled is on, the same flag
                // that makes BeforeExecute check it.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(requestParameter.SecureHash))
                    requiredFieldsMisssing += ("," + MwServerConstants.SecureHash);

                if (!string.IsNullOrWhiteSpace(requiredFieldsMisssing))
                {
                    requiredFieldsMisssing = requiredFieldsMisssing.Trim(',');
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, requiredFieldsMisssing));
                }
                else
                    return true;
            }
            catch (Exception exp)
            {
                validationEx = exp;
                LogManager.LogException(exp);
            }
            return false;
        }

        /// <summary>
        /// Recomputes the hash over the four required request fields, composed by
        /// SecureHashGenerator.ComposeData and keyed with MwServerConstants.TerminalSecretKey, and
        /// compares it with the request's SecureHash by exact, case-sensitive string equality. Any
        /// failure is caught, kept in validationEx and added to ListExceptionDetails, and the
        /// method returns false.
        /// </summary>
        private bool ValidateRequestSecureHash(T requestParameter)
        {
            try
            {
                Dictionary<string, string> requestParameters = new Dictionary<string, string>
                {
                    [MwServerConstants.CardAcceptorTerminalID] = requestParameter.CardAcceptorTerminalID,
                    [MwServerConstants.CardAcceptorIDcode] = requestParameter.CardAcceptorIDcode,
                    [MwServerConstants.DateTimeLocalTrxn] = requestParameter.DateTimeLocalTrxn,
                    [MwServerConstants.OrderId] = requestParameter.OrderId
                };

                string composedData = SecureHashGenerator.ComposeData(requestParameters);
                string generatedSecureHash = string.Empty;
                try
                {
                    generatedSecureHash = SecureHash.GenerateSecureHash(composedData, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception exp)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(exp));
                    // A failure to generate the hash is kept in ListExceptionDetails and replaced
                    // by SecureHashError, which the outer catch turns into a false result.
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // A mismatch throws InvalidRequest, so Execute later reports the invalid-request
                // text.
                if (requestParameter.SecureHash != generatedSecureHash)
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                ListExceptionDetails.Add(new ExceptionDetails(ex));
            }
            return false;
        }
    }
}
