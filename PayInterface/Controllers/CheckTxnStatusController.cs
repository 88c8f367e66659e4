/*
 * Takes a posted status request, hands its order key to PayHub.PushData, and returns a new
 * CheckStatusRes without reading any result.
 */
using PayInterface.Messages;
using PayInterface.signal.hubs;
using System.Net.Http;
using System.Web.Http;

namespace PayInterface.Controllers
{
    public class CheckTxnStatusController : ApiController
    {
        public CheckStatusRes Post(CheckStatusReq request)
        {
            PayHub.PushData(request.OrderKey);

            var checkStatusRes = new CheckStatusRes();

            return checkStatusRes;
        } 
    }
}
