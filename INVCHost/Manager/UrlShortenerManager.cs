using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace INVCHost.Manager
{
    /// <summary>
    /// Shortens a payment link through the URL shortener service of the UrlShortenerServiceURL setting (bearer token
    /// UrlShortenerAuthToken); null (the caller keeps its link) when no service is set or it does not answer.
    /// </summary>
    public static class UrlShortenerManager
    {
        public static string GetShortUrl(string longUrl, string domain)
        {
            string serviceUrl = SysConfigurationManager.GetConfParameterValue("UrlShortenerServiceURL");
            if (string.IsNullOrWhiteSpace(serviceUrl) || string.IsNullOrWhiteSpace(longUrl))
                return null;
            try
            {
                var client = new RestClient(serviceUrl);
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("Authorization", "Bearer " + SysConfigurationManager.GetConfParameterValue("UrlShortenerAuthToken"));
                request.AddParameter("application/json", JsonConvert.SerializeObject(new { longUrl, Domain = domain }), ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    var answer = JObject.Parse(response.Content);
                    string shortUrl = (string)(answer["ShortUrl"] ?? answer["ShortToken"]);
                    if (!string.IsNullOrWhiteSpace(shortUrl))
                        return shortUrl;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
            return null;
        }
    }
}
