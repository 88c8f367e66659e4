/*
 * Holds the 3-D Secure 2 protocol version and the transaction status, both as strings.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGS3DSecure2
    {
        public string protocolVersion { get; set; }
        public string transactionStatus { get; set; }
    }
}
