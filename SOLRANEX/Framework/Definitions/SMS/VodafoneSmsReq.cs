namespace Framework.Definitions.SMS
{
    /// <summary>
    /// A message to the Vodafone SMS gateway, signed by SecureHash (HMAC-SHA256 over the other fields).
    /// </summary>
    public class VodafoneSmsReq
    {
        public string AccountId { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// SmsSecureHash derives this from the other fields, so set it after they are final.
        /// </summary>
        public string SecureHash { get; set; }

        public string SenderName { get; set; }

        public string ReceiverMSISDN { get; set; }

        public string SMSText { get; set; }
    }
}
