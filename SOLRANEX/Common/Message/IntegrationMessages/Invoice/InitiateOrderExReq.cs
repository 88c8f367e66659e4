namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Asks the invoice host for a new payment order of the Cube's merchant and terminal (IsCubeRequest: the host takes the
    /// merchant's name, key and channels from the request); signed over TxnDateTime, TerminalId and MerchantId.
    /// </summary>
    public class InitiateOrderExReq : InvoiceCloudRequestBase
    {
        public long TerminalId { get; set; }
        /// <summary>
        /// MerchantId is decimal here, but long in several other invoice requests.
        /// </summary>
        public decimal MerchantId { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string BillerRefNumber { get; set; }
        /// <summary>
        /// Amount is decimal, so a value such as 10.25 stays exact.
        /// </summary>
        public decimal Amount { get; set; }
        public int Currency { get; set; }
        /// <summary>
        /// These dates are strings and must be sent in the format the host parses.
        /// </summary>
        public string InsertionDateTime { get; set; }
        public string PreferredDate { get; set; }
        public int PaymentMethod { get; set; }
        public int NotificationMethod { get; set; }
        public string NotificationValue { get; set; }
        /// <summary>
        /// This is the int form of the status; CancelPaymentOrderExReq uses the OrderPaymentStatus
        /// enum.
        /// </summary>
        public int OrderPaymentStatus { get; set; }
        public string CallBackURL { get; set; }
        /// <summary>
        /// When set, MerchantName, TerminalPublicKey and the IsTahweel, IsmVisa and IsCard flags
        /// give the merchant's details and channels.
        /// </summary>
        public bool IsCubeRequest { get; set; }
        public string MerchantName { get; set; }
        public string TerminalPublicKey { get; set; }
        public bool IsTahweel { get; set; }
        public bool IsmVisa { get; set; }
        public bool IsCard { get; set; }
        public int MaxNumberOfPayment { get; set; }
        public string MerchantPayLinkUrl { get; set; }
        public bool IsFromQRLink { get; set; }
    }
}
