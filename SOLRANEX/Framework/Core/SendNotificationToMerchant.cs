/*
 * Sends a transaction's payment notification to a merchant. Notifiy makes one attempt and
 * NotifiyWithTrails makes up to three; either one waits for the outcome or starts the work on a
 * background task. Both hand the work to Send. Send serializes the request to JSON and adds a
 * secure hash, computed with the merchant's secret key over its scalar fields. It then posts the
 * JSON to the notify URL through one shared HttpClient and logs what was sent and what came back.
 * The result is a TxnNotificationStatus value cast to int.
 */
using Common.Constants;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SOLRANEX.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Framework.Core
{
    /// <summary>
    /// Posts the notification of a transaction (NotifyPaymentReq, as JSON with a SecureHash over its fields) to a merchant's notify URL.
    /// Returns a TxnNotificationStatus value (stored in Transaction.Reported).
    /// </summary>
    public static class SendNotificationToMerchant
    {
        private const int Trials = 3;
        /// <summary>
        /// One client serves all notifications, so connections are reused across calls; each post
        /// gets up to 30 seconds.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static int Notifiy(NotifyPaymentReq request, string notifyURL, string secretKey, int merchantRefId, int terminalNodeId, bool inBackground)
        {
            if (request == null || string.IsNullOrWhiteSpace(notifyURL))
            {
                return (int)TxnNotificationStatus.NotApplicable;
            }

            // In the background case the caller gets NotificationSent at once, before the post is
            // made; the outcome then shows only in the log.
            if (inBackground)
            {
                Task.Run(() => Send(request, notifyURL, secretKey, merchantRefId, terminalNodeId));
                return (int)TxnNotificationStatus.NotificationSent;
            }

            return Send(request, notifyURL, secretKey, merchantRefId, terminalNodeId) ? (int)TxnNotificationStatus.NotificationSent : (int)TxnNotificationStatus.NotificationFailed;
        }

        /// <summary>
        /// Like Notifiy, but tries up to three times (a few seconds apart) before the notification counts as failed.
        /// </summary>
        public static int NotifiyWithTrails(NotifyPaymentReq request, string notifyURL, string secretKey, int merchantRefId, int terminalNodeId, bool inBackground)
        {
            if (request == null || string.IsNullOrWhiteSpace(notifyURL))
            {
                return (int)TxnNotificationStatus.NotApplicable;
            }

            // Waits 5 seconds after the first failure and 10 after the second, so three failed
            // tries spend 15 seconds sleeping plus up to 30 seconds for each post.
            Func<bool> trials = () =>
            {
                for (int trial = 1; trial <= Trials; trial++)
                {
                    if (Send(request, notifyURL, secretKey, merchantRefId, terminalNodeId))
                    {
                        return true;
                    }

                    if (trial < Trials)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(5 * trial));
                    }
                }

                return false;
            };

            if (inBackground)
            {
                Task.Run(trials);
                return (int)TxnNotificationStatus.NotificationSent;
            }

            return trials() ? (int)TxnNotificationStatus.NotificationSent : (int)TxnNotificationStatus.NotificationFailed;
        }

        private static bool Send(NotifyPaymentReq request, string notifyURL, string secretKey, int merchantRefId, int terminalNodeId)
        {
            string body = null;
            string answer = null;
            try
            {
                var message = JObject.FromObject(request, JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                // Only top-level values that are not null, objects or arrays enter the hash, each
                // in its string form; the serializer settings have already dropped null
                // properties.
                var fields = message.Properties()
                    .Where(p => p.Value.Type != JTokenType.Null && p.Value.Type != JTokenType.Object && p.Value.Type != JTokenType.Array)
                    .ToDictionary(p => p.Name, p => p.Value.ToString());
                message[MwServerConstants.SecureHash] = SecureHash.GenerateSecureHash(SecureHash.ComposeData(new Dictionary<string, string>(fields)), secretKey);
                body = message.ToString(Formatting.None);

                using (var content = new StringContent(body, Encoding.UTF8, MwServerConstants.ApplicationJson))
                using (var response = Client.PostAsync(notifyURL, content).Result)
                {
                    // Kept for the log as the status code followed by the body, e.g. "404 Not
                    // found"; only a 2xx status counts as sent.
                    answer = ((int)response.StatusCode).ToString() + " " + response.Content.ReadAsStringAsync().Result;
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                answer = ex.Message;
                LogManager.LogException(ex);
                return false;
            }
            finally
            {
                // Runs on success and on failure alike; body is still null when serialization
                // itself threw.
                LogManager.LogMessage(string.Format("Notify merchant {0} terminal {1} at {2}: {3} => {4}", merchantRefId, terminalNodeId, notifyURL, body, answer), SeverityLevel.Info, LogCategory.HostCommunication);
            }
        }
    }
}
