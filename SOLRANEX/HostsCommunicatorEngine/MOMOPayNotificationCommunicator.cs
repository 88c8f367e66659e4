/*
 * Sends notification and SMS messages to a configured HTTP host, picking the endpoint path from
 * the notification type in the additional configurations. SendMessage builds the URL and
 * serializes the message, then passes both to RequestToMOMOPayNotification, which branches on
 * MomoPaySMSVersion to decide how to call the host. For SMS types, a bearer token is fetched
 * through SetAccessToken when none is held. A 401 reply clears that token, fetches a new one and
 * resends once. The token stored in MoMoPayVersionTwoToken is written by SetAccessToken and read
 * by the request method, so it persists across calls on the same instance.
 */
using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.IntegrationMessages.MOMOPayNotification;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.HostsCommunicatorEngine;
using System;
using System.Net.Http;
using System.Text;

namespace SOLRANEX.HostsCommunicatorEngine
{
    public class MOMOPayNotificationCommunicator : HostsCommunicatorWithVariables
    {
        /// <summary>
        /// No connection is held open because each request creates and disposes its own HttpClient,
        /// so Connect and Disconnect just report success.
        /// </summary>
        public override bool Connect()
        {
            return true;
        }

        public override bool Disconnect()
        {
            return true;
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message)
        {
            throw new NotImplementedException();
        }

        public override ExternalCYDARELResponseBase SendMessage(ExternalCYDARELRequestBase Message)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The cast needs additionalConfigurations to be a MOMOPayNotificationConfigurations, or it
        /// throws InvalidCastException. The result is a SharedRes carrying the raw body and status
        /// code, or null when no response came back.
        /// </summary>
        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            MOMOPayNotificationConfigurations momoPayNotificationCofiguration = (MOMOPayNotificationConfigurations)additionalConfigurations;
            HttpResponseMessage response = null;
            string URL = ServerIP?.Trim('/');
            bool isVersionTwo = false;

            if (ServerPort > 0)
            {
                URL = URL + ":" + ServerPort;
            }

            // A notification type matching none of these leaves URL at the bare base and skips the
            // token step.
            if (momoPayNotificationCofiguration.NotificationType == MOMOPayNotificationConstants.MOMOPayNotificationType.Notification)
                URL += MOMOPayNotificationConstants.NotificationURL;
            else if (momoPayNotificationCofiguration.NotificationType == MOMOPayNotificationConstants.MOMOPayNotificationType.SMSMT)
            {
                URL += MOMOPayNotificationConstants.SMSMTURL;
                isVersionTwo = true;
            }
            else if (momoPayNotificationCofiguration.NotificationType == MOMOPayNotificationConstants.MOMOPayNotificationType.SMSMTv3)
            {
                URL += MOMOPayNotificationConstants.v3_outbound;
                isVersionTwo = true;
            }

            // The token is reused across calls and fetched only when missing. A failed fetch
            // throws from SetAccessToken before any message is sent.
            if (isVersionTwo && string.IsNullOrWhiteSpace(MoMoPayVersionTwoToken))
                SetAccessToken();

            // In the version 1 path with a password, this JSON is read back as a NotificationReq,
            // so the message must serialize with to and body fields.
            response = RequestToMOMOPayNotification(JsonConvert.SerializeObject(Message), URL, momoPayNotificationCofiguration);
            if (response != null)
            {
                // An expired or rejected token is handled with exactly one retry. The token is
                // cleared first so SetAccessToken replaces it, and a second 401 is returned to the
                // caller as is.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    MoMoPayVersionTwoToken = null;
                    SetAccessToken();

                    response = RequestToMOMOPayNotification(JsonConvert.SerializeObject(Message), URL, momoPayNotificationCofiguration);
                }

                // The retry can return null when its send throws, since exceptions are logged
                // rather than rethrown.
                if (response == null)
                    return null;

                // Result blocks the calling thread until the body is read.
                var result = response.Content.ReadAsStringAsync().Result;

                LogManager.LogMessage("Response Code " + result, SeverityLevel.Info, LogCategory.HostCommunication);

                return new Common.Message.IntegrationMessages.MOMOPayNotification.SharedRes() { ResponseStr = result, ResponseCode = response.StatusCode };
            }

            return null;
        }

        /// <summary>
        /// Builds the token URL from the same host and port as SendMessage. It passes a
        /// GetAccessToken configuration so the request method posts the client credentials as a
        /// form. A null or non-200 reply throws a SOLRANEXException with the authorization error
        /// constant.
        /// </summary>
        private void SetAccessToken()
        {
            string URL = ServerIP?.Trim('/');

            if (ServerPort > 0)
            {
                URL = URL + ":" + ServerPort;
            }

            URL += MOMOPayNotificationConstants.GetAccessTokenURL;
            HttpResponseMessage response = RequestToMOMOPayNotification(null, URL, new MOMOPayNotificationConfigurations()
            { NotificationType = MOMOPayNotificationConstants.MOMOPayNotificationType.GetAccessToken });

            if (response == null || response.StatusCode != System.Net.HttpStatusCode.OK)
                throw new Common.Exceptions.SOLRANEXException(MwServerConstants.AuthorizationError);
            else
            {
                string str_result = response.Content.ReadAsStringAsync().Result;
                if (str_result == null)
                    throw new Common.Exceptions.SOLRANEXException(MwServerConstants.AuthorizationError);

                var deserialize_res = JsonConvert.DeserializeObject<GenerateTokenRes>(str_result);
                // If the body deserializes to null or has no access_token, the token stays null,
                // so the next SMS send will try to fetch it again.
                MoMoPayVersionTwoToken = deserialize_res?.access_token;
            }
        }

        /// <summary>
        /// Sends one request and returns the reply, or null when the send throws or
        /// MomoPaySMSVersion is not 1, 2 or 3.
        /// </summary>
        private HttpResponseMessage RequestToMOMOPayNotification(string req, string url, MOMOPayNotificationConfigurations momoPayNotificationCofiguration)
        {
            HttpResponseMessage response = null;

            // Version 1 has two modes: without a password it posts JSON with an API key header,
            // and with a password it sends a GET whose query string carries credentials and
            // message.
            if (MomoPaySMSVersion == 1)
            {
                if (string.IsNullOrWhiteSpace(APIUserPassword))
                {
                    // The OR assignment adds these protocols to the process-wide setting and keeps
                    // any already enabled.
                    System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                    using (HttpClientHandler _httpClient = new HttpClientHandler())
                    {
                        using (HttpClient client = new HttpClient(_httpClient))
                        {
                            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
                            {
                                RequestUri = new Uri(url),
                                Method = HttpMethod.Post,
                                Content = req == null ? null : new StringContent(req, Encoding.UTF8, "application/json")
                            };
                            httpRequestMessage.Headers.Add("x-api-key", APIUserId);
                            // A new GUID is made per request, so the retry in SendMessage carries
                            // a different transactionId from the first attempt.
                            httpRequestMessage.Headers.Add("transactionId", System.Guid.NewGuid().ToString());
                            // When there is no body, nothing is sent and null is returned.
                            if (req != null)
                            {
                                try
                                {
                                    response = client.SendAsync(httpRequestMessage).Result;
                                }
                                catch (Exception ex)
                                {
                                    LogException(ex);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The recipient and text are URL-encoded with UTF-8, so a body of "Hi there"
                    // goes out as "Hi+there".
                    var notificationModel = JsonConvert.DeserializeObject<Common.Message.IntegrationMessages.MOMOPayNotification.NotificationReq>(req);
                    string actionName = "SMS:TEXT";
                    var msisdn = System.Web.HttpUtility.UrlEncode(notificationModel.to, Encoding.UTF8);
                    var text = System.Web.HttpUtility.UrlEncode(notificationModel.body, Encoding.UTF8);

                    // The query is appended straight after the path chosen in SendMessage, so that
                    // path must end where "api" can follow it.
                    string smsUrl = url + "api?action=sendmessage&username=" + System.Web.HttpUtility.UrlEncode(APIUserId, Encoding.UTF8) + "&password=" + System.Web.HttpUtility.UrlEncode(APIUserPassword, Encoding.UTF8) + "&recipient=" + msisdn + "&messagetype=" + actionName + "&messagedata=" + text;

                    HttpClient client = new HttpClient(new HttpClientHandler());
                    try
                    {
                        // GetStringAsync throws on a non-success status, so those cases end in the
                        // catch and return null. On success the body is wrapped in a new
                        // HttpResponseMessage whose status code defaults to OK.
                        var getResponse = client.GetStringAsync(smsUrl).Result;
                        response = new HttpResponseMessage
                        {
                            Content = new StringContent(getResponse)
                        };
                    }
                    catch (Exception ex)
                    {
                        LogException(ex);
                    }
                }
            }
            else if (MomoPaySMSVersion == 2 || MomoPaySMSVersion == 3)
            {
                // Versions 2 and 3 share this flow. The two SMS variants differ only by the URL
                // path chosen in SendMessage.
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage
                {
                    RequestUri = new Uri(url)
                };

                httpRequestMessage.Method = HttpMethod.Post;
                // The token request carries only the form-encoded client_id and client_secret,
                // with no Authorization header.
                if (momoPayNotificationCofiguration.NotificationType == MOMOPayNotificationConstants.MOMOPayNotificationType.GetAccessToken)
                {
                    using (HttpClientHandler _httpClient = new HttpClientHandler())
                    {
                        using (HttpClient client = new HttpClient(_httpClient))
                        {
                            httpRequestMessage.Content = new FormUrlEncodedContent(
                                new System.Collections.Generic.Dictionary<string, string>
                                {
                                    {"client_id", this.ClientId},
                                    {"client_secret", this.ClientSecret}
                                });

                            try
                            {
                                response = client.SendAsync(httpRequestMessage).Result;
                                // The finally block still runs before this return, logging the
                                // status code. If SendAsync throws, response stays null and
                                // control falls through to the final return.
                                return response;
                            }
                            catch (Exception ex)
                            {
                                LogException(ex);
                                LogManager.LogMessage(ex.ToString());
                            }
                            finally
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("Headers  client_id " + this.ClientId);
                                sb.AppendLine("URL " + url);
                                sb.AppendLine($"Response Code {response?.StatusCode}");
                                LogManager.LogMessage(sb.ToString(), SeverityLevel.Info, LogCategory.HostCommunication);
                            }

                        }
                    }
                }
                else if (momoPayNotificationCofiguration.NotificationType == MOMOPayNotificationConstants.MOMOPayNotificationType.SMSMT
                    || momoPayNotificationCofiguration.NotificationType == MOMOPayNotificationConstants.MOMOPayNotificationType.SMSMTv3)
                {
                    using (HttpClientHandler _httpClient = new HttpClientHandler())
                    {
                        using (HttpClient client = new HttpClient(_httpClient))
                        {
                            httpRequestMessage.Method = HttpMethod.Post;
                            httpRequestMessage.Headers.Add("x-country-code", CountryCode);
                            // The token comes from MoMoPayVersionTwoToken as set by
                            // SetAccessToken. A 401 here is what triggers the clear-and-retry in
                            // SendMessage.
                            httpRequestMessage.Headers.Add("Authorization", "Bearer " + MoMoPayVersionTwoToken);
                            // StringContent throws ArgumentNullException on a null string, so this
                            // branch needs a serialized message.
                            httpRequestMessage.Content = new StringContent(req, Encoding.UTF8, "application/json");

                            try
                            {
                                response = client.SendAsync(httpRequestMessage).Result;
                                return response;
                            }
                            catch (Exception ex)
                            {
                                LogException(ex);
                                LogManager.LogMessage(ex.ToString());
                            }
                            finally
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("Headers  x-country-code " + this.CountryCode);
                                // The full request body is written to the host communication log.
                                sb.AppendLine("Request " + req);
                                sb.AppendLine("URL " + url);
                                sb.AppendLine($"Response Code {response?.StatusCode}");
                                LogManager.LogMessage(sb.ToString(), SeverityLevel.Info, LogCategory.HostCommunication);
                            }

                        }
                    }
                }
            }

            // This is reached after either version 1 mode, after a caught exception in versions 2
            // or 3, or when no version or type branch matched, in which case response is still
            // null.
            return response;
        }

        public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message)
        {
            throw new NotImplementedException();
        }
    }
}
