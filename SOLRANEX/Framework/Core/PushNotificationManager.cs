/*
 * Posts one JSON message to the configured Firebase URL with a "key=" Authorization header. The
 * message carries a notification part (title, body, sound) and a data part with the type,
 * notification id, language, reference number and message. Notify blocks until the HTTP answer and
 * returns true only for a success status, while NotifyAsync runs it on the thread pool. A missing
 * token, URL or server key gives false without a request, and any exception is logged and also
 * gives false.
 */
using Common.Constants;
using Framework.Manager;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Framework.Core
{
    /// <summary>
    /// Pushes a notification to a merchant's or terminal user's device through Firebase Cloud Messaging
    /// (the FCM address and server key are configuration parameters).
    /// </summary>
    public static class PushNotificationManager
    {
        /// <summary>
        /// One static HttpClient shared by every call; a send that takes longer than 30 seconds
        /// throws and ends in the catch below.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static Task<bool> NotifyAsync(string fbToken, string type, string message, long notificationId, CUBELang lang, string referenceNumber, string title, string sound)
        {
            return Task.Run(() => Notify(fbToken, type, message, notificationId, lang, referenceNumber, title, sound));
        }

        public static bool Notify(string fbToken, string type, string message, long notificationId, CUBELang lang, string referenceNumber, string title, string sound)
        {
            var url = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.FirebaseURL);
            var serverKey = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.FirebaseServerKey);
            if (string.IsNullOrWhiteSpace(fbToken) || string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(serverKey))
            {
                return false;
            }

            try
            {
                // A null title goes out as an empty string and a blank sound as "default".
                var body = JsonConvert.SerializeObject(new
                {
                    to = fbToken,
                    notification = new { title = title ?? string.Empty, body = message, sound = string.IsNullOrWhiteSpace(sound) ? "default" : sound },
                    data = new { type, notificationId, lang = lang.ToString(), referenceNumber, message }
                });

                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    request.Headers.TryAddWithoutValidation("Authorization", "key=" + serverKey);
                    request.Content = new StringContent(body, Encoding.UTF8, MwServerConstants.ApplicationJson);
                    // .Result blocks the calling thread until the answer arrives; any send failure
                    // surfaces as an exception here and is caught below.
                    using (var response = Client.SendAsync(request).Result)
                    {
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged without a communication log id, because no log belongs to this call.
                LogManager.LogException(ex);
                return false;
            }
        }
    }
}
