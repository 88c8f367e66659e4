/*
 * Attaches a signature image to a transaction that is already stored. ValidateRequest,
 * BeforeExecute and Execute share the isRequestValid flag and the validationEx exception. Required
 * fields are checked first, then replay of the same terminal and local time, then the secure hash
 * when enabled, then that the terminal belongs to the merchant. Execute finds the transaction by
 * STAN, IDs, batch, auth code and RRN, stores the Base64-decoded signature and sets a response
 * code and message. Both its success and error paths save the communication log. Errors are also
 * logged as exceptions, with a ticket prefix added when a handling ID comes back.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRANEX.CubeManagement
{
    public class UpdateSignature<T, R> : CubeOperationBase<T, R> where T : Common.Message.CubeMessages.TransactionSignature, new() where R : Common.Message.CubeMessages.SignatureResponseModel, new()
    {
        /// <summary>
        /// Communication log Id
        /// </summary>
        private long currCommunicationLog;

        /// <summary>
        /// valid request flag
        /// </summary>
        private bool isRequestValid;

        /// <summary>
        /// Validation exception object
        /// </summary>
        private Exception validationEx;

        /// <summary>
        /// merchant object
        /// </summary>
        private Merchant requestMerchant;

        /// <summary>
        /// terminal object
        /// </summary>
        private Terminal requestTerminal;

        #region CommndPattern methods

        /// <summary>
        /// Fill Communication Log object
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            // If the merchant and terminal lookups never ran or failed, both reference fields of
            // the log are null.
            var communicationLog = new CommunicationLog()
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                MerchantRefId = requestMerchant?.MerchantRefId,
                TerminalNodeId = requestTerminal?.NodeId
            };

            return communicationLog;
        }

        protected override void ValidateRequest(T requestParameter)
        {
            // Only stores the result; a failed check does not throw here, its exception is kept in
            // validationEx.
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Resolves merchant and terminal from the numeric request IDs and requires a link between
        /// them; each missing record throws a business exception that neither this method nor
        /// BeforeExecute catches.
        /// </summary>
        private void ValidateTerminalWithMerchant(T request)
        {
            var terminalId = Convert.ToDecimal(request.terminalID);
            var merchantId = Convert.ToDecimal(request.merchantID);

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

            // The link is looked up by the terminal's node ID and the merchant's reference ID, not
            // by the raw request IDs.
            var terminalMerchant = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId);
            if (terminalMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
            }

        }
        /// <summary>
        /// Executes the command pattern steps before the execution
        /// </summary>
        /// <param name="requestParameter">Request Object</param>
        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            // Relies on ValidateRequest having already set the flag; if required fields failed,
            // none of the later checks run.
            if (isRequestValid)
            {
                isRequestValid = ValidateRequestReplay(requestParameter.terminalID, requestParameter.DateTimeLocalTrxn);
                if (isRequestValid)
                {
                    this.FillInternalRequest(requestParameter);
                    // Hash checking is switched by configuration; when it is off, the hash is
                    // neither required by ValidateRequiredFields nor compared.
                    if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                    {
                        isRequestValid = ValidateRequestSecureHash(requestParameter);
                    }

                }
                if (isRequestValid)
                {
                    // Runs only if the replay check and, when enabled, the hash check passed; it
                    // throws rather than clearing the flag.
                    ValidateTerminalWithMerchant(requestParameter);
                }

            }



        }

        /// <summary>
        /// Executes the command pattern
        /// </summary>
        /// <param name="request">Request Object</param>
        /// <param name="response">Response Object</param>
        protected override void Execute(T request, R response)
        {

            try
            {

                // Any failed validation ends here as an exception whose message is InvalidRequest,
                // which the catch block maps to the invalid-request text.
                if (!isRequestValid)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }
                //Update signature 
                decimal terminalId = decimal.Parse(request.merchantID);
                // BatchID and RRN are parsed leniently, so text that isn't a number is passed to
                // the lookup as 0. The two IDs use decimal.Parse and throw instead, landing in the
                // catch block as an internal error.
                int.TryParse(request.BatchID, out int batchNumber);
                decimal merchantTerminalId = decimal.Parse(request.terminalID);
                string stan = request.STAN;

                decimal.TryParse(request.RRN, out decimal rrn);

                // The transaction must match STAN, both IDs, batch number, auth code and RRN
                // together.
                var transaction = TransactionDBHelper.GetTransactionForUpdateSignature(stan, terminalId, merchantTerminalId, batchNumber,request.AuthCode, rrn); 
                if (transaction != null)
                {
                    // sigData must be valid Base64; otherwise FromBase64String throws and the
                    // request ends as an internal error.
                    transaction.Signature = Convert.FromBase64String(request.sigData);
                    //update transaction signature
                    TransactionDBHelper.SaveTransaction(transaction);

                    response.ResponseCode = Convert.ToString((int)ActionCodeEnum.SucceededOrCompleted);
                    response.Message = string.Empty;
                }
                else
                {
                    // An unmatched transaction is answered as a business error without an
                    // exception, so no exception log or ticket is produced.
                    response.ResponseCode = Convert.ToString((int)ActionCodeEnum.BusinessError);
                    response.Message = GetErrorMessage(ErrorMessagesEnum.PWMSTransactionNotFound);
                }

                InternalResponse = JsonConvert.SerializeObject(response);

                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(request), out currCommunicationLog);

            }
            catch (Exception ex)
            {
                string msg = String.Empty;

                response.ResponseCode = Convert.ToString((int)ActionCodeEnum.BusinessError);

                // Only an exception whose message equals InvalidRequest, as thrown above for
                // failed validation, gets the invalid-request text; any other failure, such as bad
                // Base64, gets the internal-error text.
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    msg = GetErrorMessage(ErrorMessagesEnum.InvalidRequest);
                }
                else
                {
                    msg = GetErrorMessage(ErrorMessagesEnum.InternalError);
                }

                response.Message = msg;

                InternalResponse = JsonConvert.SerializeObject(response);

                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(request), out currCommunicationLog);

                // The exception is logged against the communication entry saved just above; a
                // positive handling ID is prefixed to the message through ErrorTicketFormat,
                // followed by ":".
                long handlingId = LogManager.LogException(ex, currCommunicationLog);

                if (handlingId > 0)
                {
                    msg = string.Format(MwServerConstants.ErrorTicketFormat, handlingId) + ":" + msg;

                    response.Message = msg;


                    if (currCommunicationLog > 0)
                    {
                        // The ticketed response is encrypted and added to the existing entry,
                        // because InternalResponse was serialized before the ticket was added.
                        string encryptedData = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(response));

                        LogManager.LogCommunicationMessageAsync(null, encryptedData, communicationLogId: currCommunicationLog);
                    }
                }
            }


        }

        #endregion CommndPattern methods

        /// <summary>
        /// Function to Validate request Replay
        /// </summary>
        /// <param name="requestParameter"></param>
        /// <returns></returns>
        private bool ValidateRequestReplay(string terminalId, string requestDateTime)
        {
            try
            {
                decimal terminalIdParsed;

                // A terminal ID that is not numeric is checked as 0 rather than rejected here.
                decimal.TryParse(terminalId, out terminalIdParsed);
                // When the terminal and local date-time are reported as already seen, the request
                // is refused as already executed.
                if (CommunicationLogDBHelper.CheckRequestReplay(terminalIdParsed, requestDateTime))
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.RequestAlreadyExecuted);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures are not rethrown; the exception is kept for Execute, logged, and false
                // is returned.
                validationEx = ex;
                LogManager.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Function to Validate required fields
        /// </summary>
        /// <returns></returns>
        private bool ValidateRequiredFields(Common.Message.CubeMessages.TransactionSignature transaction)
        {
            try
            {
                // Each missing field name is appended with a leading comma and the string is
                // trimmed once, so missing merchant and signature data give ",A,B" and then "A,B"
                // in the error text.
                string requiredParams = string.Empty;
                if (string.IsNullOrWhiteSpace(transaction.merchantID))
                {
                    requiredParams += $",{MwServerConstants.CardAcceptorIDcode}";
                }
                if (string.IsNullOrWhiteSpace(transaction.terminalID))
                {
                    requiredParams += $",{MwServerConstants.CardAcceptorTerminalID}";
                }
                if (string.IsNullOrWhiteSpace(transaction.sigData))
                {
                    requiredParams += $",{MwServerConstants.SignitaureData}";
                }
                // SecureHash is required only while hash checking is enabled.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(transaction.SecureHash))
                {
                    requiredParams += $",{MwServerConstants.SecureHash}";
                }

                if (!string.IsNullOrWhiteSpace(requiredParams))
                {
                    requiredParams = requiredParams.Trim(',');
                    throw new SOLRANEXSystemException(String.Format(MwServerConstants.RequestFieldsRequiredError, requiredParams));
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
        /// Function to Validate SecureHash
        /// </summary>
        /// <returns></returns>
        private bool ValidateRequestSecureHash(Common.Message.CubeMessages.TransactionSignature transaction)
        {
            try
            {
                // Terminal ID, merchant ID, RRN and local date-time are hashed; ComposeData drops
                // any of them that is blank.
                var dataToBeHashed = new Dictionary<string, string>
                {

                    { MwServerConstants.TID, transaction.terminalID },
                    { MwServerConstants.MID, transaction.merchantID },
                    { MwServerConstants.RRN, transaction.RRN.ToString() },
                    { MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn }
                };

                string dataToBeHashedStr = ComposeData(dataToBeHashed);
                string generatedSecureHash = string.Empty;
                try
                {
                    // A generation failure is recorded in ListExceptionDetails and turned into
                    // SecureHashError, which still ends as InvalidRequest in Execute.
                    generatedSecureHash = SecureHash.GenerateSecureHash(dataToBeHashedStr, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // The comparison is an exact, case-sensitive string match.
                if (transaction.SecureHash != generatedSecureHash)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }
                return true;

            }
            catch (Exception ex)
            {
                validationEx = ex;
                // Unlike the other validators, this one records into ListExceptionDetails instead
                // of calling LogManager.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
            }
            return false;
        }

        /// <summary>
        /// Compose SecureHash Data
        /// </summary>
        /// <param name="requestParameters"></param>
        /// <returns></returns>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            // A null dictionary yields an empty string.
            if (requestParameters == null)
            {
                return string.Empty;
            }
            string data = string.Empty;
            // Keys are sorted, so the result does not depend on insertion order. For example,
            // {b:"2", a:"1", c:" "} gives "a=1&b=2", because blank values are skipped and the
            // trailing "&" is trimmed.
            requestParameters = requestParameters.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value);

            foreach (KeyValuePair<string, string> item in requestParameters)
            {
                if (item.Value != null && !string.IsNullOrWhiteSpace(item.Value))
                {
                    data += $"{item.Key}={item.Value}&";
                }
            }
            return data.Trim('&');
        }
    }
}
