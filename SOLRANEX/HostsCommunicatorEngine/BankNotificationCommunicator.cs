/*
 * Sends a bank notification to the host as one JSON POST per call, with no lasting connection, and
 * turns the answer into a SendBankNotificationRes. Every overload for ExternalRequestBase ends in
 * the one that posts; the CYDAREL overload refuses. Errors are not thrown: they are logged and
 * reported as RoutingResult.Failure.
 */
using System;
using System.Net.Http;
using System.Text;
using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.BankNotificationManagement;
using Newtonsoft.Json;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// The bank's notification (SMS) service: posts a SendBankNotificationReq as JSON to the host's address and answers
    /// its SendBankNotificationRes (ResponseCode "0": sent).
    /// </summary>
    public class BankNotificationCommunicator : HostsCommunicatorWithVariables
    {
        /// <summary>
        /// No link is held open, since each send creates its own HttpClient, so there is nothing to
        /// connect.
        /// </summary>
        public override bool Connect()
        {
            return true;
        }

        public override bool Disconnect()
        {
            return true;
        }

        public override ExternalCYDARELResponseBase SendMessage(ExternalCYDARELRequestBase Message)
        {
            throw new NotSupportedException("CYDAREL requests go through the CYDAREL host");
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            return SendMessage(Message);
        }

        public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message)
        {
            return SendMessage(Message);
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message)
        {
            var result = new SendBankNotificationRes();
            try
            {
                string body = JsonConvert.SerializeObject(Message);
                // ReadTimeout bounds the whole request, including reading the body. The default of
                // 60000 allows 60 seconds.
                using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(ReadTimeout) })
                {
                    HttpResponseMessage response = client.PostAsync(BaseUrl, new StringContent(body, Encoding.UTF8, "application/json")).Result;
                    string content = response.Content == null ? null : response.Content.ReadAsStringAsync().Result;
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        JsonConvert.PopulateObject(content, result);
                    }
                    // When the body is empty or has no Response, the HTTP status stands in. A 500
                    // with body "error" gives ResponseCode "500" and ResponseMessage "error".
                    if (result.Response == null)
                    {
                        result.Response = new BankNotificationResponse { ResponseCode = ((int)response.StatusCode).ToString(), ResponseMessage = content };
                    }
                    // Success means the host answered, whatever its status. Only an exception,
                    // such as a timeout, a refused connection or unreadable JSON, gives Failure.
                    result.RoutingResult = RoutingResult.Success;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                result.RoutingResult = RoutingResult.Failure;
            }
            return result;
        }
    }
}
