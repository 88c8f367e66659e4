using Common.Message.BankNotificationManagement;

namespace Framework.Interfaces
{
    /// <summary>
    /// An SMS gateway (Twilio, Ivas, Vodafone, Smart SMS gateway, the bank's notification host or MoMo).
    /// </summary>
    public interface ISms
    {
        /// <summary>
        /// Sends smsMessage to toMobileNumber; logMessage is what the SMS log keeps (the text without secrets).
        /// Returns whether the gateway accepted the message.
        /// </summary>
        bool SendSms(string toMobileNumber, string smsMessage, string logMessage, long communicationLogId = 0, long? bankId = null, BankNotificationModel bankNotificationModel = null);
    }
}
