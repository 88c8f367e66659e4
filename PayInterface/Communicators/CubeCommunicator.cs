using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Constants;
using Newtonsoft.Json;
using PayInterface.Messages.Cube;
using PayInterface.Messages.Cube.Base;
using SOLRANEX.Security;

namespace PayInterface.Communicators
{
    /// <summary>
    /// Posts the pay page's requests to the Cube (CubeServer): JSON to {CubeServerUrl}/Cube/{Action}, CubeServerUrl
    /// from appSettings, the page's language in Accept-Language; the answer is read as the action's response
    /// (null when the Cube cannot be reached or does not answer).
    /// </summary>
    public class CubeCommunicator
    {
        private const string CubeService = "Cube";
        private static readonly Lazy<CubeCommunicator> instance = new Lazy<CubeCommunicator>(() => new CubeCommunicator());
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };
        private static long lastRequestTicks;

        private CubeCommunicator()
        {
        }

        public static CubeCommunicator Instance
        {
            get { return instance.Value; }
        }

        public R Send<T, R>(T request, CubeCommunicatorActions action, string lang) where R : class
        {
            return SendAsync<T, R>(request, action, lang).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public async Task<R> SendAsync<T, R>(T request, CubeCommunicatorActions action, string lang) where R : class
        {
            string cubeUrl = ConfigurationManager.AppSettings["CubeServerUrl"];
            if (string.IsNullOrWhiteSpace(cubeUrl))
                throw new ConfigurationErrorsException("appSettings CubeServerUrl is not set");

            // the pay page's QR and its status are the Cube's GenerateQRService and CheckTxnStatusService (its GenerateQR
            // and CheckTxnStatus are the terminals' wallet QR)
            string operation = action == CubeCommunicatorActions.GenerateQR || action == CubeCommunicatorActions.CheckTxnStatus
                ? action + "Service" : action.ToString();
            string url = cubeUrl.Trim().TrimEnd('/') + "/" + CubeService + "/" + operation;
            using (var message = new HttpRequestMessage(HttpMethod.Post, url))
            {
                message.Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                if (!string.IsNullOrWhiteSpace(lang))
                    message.Headers.TryAddWithoutValidation("Accept-Language", lang);
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message).ConfigureAwait(false))
                    {
                        string body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(body))
                            return null;
                        return JsonConvert.DeserializeObject<R>(body);
                    }
                }
                catch (HttpRequestException)
                {
                    return null;
                }
                catch (TaskCanceledException)
                {
                    return null;
                }
            }
        }

        public FetchMerchantDetailsResponse FetchMerchantDetails(FetchMerchantDetailsRequest request)
        {
            return Send<FetchMerchantDetailsRequest, FetchMerchantDetailsResponse>(request, CubeCommunicatorActions.FetchMerchantDetails, null);
        }

        /// <summary>
        /// Stamps the request with a new DateTimeLocalTrxn (unique per request: the Cube refuses a replayed one) and
        /// its SecureHash as the Cube's PayLinkOperationBase checks it: the HMAC (SOLRANEX.Security.SecureHash) of
        /// "DateTimeLocalTrxn=..&amp;MerchantId=..&amp;TerminalId=.." (pairs sorted by name) with the terminal secret key.
        /// toBeChecked names values the caller's operation checks besides (the order id, the POID); they travel in
        /// the request itself and are not part of the hash, which the Cube computes from those three only.
        /// </summary>
        public static void GenerateRequestSecureHash(PayLinkRequestBase request, Dictionary<string, string> toBeChecked = null)
        {
            request.DateTimeLocalTrxn = NextRequestDateTime();
            var pairs = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { MwServerConstants.DateTimeLocalTrxn, request.DateTimeLocalTrxn },
                { MwServerConstants.MerchantId, request.MerchantId },
                { MwServerConstants.TerminalId, request.TerminalId }
            };
            var data = string.Join("&", pairs.Select(p => string.Format("{0}={1}", p.Key, p.Value)));
            request.SecureHash = SecureHash.GenerateSecureHash(data, MwServerConstants.TerminalSecretKey);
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
