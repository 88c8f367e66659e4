using System.Linq;
using System.Web;

namespace Portal
{
    /// <summary>
    /// Facts of the browser's request.
    /// </summary>
    public static class RequestHelpers
    {
        /// <summary>The client's IP address: the first X-Forwarded-For address set by the front server, else the connection's.</summary>
        public static string GetClientIpAddress(HttpRequestBase request)
        {
            var forwarded = request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrWhiteSpace(forwarded))
            {
                var first = forwarded.Split(',').Select(a => a.Trim()).FirstOrDefault(a => a.Length > 0);
                if (first != null)
                    return first;
            }
            return request.UserHostAddress;
        }
    }
}
