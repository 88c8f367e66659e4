using System;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using Newtonsoft.Json;
using RestSharp;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Posts the Cube's requests as JSON to the PayMob service at the address of the PayMobServiceUrl configuration
    /// parameter followed by the action's path, with the PayMobApiKey as bearer token; answers the HTTP response
    /// (its ErrorException is set when PayMob could not be reached).
    /// </summary>
    public class PayMobCommunicator
    {
        private static readonly Lazy<PayMobCommunicator> instance = new Lazy<PayMobCommunicator>(() => new PayMobCommunicator());

        private PayMobCommunicator()
        {
        }

        public static PayMobCommunicator Instance
        {
            get { return instance.Value; }
        }

        public IRestResponse SendRequest(PayMobRequestBase request, string action)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            string baseUrl = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PayMobServiceUrl);
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                throw new SOLRANEXSystemException(PWMSCommunicatorConstants.PayMobUrlNotConfigured);
            }

            // Trailing slashes are trimmed; RestSharp resolves the action against this base.
            var client = new RestClient(baseUrl.Trim().TrimEnd('/'));
            var restRequest = new RestRequest(action, Method.POST);
            string apiKey = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PayMobApiKey);
            // With no key configured, the request goes out without an Authorization header.
            if (!string.IsNullOrWhiteSpace(apiKey))
            {
                restRequest.AddHeader("Authorization", "Bearer " + apiKey);
            }
            // With ParameterType.RequestBody, RestSharp takes the parameter name as the content
            // type, so the JSON is sent as application/json.
            restRequest.AddParameter("application/json", JsonConvert.SerializeObject(request), ParameterType.RequestBody);
            // Execute does not throw on network failure; callers must check ErrorException and
            // StatusCode.
            return client.Execute(restRequest);
        }
    }
}
