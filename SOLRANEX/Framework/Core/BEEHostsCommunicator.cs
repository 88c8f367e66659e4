/*
 * Builds the biller host's address from the singleton's settable ServerIP, ServerPort and
 * IsSSLEnabled, then posts a services-list request to it as JSON and reads back the services list.
 * One static HttpClient is shared by every call, so callers set the address properties once before
 * calling BeeUpdateServiceslist. The call waits synchronously for the answer and logs the request,
 * the status code and the raw answer.
 */
using Common.Constants;
using Common.Message.BEEMessages;
using Framework.Manager;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;

namespace Framework.Core
{
    /// <summary>
    /// Client of the BEE biller host (address set from its host record): asks it for the current list of services.
    /// </summary>
    public sealed class BEEHostsCommunicator
    {
        private const string UpdateServicesListPath = "/UpdateServicesList";
        private static readonly BEEHostsCommunicator instance = new BEEHostsCommunicator();
        /// <summary>
        /// One client shared across calls, with a 60-second limit on each request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private BEEHostsCommunicator()
        {
        }

        public static BEEHostsCommunicator Instance
        {
            get { return instance; }
        }

        public string ServerIP { get; set; }

        public int ServerPort { get; set; }

        public bool IsSSLEnabled { get; set; }

        public BEEServicesListRes BeeUpdateServiceslist(BEEServicesListReq request)
        {
            var address = (ServerIP ?? string.Empty).Trim().TrimEnd('/');
            if (!address.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                address = (IsSSLEnabled ? "https://" : "http://") + address;
            }

            // The port is appended after the scheme check, so it is added even when ServerIP
            // carried its own scheme.
            if (ServerPort > 0)
            {
                address += ":" + ServerPort;
            }

            var body = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(body, Encoding.UTF8, MwServerConstants.ApplicationJson))
            using (var response = Client.PostAsync(address + UpdateServicesListPath, content).Result)
            {
                var answer = response.Content.ReadAsStringAsync().Result;
                LogManager.LogMessage(string.Format("BEE update services list: {0} => {1} {2}", body, (int)response.StatusCode, answer), SeverityLevel.Info, LogCategory.HostCommunication);
                // The answer is parsed whatever the status code; a JSON "null" answer becomes an
                // empty response object rather than null.
                return JsonConvert.DeserializeObject<BEEServicesListRes>(answer) ?? new BEEServicesListRes();
            }
        }
    }
}
