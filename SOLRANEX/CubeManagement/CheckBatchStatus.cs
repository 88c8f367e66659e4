/*
 * Answers a batch-status query for a terminal and merchant. ValidateRequest, BeforeExecute and
 * Execute share state through private fields, so they must run in that order on one instance.
 * ValidateRequest sets isRequestValid from the required-field check. BeforeExecute continues only
 * while that flag is true: it loads the terminal and merchant, then runs the replay, optional
 * secure-hash and terminal-merchant checks, each gated on the one before. Execute either builds a
 * success response with the batch status and the current batch id, or turns any failure into an
 * error response; both paths serialize the response into InternalResponse and save a communication
 * log.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Closes the generic operation over the check-batch-status request and response messages so it
    /// can be created without type arguments.
    /// </summary>
    public class CheckBatchStatus : CheckBatchStatus<Common.Message.CubeMessages.CheckBatchStatusReq, 
        Common.Message.CubeMessages.CheckBatchStatusRes>
    {
        #region "..::Constructors::.."

        public CheckBatchStatus() :
            base()
        {

        }

        #endregion

    }

    /// <summary>
    /// Generic form that holds the validation and lookup logic; T and R must derive from the
    /// batch-status messages and have parameterless constructors.
    /// </summary>
    public class CheckBatchStatus<T, R> : Framework.Core.CubeOperationBase<T, R>
        where T : Common.Message.CubeMessages.CheckBatchStatusReq, new()
        where R : Common.Message.CubeMessages.CheckBatchStatusRes, new()
    {
        #region ..::Private Declerations::..

        /// <summary>
        /// Id returned by SaveCommunicationLogsAndExceptionLogs; the error path uses it to link the
        /// logged exception to that log entry, and skips attaching the encrypted response when it
        /// is not positive.
        /// </summary>
        long currCommunicationLog;

        /// <summary>
        /// Shared validity flag: set by ValidateRequest, narrowed by each check in BeforeExecute,
        /// and read by Execute, which refuses to proceed when it is false.
        /// </summary>
        bool isRequestValid;

        /// <summary>
        /// Receives the merchant's bank id when the terminal-merchant check passes; stays null
        /// otherwise.
        /// </summary>
        long? bankId;

        /// <summary>
        /// Last exception caught by a validation helper; passed as the inner exception when a later
        /// step throws, so it may be null if no helper failed.
        /// </summary>
        Exception validationEx;

        /// <summary>
        /// Loaded in BeforeExecute from the request's NID; Execute and ValidateTerminalWithMerchant
        /// dereference it, so it must be set before they run.
        /// </summary>
        Common.DbPropertyLayer.Terminal currentTerminal;

        /// <summary>
        /// Loaded in BeforeExecute by CardAcceptorIDcode; it can still be null when
        /// FillCommunicationLogObj runs after a failed load, hence the null-conditional reads
        /// there.
        /// </summary>
        Common.DbPropertyLayer.Merchant currentMerchant;

        #endregion

        #region ..::Override Methods::..

        public override Common.DbPropertyLayer.CommunicationLog FillCommunicationLogObj(T request)
        {
            // BatchId falls back to 0 when BatchID is not an integer, for example "12a", and the
            // merchant and terminal fields stay null when BeforeExecute did not load them.
            return new Common.DbPropertyLayer.CommunicationLog()
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                BatchId = int.TryParse(request.BatchID, out var batchId) ? batchId : 0,
                MerchantRefId = currentMerchant?.MerchantRefId,
                TerminalNodeId = currentTerminal?.NodeId,                
            };
        }

        protected override void ValidateRequest(T requestParameter)
        {
            // Only records the result; ValidateRequiredFields logs its own failure instead of
            // throwing.
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            // Any exception here, including a FormatException or OverflowException from Convert on
            // a non-numeric NID or CardAcceptorIDcode, is caught below and leaves isRequestValid
            // false.
            try
            {
                if (isRequestValid)
                {
                    currentTerminal = DBHelper.TerminalDBHelper.GetTerminal(Convert.ToInt32(requestParameter.NID));

                    currentMerchant = DBHelper.MerchantDBHelper.GetMerchantByMerchantId(Convert.ToDecimal(requestParameter.CardAcceptorIDcode), false);

                    // Both lookups run before either null check, so a missing terminal is reported
                    // even when the merchant is also missing.
                    if (currentTerminal == null)
                    {
                        throw new Common.Exceptions.SOLRANEXSystemException(Common.Constants.MwServerConstants.TerminalNotExistsError, validationEx);
                    }

                    if (currentMerchant == null)
                    {
                        throw new Common.Exceptions.SOLRANEXSystemException(Common.Constants.MwServerConstants.MerchantNotExistsError, validationEx);
                    }

                    // Replay is checked with the terminal's TerminalId and the request's local
                    // date-time, which is why the terminal must be loaded first.
                    isRequestValid = ValidateRequestReplay(currentTerminal.TerminalId.ToString(), requestParameter.DateTimeLocalTrxn);


                    if (isRequestValid)
                    {
                        FillInternalRequest(requestParameter);

                        // The hash check runs only when the SecureHashEnabled setting is on;
                        // ValidateRequiredFields applies the same setting to require SecureHash.
                        if (Framework.Manager.SysConfigurationManager.GetConfParamBool(Common.Constants.ConfParameterConstants.SecureHashEnabled))
                            isRequestValid = ValidateRequestSecureHash(requestParameter);

                        // Runs last because it needs both currentTerminal and currentMerchant, and
                        // it fills bankId.
                        if (isRequestValid)
                            isRequestValid = ValidateTerminalWithMerchant(requestParameter, out bankId);
                    }
                }
            }
            catch (Exception ex)
            {
                ListExceptionDetails.Add(new Framework.Core.ExceptionDetails(ex));
                isRequestValid = false;
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // A failed check from ValidateRequest or BeforeExecute surfaces here as an
                // InvalidRequest error, carrying the last validation exception as its inner
                // exception.
                if (!isRequestValid)
                {
                    throw new Common.Exceptions.SOLRANEXSystemException(Common.Constants.MwServerConstants.InvalidRequest, validationEx);
                }

                // Looks up the batch named in the request; Convert.ToInt32 throws for a
                // non-integer BatchID, and the catch turns that into a general error.
                Common.DbPropertyLayer.TerminalMerchantBatch terminalMerchantBatch = 
                    DBHelper.TerminalMerchantBatchDBHelper.GetTerminalMerchantBatch(currentMerchant.MerchantRefId, currentTerminal.NodeId, Convert.ToInt32(requestParameter.BatchID));

                if (terminalMerchantBatch == null)
                {
                    throw new Common.Exceptions.SOLRANEXSystemException(Common.Constants.MwServerConstants.InvalidBatch, validationEx);
                }

                responseParameter.MWActionCode = ((int)(Common.Constants.ActionCodeEnum.Successful)).ToString();

                responseParameter.MWMessage = "Success";

                // The status is returned as the text of the stored batch status.
                responseParameter.Status = terminalMerchantBatch.Status.ToString(); 

                // A second lookup without a batch id gets the batch currently held for this
                // merchant and terminal, so the response can report a different batch id from the
                // one asked about; when none is found, BatchID keeps the value of the new
                // response.
                var currentTerminalMerchantBatch = DBHelper.TerminalMerchantBatchDBHelper.GetTerminalMerchantBatch(currentMerchant.MerchantRefId, currentTerminal.NodeId);

                if (currentTerminalMerchantBatch != null)
                {
                    // Format "0" writes the id with no decimal places, so 42 becomes "42".
                    responseParameter.BatchID = currentTerminalMerchantBatch.BatchId.ToString("0");
                }

                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);

                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                var message = string.Empty;

                responseParameter.MWActionCode = Convert.ToString((int)Common.Constants.ActionCodeEnum.Error);

                // Only an exception whose message is InvalidRequest, as thrown above for a failed
                // validation, gets the invalid-request text; every other failure, including a
                // missing batch, gets the general error text.
                if (ex.Message.Equals(Common.Constants.MwServerConstants.InvalidRequest))
                {
                    message = GetErrorMessage(Common.Constants.ErrorMessagesEnum.InvalidRequest);
                }
                else
                {
                    message = GetErrorMessage(Common.Constants.ErrorMessagesEnum.GeneralError);
                }

                responseParameter.MWMessage = message;

                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);

                // The log is saved before LogException so the exception can be tied to
                // currCommunicationLog.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

                var ticketNumber = Framework.Manager.LogManager.LogException(ex, currCommunicationLog);

                // A positive number from LogException is prefixed to the message through
                // ErrorTicketFormat, and the response is then re-serialized, encrypted and
                // attached to the saved log entry.
                if (ticketNumber > 0)
                {
                    message = $"{string.Format(Common.Constants.MwServerConstants.ErrorTicketFormat, ticketNumber)}:{message}";

                    responseParameter.MWMessage = message;

                    if (currCommunicationLog > 0)
                    {
                        var responseMessage = Security.RC5DataEncryption.EncryptData(Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter));

                        Framework.Manager.LogManager.LogCommunicationMessageAsync(null, responseMessage, null, null, 0, null, null, null, null, 0, null, currCommunicationLog);
                    }
                }
            }
        }

        #endregion

        #region ..:: Private Methods ::..

        private bool ValidateRequestReplay(string terminalId, string requestDateTime)
        {
            try
            {
                // The result of TryParse is ignored, so a TerminalId that is not numeric is
                // checked as 0.
                Decimal.TryParse(terminalId, out decimal terminalRefId);

                // An earlier log entry for this terminal and local date-time counts as a replay
                // and rejects the request.
                if (DBHelper.CommunicationLogDBHelper.CheckRequestReplay(terminalRefId, requestDateTime))
                {
                    throw new Common.Exceptions.SOLRANEXBusinessException(Common.Constants.MwServerConstants.RequestAlreadyExecuted);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Both a detected replay and a database error end here: the exception is kept for
                // later steps and false is returned.
                validationEx = ex;

                ListExceptionDetails.Add(new Framework.Core.ExceptionDetails(ex));
            }

            return false;
        }

        /// <summary>
        /// Collects every missing field rather than stopping at the first; for example, blank
        /// BatchID and NID build ",&lt;BatchID label&gt;,&lt;NID label&gt;", and the leading comma
        /// is trimmed before the list goes into RequestFieldsRequiredError.
        /// </summary>
        private bool ValidateRequiredFields(T request)
        {
            try
            {
                string reqiredFields = string.Empty;

                if (string.IsNullOrWhiteSpace(request.BatchID))
                {
                    reqiredFields = $"{reqiredFields},{Common.Constants.MwServerConstants.BatchID}";
                }

                if (string.IsNullOrWhiteSpace(request.NID))
                {
                    // A missing NID is reported with the TerminalNotFound constant.
                    reqiredFields = $"{reqiredFields},{Common.Constants.MwServerConstants.TerminalNotFound}";
                }

                if (string.IsNullOrWhiteSpace(request.DateTimeLocalTrxn))
                {
                    reqiredFields = $"{reqiredFields},{Common.Constants.MwServerConstants.DateTimeLocalTrxn}";
                }

                if (Framework.Manager.SysConfigurationManager.GetConfParamBool(Common.Constants.ConfParameterConstants.SecureHashEnabled))
                {
                    if (string.IsNullOrWhiteSpace(request.SecureHash))
                    {
                        reqiredFields = $"{reqiredFields},{Common.Constants.MwServerConstants.SecureHash}";
                    }
                }

                if (!string.IsNullOrWhiteSpace(reqiredFields))
                {
                    reqiredFields = reqiredFields.Trim(',');

                    throw new Common.Exceptions.SOLRANEXSystemException(string.Format(Common.Constants.MwServerConstants.RequestFieldsRequiredError, reqiredFields));
                }

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;

                // Unlike the other helpers, this one logs the exception directly instead of adding
                // it to ListExceptionDetails.
                Framework.Manager.LogManager.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Recomputes the hash over NID, BatchID and DateTimeLocalTrxn in sorted query-string form
        /// and compares it with the request's SecureHash by exact string equality.
        /// </summary>
        private bool ValidateRequestSecureHash(T transaction)
        {
            try
            {
                Dictionary<string, string> sortedParam = new Dictionary<string, string>();

                sortedParam.Add(Common.Constants.MwServerConstants.NID, transaction.NID);

                sortedParam.Add(Common.Constants.MwServerConstants.BatchID, transaction.BatchID);

                sortedParam.Add(Common.Constants.MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);

                string dataForSecureHashing = ComposeData(sortedParam);

                string generatedSecureHash = string.Empty;

                try
                {
                    generatedSecureHash = Security.SecureHash.GenerateSecureHash(dataForSecureHashing, Common.Constants.MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new Framework.Core.ExceptionDetails(ex));

                    // A hashing failure is rethrown as SecureHashError and caught by the outer
                    // handler, which records it and returns false.
                    throw new Common.Exceptions.SOLRANEXSystemException(Common.Constants.MwServerConstants.SecureHashError);
                }

                if (transaction.SecureHash != generatedSecureHash)
                {
                    throw new Common.Exceptions.SOLRANEXSystemException(Common.Constants.MwServerConstants.InvalidRequest);
                }

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                ListExceptionDetails.Add(new Framework.Core.ExceptionDetails(ex));
            }

            return false;
        }

        /// <summary>
        /// Builds key=value pairs joined by '&amp;' in key order and skips null or blank values;
        /// for example {b:"2", a:"1", c:""} gives "a=1&amp;b=2". A null dictionary gives an empty
        /// string.
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
                return string.Empty;

            string queryString = string.Empty;

            // Sorting comes before joining so that the string, and therefore the hash, does not
            // depend on insertion order.
            requestParameters = (from pair in requestParameters orderby pair.Key select pair).ToDictionary(pair => pair.Key, pair => pair.Value);

            foreach (var item in requestParameters)
            {
                if (item.Value != null && !string.IsNullOrWhiteSpace(item.Value))
                {
                    queryString += $"{item.Key}={item.Value}&";
                }
            }

            return queryString.Trim('&');
        }

        /// <summary>
        /// Succeeds only when a terminal-merchant link exists for the loaded terminal and merchant
        /// and the merchant has a bank id; bankId stays null on any failure.
        /// </summary>
        private bool ValidateTerminalWithMerchant(T transaction, out long? bankId)
        {
            bankId = null;

            try
            {
                var terminalMerchant = DBHelper.TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(currentTerminal.NodeId, currentMerchant.MerchantRefId);

                if (terminalMerchant == null)
                {
                    throw new Common.Exceptions.SOLRANEXBusinessException(Common.Constants.MwServerConstants.TerminalNotMerchant);
                }

                if (!currentMerchant.BankId.HasValue)
                {
                    throw new Common.Exceptions.SOLRANEXBusinessException(Common.Constants.MwServerConstants.InvalidMerchantBank);
                }

                bankId = currentMerchant.BankId;

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;

                ListExceptionDetails.Add(new Framework.Core.ExceptionDetails(ex));
            }

            return false;
        }

        #endregion
    }
}
