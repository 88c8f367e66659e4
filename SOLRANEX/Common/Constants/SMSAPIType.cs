namespace Common.Constants
{
    /// <summary>
    /// The SMS gateway an SMS went through (SmsLog.API).
    /// </summary>
    public enum SMSAPIType
    {
        None = 0,
        TwilioSMS = 1,
        /// <summary>
        /// The upper-case names are aliases, so ToString on 1, 2 or 3 may give either name.
        /// </summary>
        TWILIO = TwilioSMS,
        VodafoneSMS = 2,
        VODAFONE = VodafoneSMS,
        IvasSMS = 3,
        IVAS = IvasSMS,
        MOMOPay = 4,
        SmartSMSGateway = 5
    }
}
