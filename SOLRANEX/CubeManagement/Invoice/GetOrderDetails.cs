/*
 * Looks up an InvoiceCloud order for a terminal and returns its amount, currency, reference and
 * payer name, but only while the order is still payable. ValidateRequest, BeforeExecute and
 * Execute must run in that order. The first checks required fields. BeforeExecute checks the
 * optional secure hash and that the terminal belongs to the merchant. Execute queries the host and
 * fills the response. Private fields pass the validation outcome and the resolved merchant and
 * terminal between these stages. Exceptions inside Execute's try block become a Failed action code
 * and a message on the response.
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
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Closes the generic operation over the plain GetOrderDetailsReq and GetOrderDetailsRes
    /// message types.
    /// </summary>
    public class GetOrderDetails : GetOrderDetails<GetOrderDetailsReq, GetOrderDetailsRes>
    {
    }
    public class GetOrderDetails<T, R> : CubeOperationBase<T, R>
        where T : GetOrderDetailsReq, new()
        where R : GetOrderDetailsRes, new()
    {
        /// <summary>
        /// Id of the communication log row written by SaveCommunicationLogsAndExceptionLogs. It is
        /// passed to LogException, and the extra encrypted response is logged only when it is above
        /// zero.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// Starts false, so Execute rejects the request if ValidateRequest never ran; BeforeExecute
        /// can only turn it from true to false.
        /// </summary>
        private bool isRequestValid;
        private long? bankId;
        /// <summary>
        /// Cause recorded by a validator that returned false; Execute attaches it as the inner
        /// exception of its InvalidRequest error.
        /// </summary>
        private Exception validationEx;
        /// <summary>
        /// Set by ValidateTerminalWithMerchant and read by FillCommunicationLogObj. They stay null
        /// when validation stops earlier, and the log then gets null merchant and terminal ids.
        /// </summary>
        private Merchant requestMerchant;
        private Terminal requestTerminal;

        /// <summary>
        /// Usable on both the success and failure paths of Execute, because it only adds whatever
        /// merchant and terminal were resolved so far to the request's local time.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog comLog = new CommunicationLog
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                MerchantRefId=requestMerchant == null ? null : (int?)requestMerchant.MerchantRefId,
                TerminalNodeId=requestTerminal==null ? null : (int?)requestTerminal.NodeId,
            };
            return comLog;
        }

        /// <summary>
        /// Resolves the merchant and terminal from their numeric ids and requires a
        /// terminal-merchant link between them, throwing a business exception at the first check
        /// that fails. It runs from BeforeExecute, so its exceptions, including a FormatException
        /// from a non-numeric id, do not pass through Execute's catch block.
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

        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }
        
        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            if (isRequestValid)
            {
                FillInternalRequest(requestParameter);
                // The same SecureHashEnabled setting also decides whether ValidateRequiredFields
                // demands SecureHash, so the field check and the hash check switch on and off
                // together.
                bool isSecureHashEnabled = SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled);
                if (isSecureHashEnabled)
                {
                    isRequestValid = ValidateRequestSecureHash(requestParameter);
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
                // Earlier validation failures all arrive here as the InvalidRequest message, which
                // the catch block maps to the InvalidRequestError text.
                if (!isRequestValid)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }

                string requestLang = requestParameter.RequestLanguage;
                // Only an exact match with the ARB enum name selects Arabic; blank or any other
                // value falls back to English. The thread culture switched below also governs how
                // Convert.ToString formats the response values.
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

                if (merchant==null)
                {
                    throw new SOLRANEXBusinessException(InvoiceCloudCommunicatorErrorsConstants.InvalidFetchBillerMerchantId);
                }

                // The merchant must be flagged for InvoiceCloud before the host is contacted at
                // all.
                if(merchant.IsInvoiceCloud==false)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotInvoice);
                }    

                OrderDetailsInqExternalReq request = new OrderDetailsInqExternalReq
                {
                    OrderId = requestParameter.OrderId,                  
                    MobileNumber = requestParameter.MobileNumber,
                    PaymentMethodFromLightBox = null,
                    MerchantId = Convert.ToInt64(merchant.MerchantId)
                };

                ExternalRequest = JsonConvert.SerializeObject(request);
                var response = InvoiceCloudCommunicator.Instance.SendRequest<OrderDetailsInqExternalRes>(request, InvoiceCloudCommunicatorServices.Lookup_OrderDetails, this.RequestLanguage);
                // A null reply counts as a connection failure. A reply with Success false passes
                // the host's own message back as a business error.
                if (response == null)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
                }
                ExternalResponse = JsonConvert.SerializeObject(response);
                if (!response.Success)
                {
                    throw new SOLRANEXBusinessException(response.Message);
                }
                // Only NotPaid, Expired and ExpiredButPartiallyPaid orders are returned; any other
                // status gets the OrderAlreadypaid message.
                if(response.OrderStatus!=OrderStatus.NotPaid && response.OrderStatus != OrderStatus.Expired && response.OrderStatus != OrderStatus.ExpiredButPartiallyPaid)
                {
                    throw new SOLRANEXBusinessException(GetErrorMessage(ErrorMessagesEnum.OrderAlreadypaid));
                }

                GetOrderDetailsRes Temp = (GetOrderDetailsRes)responseParameter;
                // The host amount is multiplied by 100 before it becomes text, so an order of 12.5
                // becomes 1250.
                Temp.AmountTrxn = Convert.ToString(response.Amount*100);
                responseParameter.BillerRefNumber = response.BillerRefNumber;
                Temp.Currency = Convert.ToString(response.Currency);
                Temp.OrderId = Convert.ToString(response.Id);
                responseParameter.AccountName = response.PayerName;
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                string mwMessage = string.Empty;
                // Every failure sets the Failed action code. InvalidRequest errors get the
                // InvalidRequestError text and other errors the generic text, and a business
                // exception overrides both with its own message.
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
                // The log is saved first so LogException can tie the exception to the new
                // communication log id.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                long ticket = LogManager.LogException(ex, currCommunicationLog);
                // Only non-business errors with a positive ticket get the ticket prefixed. With
                // ticket 42, the message becomes ErrorTicketFormat filled with 42, a colon, and
                // then the earlier message. The updated response is then RC5-encrypted and logged
                // against the same communication log.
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
        /// Collects every missing field rather than stopping at the first. Two missing ids build
        /// ",X,Y", which is trimmed to "X,Y" for the error text. The exception is caught here, kept
        /// in validationEx and logged, and false is returned.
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
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError,message));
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
        /// Recomputes the hash over the terminal id, merchant id and local time, and returns false
        /// on a mismatch or on any error. A failure inside hash generation is recorded and then
        /// replaced with SecureHashError, which the outer catch records again and stores in
        /// validationEx.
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
        /// Joins key=value pairs with '&amp;' in key order and drops null or blank values together
        /// with their keys. For b="2", a="1", c=" " the result is "a=1&amp;b=2": each pair ends in
        /// '&amp;', and the final one is trimmed off. A null dictionary gives an empty string.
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
    }

}
