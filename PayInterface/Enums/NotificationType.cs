namespace PayInterface.Enums
{
    /// <summary>What an SMS sent through the Cube's SendSms tells the payer (SendSmsRequest.NotificationData).</summary>
    public enum NotificationType
    {
        TxnComplete = 1
    }
}
