/*
 * Request body for an MPGS authenticate-payer call. It reuses the shared order, sourceOfFunds,
 * session and authentication types, and it declares the Device type that the 3DS check request
 * also uses.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSAuthenticatePayerReq : ExternalRequestBase
    {
        public string correlationId { get; set; }
        public string apiOperation { get; set; }
        public CheckoutSessionOrder order { get; set; }
        public Device device { get; set; }
        public SourceOfFunds sourceOfFunds { get; set; }
        public Session session { get; set; }
        public Authentication authentication { get; set; }
    }

    /// <summary>
    /// MPGS3DSCheckSReq uses this type too, so any change here alters both payloads.
    /// </summary>
    public class Device
    {
        public string browser { get; set; }
        public string ipAddress { get; set; }
        public BrowserDetails browserDetails { get; set; }
    }
}
