/*
 * Request body for an MPGS initiate-authentication call, built from the same shared order,
 * authentication, sourceOfFunds, session and transaction types as the other MPGS requests.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSInitiateAuthentIicationReq : ExternalRequestBase
    {
        public string correlationId { get; set; }
        public string apiOperation { get; set; }
        public CheckoutSessionOrder order { get; set; }
        public Authentication authentication { get; set; }
        public SourceOfFunds sourceOfFunds { get; set; }
        public Session session { get; set; }
        /// <summary>
        /// Unlike MPGSAuthenticatePayerReq, this request carries a transaction and has no device.
        /// </summary>
        public Transaction transaction { get; set; }
    }
}
