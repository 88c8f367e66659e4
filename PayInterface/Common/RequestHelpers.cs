using System.Linq;
using System.Web;

namespace PayInterface.Common
{
    public static class RequestHelpers
    {
        /// <summary>The payer's IP address: the last X-Forwarded-For address, appended by the front server, else the connection's.</summary>
        public static string GetClientIpAddress(HttpRequestBase request)
        {
            var forwarded = request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrWhiteSpace(forwarded))
            {
                var last = forwarded.Split(',').Select(a => a.Trim()).LastOrDefault(a => a.Length > 0);
                if (last != null)
                    return last;
            }
            return request.UserHostAddress;
        }
    }
}
