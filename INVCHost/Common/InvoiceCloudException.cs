using System;

namespace INVCHost
{
    /// <summary>
    /// A business refusal of an invoice host service; LocalMessage is the text answered to the caller (the message of
    /// the ErrorMessagesEnum key from Resources.ErrorMessages or NotificationMessages, else the key in words).
    /// </summary>
    public class InvoiceCloudException : Exception
    {
        public ErrorMessagesEnum? ErrorCode { get; private set; }

        public string LocalMessage { get; private set; }

        public InvoiceCloudException(ErrorMessagesEnum error)
            : base(error.ToString())
        {
            ErrorCode = error;
            LocalMessage = InvoiceNotificationMessages.GetErrorMessage(error);
        }

        public InvoiceCloudException(string message)
            : base(message)
        {
            LocalMessage = message;
        }
    }
}
