/*
 * SMS submission status and provider enums, and the ILog contract used for event, communication,
 * exception and SMS logging. The communication methods take a twelve-slot parameter list, and
 * callers fill only the slots they need.
 */
using System;

namespace INVCHost.Manager
{
    public enum SMSAPIStatus
    {
        FAILED_TO_SUBMIT=0,
        SUBMITTED=1
    }

    public enum SMSAPIType
    {
        /// <summary>
        /// None is 0, so an unset provider value reads as None.
        /// </summary>
        None=0,
        TWILIO=1,
        VODAFONE=2,
        IVAS=3

    }
       

    public interface ILog
    {
        void LogMessage(string eventData);

        /// <summary>
        /// Every parameter is optional. A caller can fill one slot, such as externalRequest, and
        /// tie it to an existing entry through communicationLogId. Positional callers must keep
        /// this exact order of twelve arguments.
        /// </summary>
        int LogCommunicationMessageAsync(string internalRequest = null, string internalResponse = null,
                string externalRequest = null, string externalResponse = null, int transactionLogId = 0,
                long terminalId = 0, long merchantId = 0, int messageTypeId = 0, int messageFormatId = 0, int batchId = 0,
                string requestDateTime = null, int communicationLogId = 0);

        /// <summary>
        /// The parameter list matches LogCommunicationMessageAsync exactly, so the two can be
        /// swapped without changing arguments.
        /// </summary>
        int LogCommunicationMessage(string internalRequest = null, string internalResponse = null,
                string externalRequest = null, string externalResponse = null, int transactionLogId = 0,
                long terminalId = 0, long merchantId = 0, int messageTypeId = 0, int messageFormatId = 0, int batchId = 0,
                string requestDateTime = null, int communicationLogId = 0);

        int LogException(Exception exception, int communicationLogId = 0);

        /// <summary>
        /// This overload takes a separate error text along with the inner exception.
        /// </summary>
        int LogException(string error, Exception innerException, int communicationLogId = 0);
        /// <summary>
        /// BankId is nullable, so a missing bank stays distinct from a bank id of 0.
        /// </summary>
        int LogSMS(SMSAPIType api, string toMobileNumber = null,
                string sms = null, string status = null, int smsLogId = 0, long? BankId = null);

    }
}
