using System;
using Newtonsoft.Json;
using RestSharp;

namespace INVCHost.Communicator
{
    /// <summary>
    /// Posts an external request as JSON to a biller's own API (the URL of its BillerConfiguration: InquiryApi,
    /// NotifyApi) and reads its JSON answer; no answer gives null.
    /// </summary>
    public class BillerCommunicator
    {
        private static readonly Lazy<BillerCommunicator> instance = new Lazy<BillerCommunicator>(() => new BillerCommunicator());

        private BillerCommunicator()
        {
        }

        public static BillerCommunicator Instance
        {
            get { return instance.Value; }
        }

        public R Send<T, R>(T request, string url) where R : class
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new InvoiceCloudException(ErrorMessagesEnum.BillerConfigNotFound);

            var client = new RestClient(url);
            var restRequest = new RestRequest(Method.POST);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddParameter("application/json", JsonConvert.SerializeObject(request), ParameterType.RequestBody);
            IRestResponse response = client.Execute(restRequest);
            if (response == null || !response.IsSuccessful || string.IsNullOrWhiteSpace(response.Content))
                return null;
            return JsonConvert.DeserializeObject<R>(response.Content);
        }
    }
}
