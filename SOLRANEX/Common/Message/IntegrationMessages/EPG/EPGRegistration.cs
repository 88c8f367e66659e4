namespace Common.Message.IntegrationMessages.EPG
{
    /// <summary>
    /// Registration of a web payment (EPG shows its payment page, then returns to ReturnPath).
    /// </summary>
    public class EPGRegistration : EPGCredentials
    {
        public string TransactionHint { get; set; }
        /// <summary>
        /// OrderID is the merchant's own reference. EPG's TransactionID comes back in the answer,
        /// and Finalization needs it.
        /// </summary>
        public string OrderID { get; set; }
        public string OrderName { get; set; }
        public string Amount { get; set; }
        public string Currency { get; set; }
        public string Channel { get; set; }
        public string ReturnPath { get; set; }
    }
}
