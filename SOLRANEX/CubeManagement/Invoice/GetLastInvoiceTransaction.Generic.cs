/*
 * Asks the invoice cloud GetLastInvoice service for display data for a merchant and terminal.
 * ValidateRequest only checks the required fields. Execute then, in order, checks the secure hash
 * over the terminal id, merchant code and local transaction time, and confirms that the merchant,
 * the terminal and their link exist. It then picks the language, rejects merchants not enabled for
 * invoice cloud, and sends the stored merchant and terminal ids. The merchant and terminal found
 * during the lookups are kept in fields and reused for the outgoing request and the communication
 * log. Failures set a Failed action code and a message; business-exception text is passed through
 * unchanged.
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
    /// Get Last Invoice Transaction Operation implements the operation functionality of getting last invoice transaction.
    /// </summary>
    /// <seealso cref="Framework.Core.CubeOperationBase{T, R}" />
    public class GetLastInvoiceTransaction<T, R> : CubeOperationBase<T, R>
        where T : GetLastInvoiceTransactionReq, new()
        where R : GetLastInvoiceTransactionRes, new()
    {
        long currCommunicationLog;
        bool isRequestValid = false;
        long? bankId;
        Exception validationEx = null;
        /// <summary>
        /// Set by ValidateTerminalWithMerchant and read later in Execute and
        /// FillCommunicationLogObj. It stays null when the request fails before the lookup.
        /// </summary>
        Merchant requestMerchant = null;
        Terminal requestTerminal = null;

        /// <summary>
        /// Null-conditional access lets this run after an early failure. The log then holds only
        /// the timestamp, without merchant or terminal ids.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog communicationLog = new CommunicationLog
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                MerchantRefId = requestMerchant?.MerchantRefId,
                TerminalNodeId = requestTerminal?.NodeId
            };
            return communicationLog;
        }

        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Checks in order that the merchant exists, that the terminal exists, and that the two are
        /// linked by the terminal's NodeId and the merchant's MerchantRefId. At the first miss it
        /// throws a business exception with its own message, so the caller sees that text.
        /// </summary>
        private void ValidateTerminalWithMerchant(T request)
        {
            // Convert.ToDecimal throws FormatException or OverflowException on text that is not an
            // in-range number. Those are not business exceptions, so the caller gets the generic
            // operation-failed text.
            decimal terminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            decimal merchantId = Convert.ToDecimal(request.CardAcceptorIDcode);
            requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId, false);
            if (requestMerchant == null) {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }

            requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(terminalId);            
            if (requestTerminal == null) {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
            }

            var terminalMerch = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId);
            if (terminalMerch == null) {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // The hash check runs inside the try, so an error here becomes an error response.
                if (isRequestValid)
                {
                    FillInternalRequest(requestParameter);

                    //if SecureHash enabled validate request SecureHash
                    if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                    {
                        isRequestValid = ValidateRequestSecureHash(requestParameter);
                    }
                }

                // The lookups run only when the fields and the hash are valid. They report
                // problems by throwing rather than through isRequestValid.
                if (isRequestValid)
                {
                    ValidateTerminalWithMerchant(requestParameter);
                }

                if (!isRequestValid)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }


                string reqLang = requestParameter.RequestLanguage;
                if (!string.IsNullOrWhiteSpace(reqLang) && reqLang == CUBELang.Farsi.ToString())
                {
                    RequestLanguage = CUBELang.Farsi;
                }
                else
                {
                    RequestLanguage = CUBELang.English;
                }

                System.Threading.Thread.CurrentThread.CurrentCulture = GetCulture(RequestLanguage);

                // requestMerchant is not null here, because ValidateTerminalWithMerchant either
                // set it or threw.
                if (!requestMerchant.IsInvoiceCloud)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotInvoice);
                }

                // IncludeAll is always sent as true. The ids come from the stored records, not
                // from the request text.
                GetLastInvoiceTransactionExReq extendedRequest = new GetLastInvoiceTransactionExReq
                {
                    MerchantId = Convert.ToInt64(requestMerchant.MerchantId),
                    TerminalId = Convert.ToInt64(requestTerminal.TerminalId),
                    IncludeAll = true
                };

                ExternalRequest = JsonConvert.SerializeObject(extendedRequest);

                GetLastInvoiceTransactionExRes invoiceIntegrationRes = InvoiceCloudCommunicator.Instance.SendRequest<GetLastInvoiceTransactionExRes>(extendedRequest, InvoiceCloudCommunicatorServices.GetLastInvoice, RequestLanguage);

                ExternalResponse = JsonConvert.SerializeObject(invoiceIntegrationRes);

                if (!invoiceIntegrationRes.Success)
                {
                    throw new SOLRANEXBusinessException(invoiceIntegrationRes.Message);
                }

                // A null DisplayData is replaced with an empty string, so the serialized response
                // carries a string.
                responseParameter.DisplayData = invoiceIntegrationRes.DisplayData;

                if (responseParameter.DisplayData == null) {
                    responseParameter.DisplayData = string.Empty;
                }

                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

            }
            catch (Exception ex)
            {
                string errorMessage = string.Empty;

                // Stores the integer value of the Failed code as text. In this method it is set
                // only on the error path.
                responseParameter.MWActionCode = System.Convert.ToString((int)CUBEActionCode.Failed);

                // The InvalidRequest check runs first. Business exceptions then pass their own
                // message to the caller: missing merchant, missing terminal, missing link,
                // merchant not enabled, or an unsuccessful service reply. Anything else gets the
                // operation-failed text.
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.ValidationFailed);
                }
                else if (ex is SOLRANEXBusinessException)
                {
                    errorMessage = ex.Message;
                }
                else
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.OperationFailed);
                }

                responseParameter.MWMessage = errorMessage;

                InternalResponse = JsonConvert.SerializeObject(responseParameter);

                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

                long exceptionId = LogManager.LogException(ex, currCommunicationLog);
                // A positive exception id prefixes MWMessage with the ticket and a colon. The
                // InternalResponse serialized above keeps the message without the prefix.
                if (exceptionId > 0)
                {
                    errorMessage = string.Format(MwServerConstants.ErrorTicketFormat, exceptionId) + ":" + errorMessage;
                    responseParameter.MWMessage = errorMessage;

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
        /// Requires the merchant code and terminal id, plus SecureHash when hashing is on. Example:
        /// both ids missing gives the two constant names separated by a comma once the leading
        /// comma is trimmed. The error is caught here, kept in validationEx and logged, and the
        /// method returns false.
        /// </summary>
        private bool ValidateRequiredFields(T request)
        {
            try
            {
                string _fieldNamesValidationFailed = string.Empty;

                if (string.IsNullOrWhiteSpace(request.CardAcceptorIDcode))
                {
                    _fieldNamesValidationFailed += "," + MwServerConstants.CardAcceptorIDcode;
                }
                if (string.IsNullOrWhiteSpace(request.CardAcceptorTerminalID))
                {
                    _fieldNamesValidationFailed += "," + MwServerConstants.CardAcceptorTerminalID;
                }
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(request.SecureHash))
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
        /// Hashes the terminal id, merchant code and local transaction time with the terminal
        /// secret key constant and compares the result with SecureHash by ordinal equality.
        /// Generation errors become SecureHashError and a mismatch becomes InvalidRequest. Both are
        /// stored in validationEx and ListExceptionDetails, and the method returns false.
        /// </summary>
        private bool ValidateRequestSecureHash(T request)
        {
            try
            {
                Dictionary<string, string> lst = new Dictionary<string, string>();
                lst.Add(MwServerConstants.CardAcceptorTerminalID, request.CardAcceptorTerminalID);
                lst.Add(MwServerConstants.CardAcceptorIDcode, request.CardAcceptorIDcode);
                lst.Add(MwServerConstants.DateTimeLocalTrxn, request.DateTimeLocalTrxn);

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

                if (request.SecureHash != secureHash)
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
        /// Joins key=value pairs with '&amp;' in key order and leaves out null or blank values, so
        /// a blank transaction time is not hashed. Example: {b:"2", a:"1", c:""} gives
        /// "a=1&amp;b=2".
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

            // Removes the trailing separator; an input whose values are all blank gives an empty
            // string.
            return parametersStr.Trim('&');
        }
    }
}
