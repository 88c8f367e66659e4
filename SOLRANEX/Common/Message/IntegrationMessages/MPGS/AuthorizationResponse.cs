/*
 * Holds an acquirer's response code, STAN, transaction identifier and POS data, all as strings.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class AuthorizationResponse
    {
        public string posData { get; set; }
        public string responseCode { get; set; }
        public string stan { get; set; }
        public string transactionIdentifier { get; set; }
    }
}
