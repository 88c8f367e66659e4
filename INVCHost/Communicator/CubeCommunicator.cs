/*
 * Four typed wrappers each fix a Cube action name and hand the request to Send. Send reads the
 * base address on every call, posts the serialized request and blocks until the answer is read. A
 * missing setting, a non-success status or an empty body each end in an InvoiceCloudException, so
 * callers get either a deserialized response or an exception.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Text;
using INVCHost.Communicator.Messages;
using Newtonsoft.Json;

namespace INVCHost.Communicator
{
    /// <summary>
    /// Posts the invoice host's requests back to the Cube (CubeServer): JSON to {CubeURL}/Cube/{Action}, CubeURL from
    /// appSettings; the answer is read as the action's response.
    /// </summary>
    public class CubeCommunicator
    {
        private const string CubeService = "Cube";
        /// <summary>
        /// Lazy creates the one instance on the first read of Instance, thread-safe by default, and
        /// the private constructor stops any other instance being made.
        /// </summary>
        private static readonly Lazy<CubeCommunicator> instance = new Lazy<CubeCommunicator>(() => new CubeCommunicator());

        private CubeCommunicator()
        {
        }

        public static CubeCommunicator Instance
        {
            get { return instance.Value; }
        }

        public FetchMerchantDetailsResponse FetchMerchantDetails(FetchMerchantDetailsRequest request)
        {
            return Send<FetchMerchantDetailsRequest, FetchMerchantDetailsResponse>(request, "FetchMerchantDetails");
        }

        public GenerateQrResponse GenerateQr(GenerateQrRequest request)
        {
            // The Cube action posted here is GenerateQRService, not the method's own name.
            return Send<GenerateQrRequest, GenerateQrResponse>(request, "GenerateQRService");
        }

        public SendSmsResponse SendSms(SendSmsRequest request)
        {
            return Send<SendSmsRequest, SendSmsResponse>(request, "SendSms");
        }

        public SendEmailResponse SendEmail(SendEmailRequest request)
        {
            return Send<SendEmailRequest, SendEmailResponse>(request, "SendEmail");
        }

        public R Send<T, R>(T request, string action) where R : class
        {
            string cubeUrl = ConfigurationManager.AppSettings["CubeURL"];
            if (string.IsNullOrWhiteSpace(cubeUrl))
                throw new InvoiceCloudException(ErrorMessagesEnum.CubeConfigurationError);

            // Trims spaces and trailing slashes, so a CubeURL of " base/ " with action SendSms
            // gives base/Cube/SendSms.
            string url = cubeUrl.Trim().TrimEnd('/') + "/" + CubeService + "/" + action;
            using (var client = new HttpClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                // Blocks the calling thread on .Result, so a transport failure surfaces as an
                // AggregateException rather than an InvoiceCloudException.
                HttpResponseMessage response = client.PostAsync(url, content).Result;
                string body = response.Content == null ? null : response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(body))
                    throw new InvoiceCloudException(string.Format("The Cube did not answer {0} ({1})", action, (int)response.StatusCode));
                return JsonConvert.DeserializeObject<R>(body);
            }
        }
    }
}
