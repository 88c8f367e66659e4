/*
 * Turns a long URL into a short-link token by posting it to a shortening service; the service URL,
 * bearer token and domain are all read from configuration.
 */
using System;
using System.Net;
using System.Net.Http;
using Common.Constants;
using Newtonsoft.Json;
using RestSharp;
using Framework.Definitions;

namespace Framework.Manager
{
    public static class UrlShortenerManager
    {
        #region Configurations

        /// <summary>
        /// Each property reads configuration again on every access, so changed values apply from
        /// the next call.
        /// </summary>
        private static string UrlShortenerServiceUrl { get { return SysConfigurationManager.GetConfParameterValue(UrlShortenerConstants.UrlShortenerServiceURL); } }
        private static string UrlShortenerAuthToken { get { return SysConfigurationManager.GetConfParameterValue(UrlShortenerConstants.UrlShortenerAuthToken); } }
        private static string BraroniaRootUrl { get { return SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.BraroNiaRoot); } }
        #endregion Configurations

        public static string GetShortUrl(string longUrl)
        {
            var shortUrlCode = string.Empty;
            try
            {
                var requestBody = JsonConvert.SerializeObject(new UrlShortenerRequest()
                {
                    longUrl = longUrl,
                    Domain = BraroniaRootUrl
                });
                // ServicePointManager sets these protocols for the whole process, not just this
                // request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestClient(UrlShortenerServiceUrl);
                var request = new RestRequest(Method.POST);
                request.AddHeader(UrlShortenerConstants.ContentType, UrlShortenerConstants.ApplicationJson);
                request.AddHeader(UrlShortenerConstants.Authorization, string.Format("Bearer {0}", UrlShortenerAuthToken));
                request.AddParameter(UrlShortenerConstants.ApplicationJson, requestBody, ParameterType.RequestBody);
                var response = client.Execute(request);
                // Only a 200 response is parsed. Any other status, a null deserialized object or a
                // thrown error leaves an empty string, so callers must check for empty rather than
                // catch.
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    var obj_UrlShortenerResponse = JsonConvert.DeserializeObject<UrlShortenerResponse>(response.Content);
                    if (obj_UrlShortenerResponse != null)
                        shortUrlCode = obj_UrlShortenerResponse.ShortToken;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
            return shortUrlCode;
        }
    }
}
