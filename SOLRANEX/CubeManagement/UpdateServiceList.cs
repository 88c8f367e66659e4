/*
 * Checks a services-list update request, forwards it to a host looked up by ID, copies the reply
 * into the response, and records the exchange in communication and exception logs. ValidateRequest
 * runs the required-field check. BeforeExecute then runs, in order, the replay check,
 * FillInternalRequest, an optional secure-hash check and the terminal/merchant lookup, and each
 * step runs only while the previous ones passed. Execute reads the outcome from the instance
 * fields, so these calls must run in that order on one instance. Any failure in Execute is turned
 * into an error action code and status text, logged, and tagged with a handling id when one is
 * returned.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BEEMessages;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace SOLRANEX.CubeManagement
{
    public class UpdateServiceList<T, R> : CubeOperationBase<T, R> where T : BEEServicesListReq, new() where R : BEEServicesListRes, new()
    {
        /// <summary>
        /// Set by SaveCommunicationLogsAndExceptionLogs; the catch block in Execute uses it to link
        /// the exception log and the encrypted response to the same log row, and only when it is
        /// above zero.
        /// </summary>
        private long communicationLogId;
        /// <summary>
        /// Holds the exception caught by the most recent failed validation step, and becomes the
        /// inner exception of the InvalidRequest error thrown in Execute.
        /// </summary>
        private Exception validationEx;
        /// <summary>
        /// Gate shared by the validation chain: once false, later checks are skipped and Execute
        /// throws.
        /// </summary>
        private bool isRequestValid;

        /// <summary>
        /// Null until ValidateTerminalWithMerchant finds the merchant, so the communication log may
        /// lack merchant and terminal data when validation stopped earlier.
        /// </summary>
        private Merchant requestMerchant;

        private Terminal requestTerminal;

        /// <summary>
        /// Fill Communication Log object
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            // The null-conditional reads let the log be written even when the merchant or terminal
            // lookup never ran or failed.
            var communicationLog = new CommunicationLog()
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                MerchantRefId = requestMerchant?.MerchantRefId,
                TerminalNodeId = requestTerminal?.NodeId
            };

            return communicationLog;
        }
        private void ValidateTerminalWithMerchant(T request)
        {
            // A non-numeric ID makes Convert.ToDecimal throw a FormatException, which is not
            // caught here.
            var terminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            var merchantId = Convert.ToDecimal(request.CardAcceptorIDcode);

            // Merchant, then terminal, then their link are checked, each failure throwing its own
            // business error. Unlike the other checks, this one throws instead of returning false,
            // so it leaves BeforeExecute by exception.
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

            // The link lookup uses the loaded terminal's NodeId and the merchant's MerchantRefId,
            // not the raw request IDs.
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

        /// <summary>
        /// Executes the command pattern steps before the execution
        /// </summary>
        /// <param name="requestParameter">Request Object</param>
        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {

            if (isRequestValid)
            {
                // A replay is rejected before any hashing or database lookup of merchant or
                // terminal takes place.
                isRequestValid = ValidateRequestReplay(requestParameter.CardAcceptorTerminalID, requestParameter.DateTimeLocalTrxn);
            }
            if (isRequestValid)
            {
                // FillInternalRequest runs only after the field and replay checks have passed.
                this.FillInternalRequest(requestParameter);
                // The hash is checked only when the SecureHashEnabled configuration flag is true;
                // otherwise the request passes straight to the terminal/merchant check.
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

        /// <summary>
        /// Executes the command pattern
        /// </summary>
        /// <param name="request">Request Object</param>
        /// <param name="response">Response Object</param>
        protected override void Execute(T request, R response)
        {
            try
            {
                if (!isRequestValid)
                {
                    // The message InvalidRequest is what the catch block below matches to choose
                    // the invalid-request error text.
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }


                var beeSHost = MWServer.Instance.HostsFactory.GetHost(BEEConstants.BEESHostID);
                if (beeSHost == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.HostNotExist);
                }
                try
                {
                    // A failure while converting the request to text is recorded in
                    // ListExceptionDetails and rethrown, so the outer catch still builds the error
                    // response.
                    if (request != null)
                        ExternalRequest = request.ToString();
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw ex;

                }
                // The host's address, port and SSL flag are copied onto the communicator instance
                // before the send.
                BEEHostsCommunicator.Instance.ServerIP = beeSHost.ServerIP;
                BEEHostsCommunicator.Instance.ServerPort = beeSHost.ServerPort;
                BEEHostsCommunicator.Instance.IsSSLEnabled = beeSHost.IsSSLEnabled;


                BEEServicesListRes beeServiceListRes = new Common.Message.BEEMessages.BEEServicesListRes();

                beeServiceListRes = BEEHostsCommunicator.Instance.BeeUpdateServiceslist(request);


                // ExternalResponse stores the host reply as received, while InternalResponse below
                // stores the response built from it.
                ExternalResponse = JsonConvert.SerializeObject(beeServiceListRes);
                response.status = beeServiceListRes.status;
                response.statusText = beeServiceListRes.statusText;
                // Only a status of "0" carries ListVersion across; any other status passes through
                // only the status and statusText.
                if (beeServiceListRes.status == "0")

                {
                    response.ListVersion = beeServiceListRes.ListVersion;


                }
                InternalResponse = JsonConvert.SerializeObject(response);



                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(request), out communicationLogId);
            }
            catch (Exception ex)
            {
                if (response == null)
                    response = new R();

                string msg;
                // The transaction state is read from a thread-local named data slot. When it
                // equals MwtxConnected, the DuplicateTransaction code applies regardless of the
                // exception type.
                if (Thread.GetData(Thread.GetNamedDataSlot(MwServerConstants.TxState)) != null && Convert.ToString(Thread.GetData(Thread.GetNamedDataSlot(MwServerConstants.TxState))) == MwServerConstants.MwtxConnected)
                {
                    response.ActionCode = Convert.ToString((int)ActionCodeEnum.DuplicateTransaction);

                    msg = GetErrorMessage(ErrorMessagesEnum.ReversalOrCancellationNotSuccessful);
                }
                else
                {
                    // An exact match on the message separates the invalid-request error from every
                    // other failure; both paths use the BusinessError action code.
                    if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                    {
                        response.ActionCode = Convert.ToString((int)ActionCodeEnum.BusinessError);

                        msg = GetErrorMessage(ErrorMessagesEnum.InvalidRequest);
                    }
                    else
                    {
                        response.ActionCode = Convert.ToString((int)ActionCodeEnum.BusinessError);

                        msg = GetErrorMessage(ErrorMessagesEnum.InternalError);
                    }
                }

                // status is overwritten with the error text, replacing any status already copied
                // from the host reply.
                response.status = msg;

                InternalResponse = JsonConvert.SerializeObject(response);

                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(request), out communicationLogId);

                // A positive handling id is prefixed to the status as the formatted id, a colon,
                // then the message.
                long handlingId = LogManager.LogException(ex, communicationLogId);
                if (handlingId > 0)
                {
                    msg = string.Format(MwServerConstants.ErrorTicketFormat, handlingId) + ":" + msg;

                    response.status = msg;


                    // The prefixed response is serialized again, RC5-encrypted and attached to the
                    // existing log row only when that row was created.
                    if (communicationLogId > 0)
                    {
                        string encryptedData = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(response));

                        LogManager.LogCommunicationMessageAsync(null, encryptedData, communicationLogId: communicationLogId);
                    }
                }
            }
        }

        private bool ValidateRequestReplay(string terminalId, string requestDateTime)
        {
            try
            {
                decimal terminalIdParsed;

                // The TryParse result is not checked: a non-numeric terminal ID leaves the parsed
                // value at 0, and the replay lookup runs with 0.
                decimal.TryParse(terminalId, out terminalIdParsed);
                if (CommunicationLogDBHelper.CheckRequestReplay(terminalIdParsed, requestDateTime))
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.RequestAlreadyExecuted);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The failure is stored and logged rather than thrown, and the method returns
                // false.
                validationEx = ex;
                LogManager.LogException(ex);
            }
            return false;
        }
        /// <summary>
        /// Function to Validate required fields
        /// </summary>
        /// <returns></returns>
        private bool ValidateRequiredFields(BEEServicesListReq transaction)
        {
            try
            {
                // Each missing field adds ",Name"; for example, missing terminal ID and processing
                // code give ",A,B", which the Trim turns into "A,B".
                string requiredParams = string.Empty;
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorIDcode))
                {
                    requiredParams += $",{MwServerConstants.CardAcceptorIDcode}";
                }
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorTerminalID))
                {
                    requiredParams += $",{MwServerConstants.CardAcceptorTerminalID}";
                }
                if (string.IsNullOrWhiteSpace(transaction.DateTimeLocalTrxn))
                {
                    requiredParams += $",{MwServerConstants.DateTimeLocalTrxn}";
                }
                if (string.IsNullOrWhiteSpace(transaction.MessageTypeID))
                {
                    requiredParams += $",{MwServerConstants.MessageTypeID}";
                }
                if (string.IsNullOrWhiteSpace(transaction.ProcessingCode))
                {
                    requiredParams += $",{MwServerConstants.ProcessingCode}";
                }

                if (!string.IsNullOrWhiteSpace(requiredParams))
                {
                    requiredParams = requiredParams.Trim(',');
                    // Thrown only to be caught a few lines below, which records it in validationEx
                    // and logs it.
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

        private bool ValidateRequestSecureHash(BEEServicesListReq transaction)
        {
            try
            {
                // Only the terminal ID, local date-time and message type are hashed; the merchant
                // ID and processing code are not part of the signed data.
                var dataToBeHashed = new Dictionary<string, string>
                {

                    { MwServerConstants.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID },
                    { MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn },

                    { MwServerConstants.MessageTypeID, transaction.MessageTypeID }
                };

                string dataToBeHashedStr = ComposeData(dataToBeHashed);

                string generatedSecureHash = string.Empty;
                try
                {
                    generatedSecureHash = SecureHash.GenerateSecureHash(dataToBeHashedStr, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    // Any failure in hash generation is recorded in ListExceptionDetails and
                    // replaced with a SecureHashError.
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }
                // Exact, case-sensitive string comparison between the request's SecureHash and the
                // hash generated with TerminalSecretKey.
                if (transaction.SecureHash != generatedSecureHash)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }

                return true;

            }
            catch (Exception ex)
            {
                // Unlike the other checks, this failure goes to ListExceptionDetails and not
                // directly to LogManager.
                validationEx = ex;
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
            // Sorting by key fixes the field order, so both sides produce the same string whatever
            // order the entries were added in.
            requestParameters = requestParameters.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value);

            foreach (KeyValuePair<string, string> item in requestParameters)
            {
                // Null or blank values are left out entirely. For example, {B=2, A=1, C=""}
                // becomes "A=1&B=2&" before the trim.
                if (item.Value != null && !string.IsNullOrWhiteSpace(item.Value))
                {
                    data += $"{item.Key}={item.Value}&";
                }
            }
            // Trim removes the trailing "&"; an empty or all-blank input yields an empty string.
            return data.Trim('&');
        }
    }
}
