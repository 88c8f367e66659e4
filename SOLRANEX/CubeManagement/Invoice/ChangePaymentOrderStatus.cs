/*
 * Sends a new status for a payment order to the invoice cloud ChangePaymentOrderStatus service,
 * reusing the cancel request and response types. ValidateRequest checks for an order id and, when
 * secure hashing is on, for an HMAC. BeforeExecute recomputes and compares the hash over the order
 * id and the transaction time. Execute rejects a request left invalid, picks the language, and
 * sends OrderId, OrderKey and Status. The service reply is serialized only after it reports
 * success. Both outcomes save a communication log, and failures also log the exception and may
 * gain a ticket prefix.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Common.Message.IntegrationMessages.Invoice;
using Framework.Core;
using Framework.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;

namespace SOLRANEX.CubeManagement.Invoice
{
    
    /// <summary>
    /// Change Payment Order Status Class.
    /// </summary>
    public class ChangePaymentOrderStatus : ChangePaymentOrderStatus<CancelPaymentOrderReq, CancelPaymentOrderRes>
    {
        
    }

    /// <summary>
    /// ChangePaymentOrderStatus
    /// </summary>
    public class ChangePaymentOrderStatus<T, R> : CubeOperationBase<T, R>
        where T : CancelPaymentOrderReq, new()
        where R : CancelPaymentOrderRes, new()
    {
        /// <summary>
        /// Receives the log row id through the out parameter of
        /// SaveCommunicationLogsAndExceptionLogs. The error path attaches the encrypted response
        /// only when this id is above zero.
        /// </summary>
        long currCommunicationLog;
        /// <summary>
        /// Shared verdict between the hooks. It starts false, ValidateRequest sets it, the hash
        /// check in BeforeExecute may clear it, and Execute throws while it is false.
        /// </summary>
        bool isRequestValid = false;
        long? bankId;
        Exception validationEx = null;

        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog communicationLog = new CommunicationLog
            {
                RequestDateTime = request.TxnDateTime,
            };
            return communicationLog;
        }

        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            // Skipped when field validation failed, so the hash is checked only when an order id
            // is present.
            if (isRequestValid)
            {
                FillInternalRequest(requestParameter);


                //if SecureHash enabled validate request SecureHash
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                {
                    // When hashing is off, the flag keeps the value from ValidateRequest.
                    isRequestValid = ValidateRequestSecureHash(requestParameter);
                }
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                if (!isRequestValid)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }

                string reqLang = requestParameter.RequestLanguage;
                // Exact, case-sensitive match with the Farsi enum name; anything else, including
                // null, selects English.
                if (!string.IsNullOrWhiteSpace(reqLang) && reqLang == CUBELang.Farsi.ToString())
                {
                    RequestLanguage = CUBELang.Farsi;
                }
                else
                {
                    RequestLanguage = CUBELang.English;
                }

                // Sets the culture on the current thread, so culture-aware formatting later on
                // this thread follows the chosen language.
                System.Threading.Thread.CurrentThread.CurrentCulture = GetCulture(RequestLanguage);


                CancelPaymentOrderExReq extendedRequest = new CancelPaymentOrderExReq
                {
                    OrderId = requestParameter.OrderId,
                    OrderKey = requestParameter.OrderKey,
                    Status = requestParameter.Status,
                };

                // Set before the call, so it is already filled if the call throws.
                ExternalRequest = JsonConvert.SerializeObject(extendedRequest);

                GetLastOrderExRes invoiceIntegrationRes = InvoiceCloudCommunicator.Instance.SendRequest<GetLastOrderExRes>(extendedRequest, InvoiceCloudCommunicatorServices.ChangePaymentOrderStatus, RequestLanguage, false);

                // The check comes before ExternalResponse is set. An unsuccessful reply therefore
                // leaves ExternalResponse unset, and its message is replaced by the generic
                // operation-failed text in the catch block.
                if (!invoiceIntegrationRes.Success)
                {
                    throw new SOLRANEXBusinessException(invoiceIntegrationRes.Message);
                }

                ExternalResponse = JsonConvert.SerializeObject(invoiceIntegrationRes);

                responseParameter.Success = true;
                responseParameter.Message = invoiceIntegrationRes.Message;

                InternalResponse = JsonConvert.SerializeObject(responseParameter);

                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

            }
            catch (Exception ex)
            {
                string errorMessage = string.Empty;

                responseParameter.Success = false;

                // Only the InvalidRequest message thrown for a failed validation gets the
                // validation-failed text; every other error gets the operation-failed text.
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.ValidationFailed);
                }
                else
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.OperationFailed);
                }

                responseParameter.Message = errorMessage;

                // Serialized before any ticket prefix is added, so it keeps the plain error text.
                InternalResponse = JsonConvert.SerializeObject(responseParameter);

                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

                long exceptionId = LogManager.LogException(ex, currCommunicationLog);
                // A positive exception id adds a ticket prefix built from ErrorTicketFormat, then
                // a colon, ahead of the message. Any other id leaves the message as it is.
                if (exceptionId > 0)
                {
                    errorMessage = string.Format(MwServerConstants.ErrorTicketFormat, exceptionId) + ":" + errorMessage;
                    responseParameter.Message = errorMessage;

                    // The encrypted copy of the response is stored against the log row, so it
                    // needs a positive row id.
                    if (currCommunicationLog > 0)
                    {
                        string encryptCubeMessageContent = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));
                        //Stores Outgoing Message In DB.
                        LogManager.LogCommunicationMessageAsync(null, encryptCubeMessageContent, null, null, 0, null, null, null,
                        null, 0, null, currCommunicationLog);
                    }
                }
            }
        }


        /// <summary>
        /// Lists every missing field in one error. Example: OrderId 0 alone yields just the OrderId
        /// constant once the leading comma is trimmed. With hashing on and a blank HMAC, the
        /// SecureHash constant follows after a comma. The error is caught here, kept in
        /// validationEx and logged, and the method returns false.
        /// </summary>
        private bool ValidateRequiredFields(T transaction)
        {
            try
            {
                string _fieldNamesValidationFailed = string.Empty;

                if (transaction.OrderId == 0)
                {
                    _fieldNamesValidationFailed += "," + MwServerConstants.OrderId;
                }
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(transaction.HMAC))
                {
                    _fieldNamesValidationFailed += "," + MwServerConstants.SecureHash;
                }

                if (!string.IsNullOrWhiteSpace(_fieldNamesValidationFailed))
                {
                    _fieldNamesValidationFailed = _fieldNamesValidationFailed.Trim(',');
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, _fieldNamesValidationFailed));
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
        /// Hashes the order id and transaction time with the terminal secret key constant and
        /// compares the result with HMAC by ordinal equality. Generation errors become
        /// SecureHashError and a mismatch becomes InvalidRequest. Both are caught, stored in
        /// validationEx and added to ListExceptionDetails, and the method returns false.
        /// </summary>
        private bool ValidateRequestSecureHash(T transaction)
        {
            try
            {
                Dictionary<string, string> lst = new Dictionary<string, string>();
                lst.Add(MwServerConstants.OrderId, transaction.OrderId.ToString());
                // A blank TxnDateTime is dropped by ComposeData, so the hash then covers only the
                // order id.
                lst.Add(MwServerConstants.DateTimeLocalTrxn, transaction.TxnDateTime);

                string plainText = ComposeData(lst);
                string secureHash = string.Empty;
                try
                {
                    secureHash = SecureHash.GenerateSecureHash(plainText, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception e)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(e));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                if (transaction.HMAC != secureHash)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }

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
        /// Joins key=value pairs with '&amp;' in key order and skips null or blank values. Example:
        /// {b:"2", a:"1"} gives "a=1&amp;b=2", and a null dictionary gives an empty string.
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
            {
                return string.Empty;
            }

            string parametersStr = string.Empty;

            requestParameters = requestParameters.OrderBy(pair => pair.Key)
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            foreach (var item in requestParameters)
            {
                if (item.Value != null && !string.IsNullOrWhiteSpace(item.Value))
                {
                    parametersStr += string.Format("{0}={1}&", item.Key, item.Value);
                }
            }

            // Removes the separator left after the last pair.
            return parametersStr.Trim('&');
        }
    }
}
