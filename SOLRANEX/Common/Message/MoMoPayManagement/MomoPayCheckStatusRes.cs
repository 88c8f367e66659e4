/*
 * Returns a response string and a nullable HttpStatusCode, so a missing status stays distinct from
 * any code.
 */
using Common.Message.CubeMessages.PayLink;
using System.Net;

namespace Common.Message.MoMoPayManagement
{
    public class MomoPayCheckStatusRes : PayLinkResponseBase
    {
        public  string ResponseStr { get; set; }

        public HttpStatusCode? ResponseCode { get; set; }
    }
}
