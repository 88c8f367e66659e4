/*
 * Sends one SMS through a gateway that takes all its values in the URL query string, and records
 * the attempt through LogManager under SMSAPIType.VodafoneSMS. SendSms sets the thread-static
 * BankId that the four configuration properties read, validates the configuration and inputs, and
 * opens a log entry. It then fills MwServerConstants.SmartSMSGateWayTemplate with URL-escaped
 * values and posts to the resulting URL. A reply counts as sent only on HTTP 200 with a
 * data.status of SUCCESS. Other parsed replies throw, and the catch logs Failed and the exception
 * and returns false.
 */
using Common.Constants;
using Common.Exceptions;
using Framework.Definitions;
using Framework.Definitions.SMS;
using Framework.Interfaces;
using Framework.Manager;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net;
using System.Linq;
namespace Framework.Core
{
    class SmartSMSGatewayManager : ISms
    {
        /// <summary>
        /// Per-thread storage keeps sends running on different threads from seeing each other's
        /// bank id.
        /// </summary>
        [ThreadStatic]
        private static long? _bankId;
        private static long? BankId { get { return _bankId; } set { _bankId = value; } }
        private static string ServiceUrl
        {
            get
            {
                return SysConfigurationManager
                                .GetConfParameterValue(ConfParameterConstants.SmartSMSGatewayServiceUrl, BankId);
            }
        }
        private static string Username
        {
            get
            {
                return SysConfigurationManager
                                .GetConfParameterValue(ConfParameterConstants.SmartSMSGatewayUsername, BankId);
            }
        }
        private static string Password
        {
            get
            {
                return SysConfigurationManager
                                .GetConfParameterValue(ConfParameterConstants.SmartSMSGatewayPassword, BankId);
            }
        }
        private static string SenderId
        {
            get
            {
                return SysConfigurationManager
                                .GetConfParameterValue(ConfParameterConstants.SmartSMSGatewaySenderId, BankId);
            }
        }

        public bool SendSms(string toMobileNumber, string smsMessage, string logMessage, long communicationLogId = 0, long? bankId = default(long?), Common.Message.BankNotificationManagement.BankNotificationModel bankNotificationModel = null)
        {
            // BankId is set before the checks below because each property reads configuration for
            // it on every access. When WillSendFromBankApi returns false, values are looked up
            // with null.
            BankId = SOLRANEXOperationBase<RequestBase, ResponseBase>.WillSendFromBankApi(bankId)
                                                                                    ? bankId : null;
            // These checks run before the try, so any blank value returns false with no log entry
            // written.
            if (string.IsNullOrWhiteSpace(ServiceUrl)
                || string.IsNullOrWhiteSpace(Username)
                || string.IsNullOrWhiteSpace(Password)
                || string.IsNullOrWhiteSpace(SenderId)
                || string.IsNullOrWhiteSpace(toMobileNumber)
                || string.IsNullOrWhiteSpace(smsMessage))
            {
                return false;
            }

            long smsLogId = 0;
            try
            {
                bool valid = false;
                smsLogId = LogManager.LogSMS(SMSAPIType.VodafoneSMS, toMobileNumber, logMessage, null, 0, bankId);
                // Trim removes '?' from both ends of the configured URL, so a base with or without
                // a trailing '?' gives the same string before the template is appended.
                var serviceUrl = ServiceUrl.Trim('?');
                string format = MwServerConstants.SmartSMSGateWayTemplate;
                // The order must match the template's placeholders {0} to {5}: username, password,
                // sender id, number, message, then the local time as yyyy-MM-dd HH:mm:ss.
                // EscapeDataString encodes reserved characters, for example a space to %20 and &
                // to %26, so a message containing & stays one query value.
                object[] args = { Uri.EscapeDataString(Username), Uri.EscapeDataString(Password), Uri.EscapeDataString(SenderId), Uri.EscapeDataString(toMobileNumber), Uri.EscapeDataString(smsMessage), Uri.EscapeDataString(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))};
                // Holds the filled template, which is joined directly onto serviceUrl; the POST
                // itself carries no body.
                string response = string.Format(format, args);

                var clientSMS = new RestClient($"{serviceUrl}{response}");
                var requestSMS = new RestRequest(Method.POST);
                requestSMS.AddHeader(MwServerConstants.ContentType, MwServerConstants.ApplicationJson);

                IRestResponse restResponse = clientSMS.Execute(requestSMS);

                SmartSMSGatewayResponse smsRes = null;
                // Content is parsed only for status 200. Any other status leaves smsRes null and
                // leads to the false return below.
                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    smsRes = JsonConvert.DeserializeObject<SmartSMSGatewayResponse>(restResponse.Content);
                }

                if (restResponse.StatusCode == HttpStatusCode.OK
                    && smsRes != null)
                {
                    valid = true;
                }
                // This early false return bypasses the catch, so the log entry is left exactly as
                // it was opened.
                if (!valid)
                {
                    return false;
                }

                if (smsRes != null
                    && smsRes.data != null
                    && !string.IsNullOrWhiteSpace(smsRes.data.status)
                    && smsRes.data.status.ToUpper() == "SUCCESS")
                {
                    LogManager.LogSMS(SMSAPIType.VodafoneSMS, null, null, SMSAPIStatus.Success.ToString(), smsLogId);
                }
                else
                {
                    // Builds the text for the thrown exception. It is "Error" when no status came
                    // back; otherwise it is the status, with the first error's title appended
                    // after a hyphen when present, as in "FAILED-Invalid number".
                    var errorCode = "Error";
                    if (smsRes != null
                        && smsRes.data != null
                        && !string.IsNullOrWhiteSpace(smsRes.data.status))
                    {
                        errorCode = smsRes.data.status;
                        if (smsRes.errors != null && smsRes.errors.Any())
                        {
                            string title = smsRes.errors.First().title;
                            if (title != null)
                            {
                                errorCode = $"{errorCode}-{title}";
                            }
                        }
                    }
                    // The catch below handles this as well, marking the log entry Failed and
                    // returning false.
                    throw new Exception(string.Format(MwServerConstants.VodafoneSMSErrorFormat, restResponse.StatusCode, errorCode));
                }

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSMS(SMSAPIType.VodafoneSMS, null, null, SMSAPIStatus.Failed.ToString(), smsLogId);
                LogManager.LogException(ex, communicationLogId);
                return false;
            }
        }
    }
}
