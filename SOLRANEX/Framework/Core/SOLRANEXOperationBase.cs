using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Framework.Manager;
using Newtonsoft.Json;

namespace Framework.Core
{
    /// <summary>
    /// Base of the middleware's operations that talk to outside hosts: runs ValidateRequest, BeforeExecute, Execute and
    /// AfterExecute, keeps the internal and external messages of the run and writes them to the communication log with
    /// the exceptions met on the way.
    /// </summary>
    public abstract class SOLRANEXOperationBase<T, R>
        where T : new()
        where R : new()
    {
        #region Properties

        public string InternalRequest { get; set; }

        public string InternalResponse { get; set; }

        public string ExternalRequest { get; set; }

        public string ExternalResponse { get; set; }

        /// <summary>A second exchange with an outside host in the same run, logged with the first.</summary>
        protected virtual string AdditionalExternalRequest { get; set; }

        protected virtual string AdditionalExternalResponse { get; set; }

        public int? MessageTypeId { get; set; }

        public int? MessageFormatId { get; set; }

        /// <summary>Id of the communication log of this run once it is saved (later saves update it).</summary>
        public long CommunicationLogId { get; protected set; }

        /// <summary>Exceptions met and handled during the run; logged against the communication log.</summary>
        public List<ExceptionDetails> ListExceptionDetails { get; } = new List<ExceptionDetails>();

        /// <summary>Runs from a background job rather than a caller's request.</summary>
        public bool IsBackgroundTask { get; set; }

        /// <summary>Runs without a signed-in caller (terminals, PayInterface, jobs).</summary>
        public virtual bool AllowAnonymous { get; set; }

        /// <summary>The Cube's channel id and secret key at the PWMS host.</summary>
        protected int CubePwmsChannelId
        {
            get { return PwmsChannel.ChannelId; }
        }

        protected string CubePwmsSecretKey
        {
            get { return PwmsChannel.SecretKey; }
        }

        #endregion

        #region Execution

        /// <summary>
        /// The steps run in this order. An exception from any of them becomes a failed response and
        /// is not thrown to the caller.
        /// </summary>
        public virtual R ExecuteOperation(T requestParameter)
        {
            R responseParameter = new R();
            try
            {
                ValidateRequest(requestParameter);
                BeforeExecute(requestParameter, responseParameter);
                Execute(requestParameter, responseParameter);
                AfterExecute(requestParameter, responseParameter);
            }
            catch (Exception ex)
            {
                OperationResult.SetFailure(responseParameter, ex, null, CommunicationLogId);
                // A log is written here only if the run never saved one. A run that saved its log
                // before failing is not logged again here.
                if (CommunicationLogId == 0)
                {
                    try
                    {
                        // Any internal request an operation already set is kept. The response now
                        // holds the failure set above.
                        InternalRequest = InternalRequest ?? JsonConvert.SerializeObject(requestParameter);
                        InternalResponse = JsonConvert.SerializeObject(responseParameter);
                        long communicationLogId;
                        SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out communicationLogId);
                    }
                    catch (Exception logEx)
                    {
                        // A failure while logging must not replace the operation's failure
                        // response.
                        LogManager.LogException(logEx);
                    }
                }
            }
            return responseParameter;
        }

        protected virtual void ValidateRequest(T requestParameter)
        {
        }

        protected virtual void BeforeExecute(T requestParameter, R responseParameter)
        {
        }

        protected virtual void Execute(T requestParameter, R responseParameter)
        {
        }

        protected virtual void AfterExecute(T requestParameter, R responseParameter)
        {
        }

        #endregion

        #region Logging

        /// <summary>The communication log record of the run (merchant, terminal, transaction); operations fill what they know.</summary>
        public virtual CommunicationLog FillCommunicationLogObj(T request)
        {
            return new CommunicationLog();
        }

        protected virtual void FillInternalRequest(T requestParameter)
        {
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
        }

        /// <summary>Writes the messages of the run to the communication log (updating it on a later call) and logs the exceptions met against it.</summary>
        protected void SaveCommunicationLogsAndExceptionLogs(CommunicationLog communicationLog, out long communicationLogId, string serviceName = null)
        {
            communicationLog = communicationLog ?? new CommunicationLog();
            // A second exchange is appended after the first on a new line.
            string externalRequest = Join(ExternalRequest, AdditionalExternalRequest);
            string externalResponse = Join(ExternalResponse, AdditionalExternalResponse);
            // CommunicationLogId is 0 on the first save and the saved id afterwards, so later
            // calls update the same log. MessageTypeId and MessageFormatId set on the operation
            // take precedence over the log object's values. The service name falls back to the
            // class name with its generic arity removed, so "Foo`2" becomes "Foo".
            long savedId = LogManager.LogCommunicationMessage(InternalRequest, InternalResponse, externalRequest, externalResponse,
                communicationLog.TransactionLogId.GetValueOrDefault(), communicationLog.TerminalNodeId, communicationLog.MerchantRefId,
                MessageTypeId ?? communicationLog.MessageTypeId, MessageFormatId ?? communicationLog.MessageFormatId,
                communicationLog.BatchId.GetValueOrDefault(), communicationLog.RequestDateTime, CommunicationLogId,
                serviceName ?? communicationLog.ServiceName ?? GetType().Name.Split('`')[0]);
            // The first saved id is kept. A later save returning another id does not replace it.
            if (CommunicationLogId == 0 && savedId > 0)
            {
                CommunicationLogId = savedId;
            }
            communicationLogId = CommunicationLogId;
            // When Data is set, it wraps the exception as a new message with the original as the
            // inner exception.
            foreach (var exceptionDetails in ListExceptionDetails.ToList())
            {
                var exception = string.IsNullOrWhiteSpace(exceptionDetails.Data)
                    ? exceptionDetails.Exception
                    : new Exception(exceptionDetails.Data, exceptionDetails.Exception);
                LogManager.LogException(exception, communicationLogId);
            }
            // The list is cleared so the next save does not log the same exceptions again.
            ListExceptionDetails.Clear();
        }

        /// <summary>
        /// Join("a", null) gives "a", Join(null, "b") gives "b", and Join("a", "b") gives "a", a
        /// newline, then "b".
        /// </summary>
        private static string Join(string first, string second)
        {
            if (string.IsNullOrWhiteSpace(second))
            {
                return first;
            }
            return string.IsNullOrWhiteSpace(first) ? second : first + Environment.NewLine + second;
        }

        #endregion

        /// <summary>Local time of the merchant's bank: UTC plus the bank's DefaultAddedHourToTimezoneUTC hours; the server's time when not set.</summary>
        protected DateTime GetDateTimeZone(decimal? merchantId = null, long? bankId = null)
        {
            // An explicit bankId wins. The merchant is looked up only when no bank is given.
            if (bankId == null && merchantId.HasValue)
            {
                var merchant = SOLRANEX.DBHelper.MerchantDBHelper.GetMerchantByMerchantId(merchantId.Value);
                if (merchant != null)
                {
                    bankId = merchant.BankId;
                }
            }
            int hours;
            // For example, "2" gives UTC plus 2 hours. A missing or non-numeric value falls back
            // to the server's local time, not UTC.
            if (int.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.DefaultAddedHourToTimezoneUTC, bankId), out hours))
            {
                return DateTime.UtcNow.AddHours(hours);
            }
            return DateTime.Now;
        }

        /// <summary>Whether SMS of the bank go through the bank's own SMS settings (the bank has its own SMS API configured).</summary>
        public static bool WillSendFromBankApi(long? bankId)
        {
            if (!bankId.HasValue)
            {
                return false;
            }
            var bankParameters = SysConfigurationManager.GetConfParametersByBank(bankId);
            // Any ActiveSMSApi parameter of the bank with a non-blank value counts.
            return bankParameters != null
                && bankParameters.Any(p => p.ParamKey == ConfParameterConstants.ActiveSMSApi && !string.IsNullOrWhiteSpace(p.ParamValue));
        }
    }
}
