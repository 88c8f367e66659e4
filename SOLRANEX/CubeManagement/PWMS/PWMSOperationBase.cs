/*
 * Shared pipeline for PWMS operations. It validates the incoming request, resolves merchant,
 * terminal and bank configuration, lets a subclass call the host in CallPWMSHost, and logs the
 * exchange. ValidateRequest, BeforeExecute and Execute pass results only through isRequestValid
 * and validationEx, so they must run in that order. Each check runs only if the previous one
 * passed, and Execute will not call the host once the flag is false. Validation failures are
 * stored rather than thrown. Execute turns any exception into Success "False" with a user message
 * and logs it against the saved communication log.
 */
using Common.Constants;

using Common.Exceptions;

using Common.Message.CubeMessages.PWMS;

using Common.DbPropertyLayer;

using Framework.Manager;

using Framework.Core;

using SOLRANEX.DBHelper;

using Common.Message.IntegrationMessages.PWMS;

using System;


using Newtonsoft.Json;

using System.Collections.Generic;

using System.Linq;





using SOLRANEX.Security;



namespace SOLRANEX.CubeManagement.PWMS

{
    public abstract class PWMSOperationBase<T, R> : CubeOperationBase<T, R>

        where T : PWMSRequestBase, new()

        where R : PWMSResponseBase, new()

    {

        #region Properties

        /// <summary>
        /// Holds the id of the communication log saved in Execute. The exception log and the
        /// encrypted error response are attached to it.
        /// </summary>
        protected long currCommunicationLog;



        /// <summary>
        /// Set by ValidateRequest, then narrowed by each check in BeforeExecute.
        /// </summary>
        protected bool isRequestValid = false;

        protected long? bankId = null;

        /// <summary>
        /// Holds the cause of the failed check. Execute uses it as the inner exception of the
        /// invalid-request error.
        /// </summary>
        protected Exception validationEx;

        /// <summary>
        /// Filled by ValidateTerminalWithMerchant and read by subclasses when they build host
        /// requests. It is null until that check runs.
        /// </summary>
        protected Common.DbPropertyLayer.Merchant requestMerchant;

        protected Common.DbPropertyLayer.Terminal requestTerminal;

        /// <summary>
        /// Loaded with the merchant's BankId, or with 0 when BankId is missing.
        /// </summary>
        protected Common.DbPropertyLayer.BankConfiguration requestBankConfiguration;



        #endregion

        #region Methods

        /// <summary>
        /// Does nothing by default, so an operation that does not override it leaves the response
        /// untouched apart from Execute's logging.
        /// </summary>
        protected virtual void CallPWMSHost(T requestParameter, R responseParameter)

        {

        }

		/// <summary>
		/// The null-conditional reads let the log be filled even when the merchant or terminal
		/// lookup never ran or failed.
		/// </summary>
		public override Common.DbPropertyLayer.CommunicationLog FillCommunicationLogObj(T request)

        {

            var obj = new CommunicationLog { RequestDateTime = request.DateTimeLocalTrxn };

            obj.MerchantRefId = requestMerchant?.MerchantRefId;

            obj.TerminalNodeId = requestTerminal?.NodeId;

            return obj;

        }



        protected override void ValidateRequest(T requestParameter)

        {

            isRequestValid = ValidateRequiredFields(requestParameter);

            
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)

        {

            

            if (isRequestValid)

            {

                // Rejects a request whose terminal id and timestamp pair has already been
                // executed.
                isRequestValid = ValidateRequestReplay(requestParameter.CardAcceptorTerminalID, requestParameter.DateTimeLocalTrxn);

                if (isRequestValid)

                {

                    FillInternalRequest(requestParameter);



                    // The hash is checked before any merchant or terminal lookup. With hashing
                    // disabled the step is skipped and the flag carries over.
                    if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))

                    {

                        isRequestValid = ValidateRequestSecureHash(requestParameter);

                    }

                    if (isRequestValid)

                    {

                        // Also loads requestMerchant, requestTerminal and
                        // requestBankConfiguration, and writes the bank id into the bankId field.
                        isRequestValid = ValidateTerminalWithMerchant(requestParameter, out bankId);                       

                    }

                    
                }

                

            }



        }



        protected override void Execute(T requestParameter, R responseParameter)

        {

            try

            {

                if (!isRequestValid)

                {

                    // The InvalidRequest message is what lets the catch below choose the
                    // invalid-request text.
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);

                }

                CallPWMSHost(requestParameter, responseParameter);

               
                //  Serialize PWMS then pass to base.

                InternalResponse = JsonConvert.SerializeObject(responseParameter);

                base.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

            }

            catch (Exception ex)

            {

                // Wrap Returned Messages.

                responseParameter.Success = false.ToString();

                string errMsg;

                // Only an exception whose message equals InvalidRequest gets the invalid-request
                // text. Every other failure, including errors thrown by a subclass's host call,
                // gets the generic server-error text.
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))

                {

                    errMsg = GetErrorMessage(ErrorMessagesEnum.InvalidRequestError);

                }

                else

                {

                    errMsg = GetErrorMessage(ErrorMessagesEnum.ServerError);

                }

                responseParameter.Message = errMsg;

                InternalResponse = JsonConvert.SerializeObject(responseParameter);

                // The log is saved here too, because the try may have failed before its own save.
                base.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

                long txId = LogManager.LogException(ex, currCommunicationLog);

                // A positive exception log id is prefixed to the message using ErrorTicketFormat.
                // When a communication log exists, the updated response is encrypted with RC5 and
                // added to it.
                if (txId > 0)

                {

                    errMsg = string.Format(MwServerConstants.ErrorTicketFormat, txId) + ":" + errMsg;

                    responseParameter.Message = errMsg;

                    if (currCommunicationLog > 0)

                    {

                        string encryptedMessage = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));

                        LogManager.LogCommunicationMessageAsync(null, encryptedMessage, null, null, 0, null, null, null, null, 0, null, currCommunicationLog);

                    }

                }

            }

        }



        #endregion

        #region internal methods

        private bool ValidateRequestReplay(string terminalId, string requestDateTime)

        {

            try

            {

                decimal terminalIdNo;

                // An unparsable terminal id leaves terminalIdNo at 0, and the replay lookup then
                // runs with 0.
                decimal.TryParse(terminalId, out terminalIdNo);

                if (CommunicationLogDBHelper.CheckRequestReplay(terminalIdNo, requestDateTime))

                    throw new SOLRANEXBusinessException(MwServerConstants.RequestAlreadyExecuted);

                return true;

            }

            catch (Exception ex)

            {

                // The failure is logged at once with communication log id 0 and reported through
                // the false return.
                validationEx = ex;

                LogManager.LogException(ex, 0);

            }

            return false;



        }

        private bool ValidateRequiredFields(T transaction)

        {

            try

            {

                // Names of missing fields are appended with a leading comma, as in ",A,B".
                // Trim(',') then gives "A,B" for the error text.
                string errMsg = string.Empty;

                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorIDcode)) errMsg += "," + MwServerConstants.CardAcceptorIDcode;

                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorTerminalID)) errMsg += "," + MwServerConstants.CardAcceptorTerminalID;

                if (string.IsNullOrWhiteSpace(transaction.DateTimeLocalTrxn)) errMsg += "," + MwServerConstants.DateTimeLocalTrxn;

                // SecureHash is required only when secure hashing is switched on.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(transaction.SecureHash)) errMsg += "," + MwServerConstants.SecureHash;

                if (!string.IsNullOrWhiteSpace(errMsg))

                {

                    errMsg = errMsg.Trim(',');

                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, errMsg));

                }

                return true;

            }

            catch (Exception ex)

            {

                validationEx = ex;

                LogManager.LogException(ex, 0);

            }

            return false;



        }



        private bool ValidateRequestSecureHash(T transaction)

        {

            try

            {

                // Only terminal id, merchant id code and timestamp are signed. ComposeData sorts
                // them by key before hashing.
                Dictionary<string, string> pairs = new Dictionary<string, string>();

                pairs.Add(MwServerConstants.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);

                pairs.Add(MwServerConstants.CardAcceptorIDcode, transaction.CardAcceptorIDcode);

                pairs.Add(MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);

                string data = ComposeData(pairs);



                string secureData = string.Empty;

                try

                {

                    secureData = SecureHash.GenerateSecureHash(data, MwServerConstants.TerminalSecretKey);

                }

                catch (Exception hashEx)

                {

                    // A hashing failure records the original exception and then the
                    // SecureHashError, so both go into ListExceptionDetails.
                    ListExceptionDetails.Add(new ExceptionDetails(hashEx));

                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);

                }

                // Uses an exact, case-sensitive string comparison against the computed hash.
                if (transaction.SecureHash != secureData)

                {

                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);

                }

                

                return true;

            }

            catch (Exception ex)

            {

                validationEx = ex;

                // Unlike the replay and required-field checks, this adds the error to
                // ListExceptionDetails instead of calling LogManager.LogException.
                ListExceptionDetails.Add(new ExceptionDetails(ex));

            }

            return false;



        }

        private string ComposeData(Dictionary<string, string> requestParameters)

        {

            if (requestParameters == null)

            {

                return string.Empty;

            }

            string data = string.Empty;

            // Sorting by key makes the signed string independent of insertion order. For example,
            // {B=2, A=1} gives "A=1&B=2" once the trailing '&' is trimmed. A null or empty
            // dictionary gives an empty string.
            requestParameters = requestParameters.OrderBy(x => x.Key).ToDictionary(pair => pair.Key, pair => pair.Value);

            foreach (KeyValuePair<string, string> entry in requestParameters)

            {

                data += string.Format("{0}={1}&", entry.Key, entry.Value);

            }

            return data.Trim('&');

        }



        private bool ValidateTerminalWithMerchant(T transaction, out long? bankId)

        {

            bankId = null;

            try

            {

                // Non-numeric ids throw here and end in a false return.
                decimal terminalIdNo = Convert.ToDecimal(transaction.CardAcceptorTerminalID);

                decimal merchantIdNo = Convert.ToDecimal(transaction.CardAcceptorIDcode);

                requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(merchantIdNo);

                if (requestMerchant == null)

                {

                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);

                }

                // A merchant without a wallet account is rejected only in live.
                if (!requestMerchant.WalletAccountId.HasValue)

                {

                    if (Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName.Equals(EnvironmentName.Live.ToString()))

                    {

                        throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotWallet);

                    }

                }

                requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(terminalIdNo);

                // Loaded before the BankId check below, using key 0 when the merchant has no bank.
                requestBankConfiguration = CacheManager.Instance.GetBankConfiguration(requestMerchant.BankId.GetValueOrDefault());

                if (requestTerminal == null)

                {

                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);

                }



                // A non-Tahweel terminal is rejected only in live.
                if (!requestTerminal.IsTahweel)

                {

                    if (Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName.Equals(EnvironmentName.Live.ToString()))

                    {

                        throw new SOLRANEXBusinessException(MwServerConstants.InvalidTerminalChannel);

                    }

                }

                var terminalMerchant = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId);

                // The terminal must be linked to this merchant as its primary.
                if (terminalMerchant == null || !terminalMerchant.IsPrimary)

                {

                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);

                }



                if (!requestMerchant.BankId.HasValue)

                {

                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidMerchantBank);

                }

                bankId = requestMerchant.BankId;

                if (Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName.Equals(EnvironmentName.Live.ToString()))

                {

                    // In live, a terminal that is not of DigiQR type is replaced by the terminal
                    // at its DigQRNodeId (0 when unset). requestTerminal then points to that
                    // terminal for subclasses.
                    if (requestTerminal.TerminalTypeId.GetValueOrDefault() != (int)Common.Constants.TerminalTypesEnum.DigiQR)

                    {

                        requestTerminal = TerminalDBHelper.GetTerminal(requestTerminal.DigQRNodeId.GetValueOrDefault());

                        if (requestTerminal == null)

                        {

                            throw new SOLRANEXSystemException(MwServerConstants.InvalidDigiQrTerminal);

                        }

                    }

                }

                else

                {

                    // Outside live, the merchant must instead have IsCYDAREL set.
                    if (!requestMerchant.IsCYDAREL)

                    {

                        throw new SOLRANEXSystemException(MwServerConstants.InvalidDigiQrTerminal);

                    }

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

        #endregion

    }

}
