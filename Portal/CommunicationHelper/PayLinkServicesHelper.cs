using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Common.Constants;
using Common.Message.CubeMessages.PayLink;
using SOLRANEX.Security;

namespace CommunicationHelper
{
    /// <summary>
    /// The portal's calls of the Cube's PayLink (e-commerce) operations, as the pay page makes them: a request named
    /// {Action}Req is posted to {CubeServerUrl}/Cube/{Action}, stamped with its local time and secure hash.
    /// </summary>
    public class PayLinkServicesHelper : CubeHelperBase
    {
        private const string CubeService = "Cube";
        private static long lastRequestTicks;

        /// <summary>
        /// Stamps the request with a new DateTimeLocalTrxn (unique per request: the Cube refuses a replayed one) and its
        /// SecureHash: the HMAC (SOLRANEX.Security.SecureHash) of "DateTimeLocalTrxn=..&amp;MerchantId=..&amp;TerminalId=.."
        /// (pairs sorted by name) with the merchant's secure key, or the terminal secret key when the merchant has none.
        /// toBeChecked names values the operation checks besides; they travel in the request and are not hashed.
        /// </summary>
        public static void GenerateRequestSecureHash(PayLinkRequestBase request, Dictionary<string, string> toBeChecked, string secureKey)
        {
            request.DateTimeLocalTrxn = NextRequestDateTime();
            var pairs = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { MwServerConstants.DateTimeLocalTrxn, request.DateTimeLocalTrxn },
                { MwServerConstants.MerchantId, request.MerchantId },
                { MwServerConstants.TerminalId, request.TerminalId }
            };
            var data = string.Join("&", pairs.Select(p => string.Format("{0}={1}", p.Key, p.Value)));
            request.SecureHash = SecureHash.GenerateSecureHash(data,
                string.IsNullOrWhiteSpace(secureKey) ? MwServerConstants.TerminalSecretKey : secureKey);
        }

        /// <summary>The Cube's answer to the request; null when the Cube cannot be reached or fails the call.</summary>
        public static TRes Send<TReq, TRes>(TReq request) where TReq : PayLinkRequestBase where TRes : PayLinkResponseBase
        {
            var name = typeof(TReq).Name;
            var action = name.EndsWith("Req", StringComparison.Ordinal) ? name.Substring(0, name.Length - 3) : name;
            try
            {
                return Post<TRes>(CubeService, action, request);
            }
            catch (CubeServerException)
            {
                return null;
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>The local time of the request as yyyyMMddHHmmssfff, strictly rising within this process.</summary>
        private static string NextRequestDateTime()
        {
            long now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond, last, next;
            do
            {
                last = Interlocked.Read(ref lastRequestTicks);
                next = Math.Max(now, last + 1);
            }
            while (Interlocked.CompareExchange(ref lastRequestTicks, next, last) != last);
            return new DateTime(next * TimeSpan.TicksPerMillisecond).ToString("yyyyMMddHHmmssfff");
        }
    }
}
