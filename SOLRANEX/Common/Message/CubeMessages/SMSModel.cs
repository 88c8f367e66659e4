namespace Common.Message.CubeMessages
{
    /// <summary>
    /// The SMS a host adapter asks to send to the card holder after a transaction: whether to send it, its template
    /// (from the bank's configuration) and the values the template is filled with.
    /// </summary>
    public class SMSModel
    {
        /// <summary>
        /// When false, no SMS is sent and the other values are not used.
        /// </summary>
        public bool IsSendSMS { get; set; }

        /// <summary>
        /// The template comes from the bank's configuration and is filled with the values below.
        /// </summary>
        public string TransactionSMSTemplate { get; set; }

        public string toMobileNumber { get; set; }

        public string PAN { get; set; }

        public string Amount { get; set; }

        public string MerchantName { get; set; }

        public string MerchantID { get; set; }

        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Ties the SMS to the communication log entry of its transaction.
        /// </summary>
        public long CommunicationLogId { get; set; }
    }
}
