/*
 * Static front for logging. Every method forwards to one CubeLogManager that is created when the
 * class is first used. It adds defaults, such as Info with no subtype for events, and an extra
 * LogException overload. Where the logger returns a Task, these methods block on it, so every call
 * here finishes its write before returning.
 */
using System;
using System.Text;
using Common.Constants;
using Framework.Interfaces;
using Framework.Manager.CUBE;

namespace Framework.Manager
{
    /// <summary>
    /// The system's logger: events, communication messages with outside hosts, exceptions and SMS (written by CubeLogManager).
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// One logger instance serves all callers on every thread for the life of the process.
        /// </summary>
        private static readonly ILog logger = new CubeLogManager();

        /// <summary>
        /// The eventType and eventSubType defaults are cast to int because the logger takes plain
        /// ints.
        /// </summary>
        public static void LogMessage(string eventData, int eventType = (int)LogEventType.Info, int eventSubType = (int)LogEventSubType.None, DateTime? dateTime = null, bool enableMSMQ = false)
        {
            logger.LogMessage(eventData, eventType, eventSubType, dateTime, enableMSMQ);
        }

        /// <summary>Appends the message to the day's log file of its category.</summary>
        public static void LogMessage(string message, string category, bool enableMSMQ = false)
        {
            // Wait blocks until the write completes, and a failure in the task is rethrown wrapped
            // in an AggregateException.
            logger.LogMessage(new StringBuilder(message), category, enableMSMQ).Wait();
        }

        /// <summary>
        /// Same blocking wait as the overload above, for a caller that already holds a
        /// StringBuilder.
        /// </summary>
        public static void LogMessage(StringBuilder data, string actionName, bool enableMSMQ = false)
        {
            logger.LogMessage(data, actionName, enableMSMQ).Wait();
        }

        /// <summary>
        /// Returns the logger's long right away. It has no isBackgroundJob parameter, unlike
        /// LogCommunicationMessage.
        /// </summary>
        public static long LogCommunicationMessageAsync(string internalRequest = null, string internalResponse = null, string externalRequest = null, string externalResponse = null,
            long transactionLogId = 0, int? terminalNodeId = null, int? merchantRefId = null, int? messageTypeId = null, int? messageFormatId = null, int batchId = 0,
            string requestDateTime = null, long communicationLogId = 0, string serviceName = null,
            string internalRequestLogDateTime = null, string internalResponseLogDateTime = null, string externalRequestLogDateTime = null, string externalResponseLogDateTime = null,
            int? PWMSId = null, bool EnableMSMQ = false)
        {
            return logger.LogCommunicationMessageAsync(internalRequest, internalResponse, externalRequest, externalResponse, transactionLogId, terminalNodeId, merchantRefId,
                messageTypeId, messageFormatId, batchId, requestDateTime, communicationLogId, serviceName, internalRequestLogDateTime, internalResponseLogDateTime,
                externalRequestLogDateTime, externalResponseLogDateTime, PWMSId, EnableMSMQ);
        }

        /// <summary>
        /// The only communication overload that forwards isBackgroundJob.
        /// </summary>
        public static long LogCommunicationMessage(string internalRequest = null, string internalResponse = null, string externalRequest = null, string externalResponse = null,
            long transactionLogId = 0, int? terminalNodeId = null, int? merchantRefId = null, int? messageTypeId = null, int? messageFormatId = null, int batchId = 0,
            string requestDateTime = null, long communicationLogId = 0, string serviceName = null,
            string internalRequestLogDateTime = null, string internalResponseLogDateTime = null, string externalRequestLogDateTime = null, string externalResponseLogDateTime = null,
            int? PWMSId = null, bool enableMSMQ = false, bool isBackgroundJob = false)
        {
            return logger.LogCommunicationMessage(internalRequest, internalResponse, externalRequest, externalResponse, transactionLogId, terminalNodeId, merchantRefId,
                messageTypeId, messageFormatId, batchId, requestDateTime, communicationLogId, serviceName, internalRequestLogDateTime, internalResponseLogDateTime,
                externalRequestLogDateTime, externalResponseLogDateTime, PWMSId, enableMSMQ, isBackgroundJob);
        }

        /// <summary>
        /// Returns the logger's id for the exception, as ResponseBase.ErrorTicket holds.
        /// </summary>
        public static long LogException(Exception exception, long communicationLogId = 0, bool enableMSMQ = false, string ip = null)
        {
            return logger.LogException(exception, communicationLogId, enableMSMQ, ip);
        }

        public static long LogException(Exception exception, long communicationLogId, string ip)
        {
            return logger.LogException(exception, communicationLogId, false, ip);
        }

        /// <summary>
        /// Logs the error text together with its inner exception. Note that ip comes before
        /// enableMSMQ here, unlike the first overload.
        /// </summary>
        public static long LogException(string error, Exception innerException, long communicationLogId = 0, string ip = null, bool enableMSMQ = false)
        {
            return logger.LogException(error, innerException, communicationLogId, ip, enableMSMQ);
        }

        /// <summary>
        /// Returns the SMS log row id. Passing that id back as smsLogId, with only a status,
        /// records the outcome of the send on the same row.
        /// </summary>
        public static long LogSMS(SMSAPIType api, string toMobileNumber = null, string sms = null, string status = null, long smsLogId = 0, long? BankId = null)
        {
            return logger.LogSMS(api, toMobileNumber, sms, status, smsLogId, BankId);
        }
    }
}
