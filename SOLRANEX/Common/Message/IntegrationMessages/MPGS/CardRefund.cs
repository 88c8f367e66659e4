namespace Common.Message.IntegrationMessages.MPGS
{
    /// <summary>
    /// The card of a refund response's sourceOfFunds.provided (MPGS JSON names).
    /// </summary>
    public class CardRefund
    {
        public string brand { get; set; }
        /// <summary>
        /// ExpiryRefund is its own type, separate from MPGReqExpiry used in requests.
        /// </summary>
        public ExpiryRefund expiry { get; set; }
        public string fundingMethod { get; set; }
        public string number { get; set; }
        public string scheme { get; set; }
    }
}
