/*
 * MPGS session-creation request that carries a correlationId and a session object. Because
 * authenticationLimit is an int, an unset limit reads as 0.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSSessionReq : ExternalRequestBase
    {
        public string correlationId { get; set; }

        public SessionObj session { get; set; }
    }

    public class SessionObj
    {
        public int authenticationLimit { get; set; }
    }
}
