/*
 * Defines the logger contract that LogManager forwards every call to. Most writes return a long id
 * for the row they wrote, which callers can later pass back to update that row. The SMS flow
 * relies on this: one LogSMS call creates a row and a later call sets its status.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Common.Constants;

namespace Framework.Interfaces
{
    /// <summary>
    /// Writes the system's logs: events, communication messages with outside hosts, exceptions and SMS.
    /// </summary>
    public interface ILog
    {
        void LogMessage(string eventData, int eventType, int eventSubType, DateTime? dateTime = null, bool enableMSMQ = false);

        /// <summary>
        /// Returns a Task; LogManager blocks on it with Wait.
        /// </summary>
        Task LogMessage(StringBuilder data, string actionName, bool enableMSMQ = false);

        /// <summary>
        /// Despite its name, this returns a long directly, the same as LogCommunicationMessage. It
        /// takes the same parameters in the same order, except that it has no isBackgroundJob.
        /// </summary>
        long LogCommunicationMessageAsync(string internalRequest = null, string internalResponse = null, string externalRequest = null, string externalResponse = null,
            long transactionLogId = 0, int? terminalNodeId = null, int? merchantRefId = null, int? messageTypeId = null, int? messageFormatId = null, int batchId = 0,
            string requestDateTime = null, long communicationLogId = 0, string serviceName = null,
            string internalRequestLogDateTime = null, string internalResponseLogDateTime = null, string externalRequestLogDateTime = null, string externalResponseLogDateTime = null,
            int? PWMSId = null, bool EnableMSMQ = false);

        long LogCommunicationMessage(string internalRequest = null, string internalResponse = null, string externalRequest = null, string externalResponse = null,
            long transactionLogId = 0, int? terminalNodeId = null, int? merchantRefId = null, int? messageTypeId = null, int? messageFormatId = null, int batchId = 0,
            string requestDateTime = null, long communicationLogId = 0, string serviceName = null,
            string internalRequestLogDateTime = null, string internalResponseLogDateTime = null, string externalRequestLogDateTime = null, string externalResponseLogDateTime = null,
            int? PWMSId = null, bool enableMSMQ = false, bool isBackgroundJob = false);

        /// <summary>
        /// Returns a long, which LogManager passes straight back to its caller.
        /// </summary>
        long LogException(Exception exception, long communicationLogId = 0, bool enableMSMQ = false, string ip = null);

        long LogException(string error, Exception innerException, long communicationLogId = 0, string ip = null, bool enableMSMQ = false);

        /// <summary>
        /// VodafoneSMSManager calls this once with the number and text to get an id. It then calls
        /// it again with only a status and that id as smsLogId to record the outcome.
        /// </summary>
        long LogSMS(SMSAPIType api, string toMobileNumber = null, string sms = null, string status = null, long smsLogId = 0, long? BankId = null);
    }
}
