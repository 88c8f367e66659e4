/*
 * Answers a request for a terminal's last order by passing it to the invoice cloud service and
 * mapping the reply into the response. ValidateRequest records in isRequestValid whether the
 * required fields are present. BeforeExecute then fills the internal request and, when
 * configuration enables secure hashing, checks the HMAC over the terminal id and transaction time.
 * Execute either throws on an invalid request or looks up the terminal, calls the service and
 * copies the reply's fields into the response. State passes between these steps through instance
 * fields, so they must run in that order on one instance, and every outcome ends with a saved
 * communication log.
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
using System.Collections.Generic;
using SOLRANEX.Utilities;
using System.Linq;

namespace SOLRANEX.CubeManagement.Invoice
{
    public class GetTerminalLastOrder<T, R> : CubeOperationBase<T, R>
            where T : GetLastOrderReq, new()
            where R : GetLastOrderRes, new()
    {
        /// <summary>
        /// Id of the communication log row saved by SaveCommunicationLogsAndExceptionLogs; the
        /// catch branches use it to log the exception and the ticketed response against that row.
        /// </summary>
        long currCommunicationLog;
        /// <summary>
        /// Set by ValidateRequest and turned false by a failed hash check in BeforeExecute; while
        /// it is false, Execute rejects the request.
        /// </summary>
        bool isRequestValid = false;
        long? bankId = null;
        /// <summary>
        /// Keeps the exception from a failed field or hash check so Execute can pass it on as the
        /// inner exception of the invalid-request error.
        /// </summary>
        Exception validationEx;
        /// <summary>
        /// Stays null until Execute finds the terminal, so a log entry made after an earlier
        /// failure has no terminal node id.
        /// </summary>
        Terminal terminalDetails;

        /// <summary>
        /// Reads terminalDetails as it stands at call time: if the lookup has not run or found
        /// nothing, TerminalNodeId is null.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            return new CommunicationLog
            {
                RequestDateTime = request.TxnDateTime,
                TerminalNodeId = (terminalDetails == null ? (int?)null : terminalDetails.NodeId)
            };
        }

        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Runs only when the required fields were present; a hash mismatch here sets
        /// isRequestValid to false, so Execute fails the request.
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
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // A saved validation failure is rethrown as a system exception, so the
                // SOLRANEXSystemException branch below handles it.
                if (!isRequestValid)
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);

                string requestLanguage = requestParameter.RequestLanguage;
                // Only a value equal to the name of CUBELang.AR selects Arabic; null, blank or any
                // other text, including the same name in another letter case, falls back to
                // English.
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

                // Convert.ToDecimal throws a FormatException on a non-numeric terminal id, which
                // ends in the general catch with the system-error message.
                terminalDetails = TerminalDBHelper.GetTerminalByTerminalId(Convert.ToDecimal(requestParameter.TerminalId));
                // An unknown terminal is a business error, so its message is returned as is and no
                // error ticket is logged.
                if (terminalDetails == null)
                {
                    throw new SOLRANEXBusinessException(InvoiceCloudCommunicatorErrorsConstants.InvalidInitiateOrderTerminalId);
                }

                GetLastOrderExReq integrationRequestParameteres = new GetLastOrderExReq
                {
                    TerminalId = Convert.ToInt64(requestParameter.TerminalId),
                };

                // The outgoing request is stored before the call and the reply right after it, so
                // the reply is kept even when it reports failure.
                ExternalRequest = JsonConvert.SerializeObject(integrationRequestParameteres);
                GetLastOrderExRes integrationResponseParameteres = InvoiceCloudCommunicator.Instance.SendRequest<GetLastOrderExRes>(
                                                                                integrationRequestParameteres,
                                                                                InvoiceCloudCommunicatorServices.LastOrEmpty,
                                                                                RequestLanguage, false);

                ExternalResponse = JsonConvert.SerializeObject(integrationResponseParameteres);
                // A reply with Success false becomes a business error that carries the service's
                // own message.
                if (!integrationResponseParameteres.Success)
                {
                    throw new SOLRANEXBusinessException(integrationResponseParameteres.Message);
                }

                // Handle response mapping
                responseParameter.TerminalId = integrationResponseParameteres.TerminalId.ToString("0");
                responseParameter.OrderId = integrationResponseParameteres.OrderId.ToString();
                responseParameter.PayerName = integrationResponseParameteres.PayerName;
                responseParameter.PaymentMethod = integrationResponseParameteres.PaymentMethod.ToString();
                // The "0" format writes the numeric ids as whole numbers, with no group separators
                // and no decimals.
                responseParameter.MerchantId = integrationResponseParameteres.MerchantId.ToString("0");
                // The amount is sent in minor units: 12.50 becomes "1250", and any fraction left
                // after multiplying by 100 is rounded away by the "0" format.
                responseParameter.Amount = (integrationResponseParameteres.Amount * 100).ToString("0");

                // Success travels as text, "True" here and "False" in the catch branches, through
                // bool.ToString.
                responseParameter.Success = true.ToString();
                responseParameter.Message = integrationResponseParameteres.Message;

                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (SOLRANEXBusinessException exp)
            {
                // A business failure is added to ListExceptionDetails and reported with its own
                // message; no LogException call and no error ticket follow.
                ListExceptionDetails.Add(new ExceptionDetails(exp));
                responseParameter.Success = false.ToString();
                string message = exp.Message;
                responseParameter.Message = message;
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (SOLRANEXSystemException psExp)
            {
                // Handles system exceptions, including the invalid-request one thrown at the top
                // of the try, and returns their own message.
                responseParameter.Success = false.ToString();
                string message = psExp.Message;
                responseParameter.Message = message;
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                // Logs the exception against the communication log just saved; a positive error id
                // means an entry was created.
                long errorId = LogManager.LogException(psExp, currCommunicationLog);
                if (errorId > 0)
                {
                    // The response was saved before this prefix was added, so when the log id is
                    // positive the prefixed response is encrypted with RC5DataEncryption and
                    // logged again against the same row.
                    message = string.Format(MwServerConstants.ErrorTicketFormat, errorId) + ":" + message;
                    responseParameter.Message = message;
                    if (currCommunicationLog > 0)
                    {
                        var internalResponse = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(null, internalResponse, null, null, 0, null, null, (int?)null, (int?)null, 0, null, currCommunicationLog);
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = string.Empty;
                responseParameter.Success = false.ToString();
                // Any other exception, such as a FormatException from the terminal id, gets the
                // invalid-request text only when its message equals
                // MwServerConstants.InvalidRequest, and the system-error text otherwise.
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
                long errorId = LogManager.LogException(ex, currCommunicationLog);
                if (errorId > 0)
                {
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
        /// Collects the names of all missing fields into one message: with both fields missing the
        /// text grows to ",A,B", and Trim(',') leaves "A,B". The throw is caught right here, so the
        /// exception stays in validationEx and the method returns false instead of throwing.
        /// </summary>
        private bool ValidateRequiredFields(T transaction)
        {
            try
            {
                string requiredFieldsMisssing = string.Empty;

                if (string.IsNullOrWhiteSpace(transaction.TerminalId))
                    requiredFieldsMisssing += ("," + MwServerConstants.CardAcceptorTerminalID);

                // The HMAC is required only while SecureHashEnabled is on, the same flag that
                // makes BeforeExecute check it.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(transaction.HMAC))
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
        /// Recomputes the hash over the terminal id and transaction time, keyed with
        /// MwServerConstants.TerminalSecretKey, and compares it with the request's HMAC by exact,
        /// case-sensitive string equality. A failure to generate the hash becomes SecureHashError
        /// and a mismatch becomes InvalidRequest. Both are caught, kept in validationEx and added
        /// to ListExceptionDetails, and the method returns false.
        /// </summary>
        private bool ValidateRequestSecureHash(T transaction)
        {
            try
            {
                Dictionary<string, string> requestParameters = new Dictionary<string, string>();
                requestParameters.Add(MwServerConstants.CardAcceptorTerminalID, transaction.TerminalId);
                // TxnDateTime is not a required field; when it is blank, ComposeData leaves it out
                // of the hashed text.
                requestParameters.Add(MwServerConstants.DateTimeLocalTrxn, transaction.TxnDateTime);

                string composedData = ComposeData(requestParameters);
                string generatedSecureHash = string.Empty;
                try
                {
                    generatedSecureHash = SecureHash.GenerateSecureHash(composedData, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception exp)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(exp));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                if (transaction.HMAC != generatedSecureHash)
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

        /// <summary>
        /// Builds the text that gets hashed: pairs sorted by key, written as key=value and joined
        /// with "&amp;", with null or blank values skipped. For {"b":"2","a":"1","c":""} the result
        /// is "a=1&amp;b=2". A null dictionary, or one whose values are all blank, gives the empty
        /// string.
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
                return string.Empty;

            string originalRequestParameters = string.Empty;
            // sort the dictionary by key
            requestParameters = requestParameters.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value);
            // Sorting makes the text independent of the order in which pairs were added; OrderBy
            // compares keys with the default string comparer, which is culture-sensitive.
            foreach (var pair in requestParameters)
            {
                if (pair.Value != null && !string.IsNullOrWhiteSpace(pair.Value))
                    originalRequestParameters += string.Format("{0}={1}&", pair.Key, pair.Value);
            }

            // Removes the "&" left after the last pair.
            return originalRequestParameters.Trim('&');
        }
    }
}
