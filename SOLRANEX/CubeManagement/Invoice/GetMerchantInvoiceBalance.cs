/*
 * Answers a merchant's invoice-balance query. The request passes a required-field check, an
 * optional secure-hash check and a merchant/terminal ownership check. It is then sent to
 * InvoiceCloudCommunicator, and the balance fields of the reply are copied into the response.
 * ValidateRequest must run before Execute, because Execute reads the isRequestValid flag it sets
 * and otherwise rejects the request. Per-request state is kept in instance fields shared across
 * these steps. Any failure becomes an error message on the response instead of being rethrown, and
 * both paths save the communication log.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Common.Message.IntegrationMessages.Invoice;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace SOLRANEX.CubeManagement.Invoice
{
    /// <summary>
    /// Closes the generic operation over GetMerchantInvoiceBalanceReq and
    /// GetMerchantInvoiceBalanceRes without adding members.
    /// </summary>
    public class GetMerchantInvoiceBalance: GetMerchantInvoiceBalance<GetMerchantInvoiceBalanceReq, GetMerchantInvoiceBalanceRes>
    {
    }

    public class GetMerchantInvoiceBalance<T, R> : CubeOperationBase<T, R> where T : GetMerchantInvoiceBalanceReq, new() where R : GetMerchantInvoiceBalanceRes, new()
    {
        /// <summary>
        /// Receives the id from SaveCommunicationLogsAndExceptionLogs; the catch block links the
        /// exception log and the encrypted error response to it only when it is above zero.
        /// </summary>
        private long currCommunicationLog = 0;
        /// <summary>
        /// Starts false, so Execute rejects the request unless ValidateRequest set it true;
        /// ValidateRequestSecureHash may reset it to false.
        /// </summary>
        private bool isRequestValid = false;
        private long? bankId = null;
        /// <summary>
        /// Exception caught by either validation method, attached by Execute as the inner exception
        /// of the InvalidRequest error.
        /// </summary>
        private Exception validationEx;

        private Merchant requestMerchant=null;
        private Terminal requestTerminal = null;

        #region Override Methods
        /// <summary>
        /// Merchant and terminal are read with null-conditional access because they remain null
        /// when a request fails before ValidateTerminalWithMerchant resolves them.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog commLogObj = new CommunicationLog()
            {
                RequestDateTime = request.DateTimeLocalTrxn,                                
                MerchantRefId = requestMerchant?.MerchantRefId,
                TerminalNodeId = requestTerminal?.NodeId
            };

            return commLogObj;
        }

        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Convert.ToDecimal throws FormatException on a non-numeric id, which Execute reports as
        /// an unknown error. The lookups run merchant, then terminal, then their link, and the
        /// first missing one fails with a business exception. Each field is assigned as soon as its
        /// lookup succeeds.
        /// </summary>
        private void ValidateTerminalWithMerchant(T request)
        {
            decimal terminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            decimal merchantId = Convert.ToDecimal(request.CardAcceptorIDcode);
            requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId, false);
            if(requestMerchant == null)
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


        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {

                #region Security Validate
                if (isRequestValid)
                {
                    FillInternalRequest(requestParameter);

                    // Checked only when SecureHashEnabled is on, which is also the only case where
                    // ValidateRequiredFields demands SecureHash.
                    if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                    {
                        isRequestValid = ValidateRequestSecureHash(requestParameter);
                    }
                }
                if (isRequestValid)
                {
                    // Business exceptions from this call skip the InvalidRequest wrapper below and
                    // keep their own message for the client.
                    ValidateTerminalWithMerchant(requestParameter);
                }
                if (!isRequestValid)
                {
                    // The outer InvalidRequest message makes the catch block show the generic
                    // ErrorInRequest text, while validationEx keeps the real cause for the
                    // exception log.
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }

                #endregion

                #region Set Language
                string language = requestParameter.RequestLanguage;
                if (!string.IsNullOrWhiteSpace(language))
                {
                    // The match against the enum name is exact and case-sensitive, so any other
                    // value, even a lowercase variant, falls back to FA.
                    if (language == CUBELang.EN.ToString())
                    {
                        RequestLanguage = CUBELang.EN;
                    }
                    else
                    {
                        RequestLanguage = CUBELang.FA;
                    }
                }
                else
                {
                    RequestLanguage = CUBELang.FA;
                }
                Thread.CurrentThread.CurrentCulture = base.GetCulture(RequestLanguage);
                #endregion

                #region Business Logic
                // requestMerchant cannot be null here, since ValidateTerminalWithMerchant throws
                // when the lookup fails.
                if (!requestMerchant.IsInvoiceCloud)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotInvoice);
                }

                GetMerchantInvoiceBalanceExReq integrationRequest = new GetMerchantInvoiceBalanceExReq
                {
                    MerchantId = Convert.ToInt64(requestMerchant.MerchantId),
                    TerminalId = Convert.ToInt64(requestTerminal.TerminalId)
                };


                // ExternalRequest is set before sending, so it is already filled if SendRequest
                // throws.
                ExternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(integrationRequest);
                GetMerchantInvoiceBalanceExRes integrationResponse = InvoiceCloudCommunicator.Instance.SendRequest<GetMerchantInvoiceBalanceExRes>(integrationRequest, InvoiceCloudCommunicatorServices.GetMerchantInvoiceBalanceEx, RequestLanguage, true);

                ExternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(integrationResponse);
                // An unsuccessful reply becomes a business exception, so the integration's Message
                // reaches the client unchanged.
                if (!integrationResponse.Success)
                {
                    throw new SOLRANEXBusinessException(integrationResponse.Message);
                }

                responseParameter.DisplayData = integrationResponse.DisplayData;
                responseParameter.AvailableBalance = integrationResponse.AvailableBalance;
                responseParameter.AvaliableCreditLimit = integrationResponse.AvaliableCreditLimit;
                responseParameter.CreditDue = integrationResponse.CreditDue;

                if (responseParameter.DisplayData == null)
                {
                    responseParameter.DisplayData = string.Empty;
                }
                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);

                #endregion
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                // Every failure gets the InvalidRequest reason code. The message is the
                // ErrorInRequest text when the exception message equals InvalidRequest, the
                // exception's own text for business exceptions, and the UnKnownException text
                // otherwise.
                string displayMessage = string.Empty;
                responseParameter.MWActionCode = Convert.ToString((int)MwReasonCodes.InvalidRequest);
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    displayMessage = GetErrorMessage(ErrorMessagesEnum.ErrorInRequest);
                }
                else
                {
                    if (ex is SOLRANEXBusinessException)
                    {
                        displayMessage = ex.Message;
                    }
                    else
                    {
                        displayMessage = GetErrorMessage(ErrorMessagesEnum.UnKnownException);
                    }
                }
                responseParameter.MWMessage = displayMessage;

                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);

                // The logs are saved first so that currCommunicationLog holds the new entry's id
                // when LogException runs.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                long exLogId = LogManager.LogException(ex, currCommunicationLog);
                if (exLogId > 0)
                {
                    // The exception-log id is placed before the message using ErrorTicketFormat,
                    // followed by a colon and the original text.
                    displayMessage = string.Format(MwServerConstants.ErrorTicketFormat, exLogId) + ":" + displayMessage;
                    responseParameter.MWMessage = displayMessage;
                    if (currCommunicationLog > 0)
                    {
                        // The InternalResponse saved above lacks this prefix, so the updated
                        // response is encrypted with RC5DataEncryption and logged again against
                        // the same entry.
                        string cipheredResponse = RC5DataEncryption.EncryptData(Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(null, cipheredResponse, null, null, communicationLogId: currCommunicationLog);
                    }
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one comma list of missing fields; for example, both ids missing gives ",X,Y",
        /// which is trimmed to "X,Y" for RequestFieldsRequiredError. Its own exception is caught
        /// here, stored in validationEx and logged with id 0, since no communication log exists
        /// yet, and the method returns false.
        /// </summary>
        private bool ValidateRequiredFields(T request)
        {
            try
            {
                string requiredErrorMessage = string.Empty;
                if (string.IsNullOrWhiteSpace(request.CardAcceptorIDcode))
                {
                    requiredErrorMessage = requiredErrorMessage + "," + MwServerConstants.CardAcceptorIDcode;
                }
                if (string.IsNullOrWhiteSpace(request.CardAcceptorTerminalID))
                {
                    requiredErrorMessage = requiredErrorMessage + "," + MwServerConstants.CardAcceptorTerminalID;
                }
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(request.SecureHash))
                {
                    requiredErrorMessage = requiredErrorMessage + "," + MwServerConstants.SecureHash;
                }
                if (!string.IsNullOrWhiteSpace(requiredErrorMessage))
                {
                    requiredErrorMessage = requiredErrorMessage.Trim(',');
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, requiredErrorMessage));
                }
            }
            catch (Exception ex)
            {
                validationEx = ex;
                LogManager.LogException(ex, 0);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes terminal id, merchant id and DateTimeLocalTrxn, then compares the result exactly
        /// with request.SecureHash. A hash-generation failure is recorded and replaced by
        /// SecureHashError. That error or a mismatch is caught below, stored in validationEx and
        /// recorded, and the method returns false.
        /// </summary>
        private bool ValidateRequestSecureHash(T request)
        {
            try
            {
                Dictionary<string, string> hashData = new Dictionary<string, string>();
                hashData.Add(MwServerConstants.CardAcceptorTerminalID, request.CardAcceptorTerminalID);
                hashData.Add(MwServerConstants.CardAcceptorIDcode, request.CardAcceptorIDcode);
                hashData.Add(MwServerConstants.DateTimeLocalTrxn, request.DateTimeLocalTrxn);
                string plainText = ComposeData(hashData);
                string generatedSecureHash = string.Empty;
                try
                {
                    generatedSecureHash = SecureHash.GenerateSecureHash(plainText, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }
                if (request.SecureHash != generatedSecureHash)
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
        /// Keys are sorted with the default string comparer and entries with null or whitespace
        /// values are dropped. For example, A="1", B="", C="3" builds "A=1&amp;C=3&amp;", which is
        /// trimmed to "A=1&amp;C=3". A null dictionary yields an empty string.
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
            foreach (var keyValue in requestParameters)
            {
                if (keyValue.Value != null && !string.IsNullOrWhiteSpace(keyValue.Value))
                {
                    data += String.Format("{0}={1}&", keyValue.Key, keyValue.Value);
                }
            }
            return data.Trim('&');
        }
        #endregion
    }
}
