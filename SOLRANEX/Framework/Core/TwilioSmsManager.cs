/*
 * Holds two SMS helpers. SmsSecureHash builds an uppercase hex HMAC-SHA256 signature over the
 * account, password, sender, receiver and text of a VodafoneSmsReq. TwilioSmsManager sends one SMS
 * through the Twilio SDK: it sets a thread-static BankId for its configuration properties,
 * normalizes the number and initializes the SDK's static TwilioClient. If configured, it routes
 * the SDK's HTTP traffic through the nested ApiAddress handler. It logs the attempt and outcome
 * through LogManager and turns any exception into false.
 */
using Common.Constants;
using Common.Exceptions;
using Framework.Definitions;
using Framework.Definitions.SMS;
using Framework.Interfaces;
using Framework.Manager;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Twilio;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace Framework.Core
{
    /*This is Vodafone SMS*/
    public static class SmsSecureHash
    {
        /// <summary>
        /// Joins the five request fields into a key=value string separated by '&amp;' and signs it
        /// with the secret key. Blank fields are left out of the signed string entirely.
        /// </summary>
        public static string GenerateHashString(VodafoneSmsReq request, string vodafoneSecretKey)
        {
            var composeData = ComposeData(new Dictionary<string, string>
                    {
                        {
                            MwServerConstants.AccountId,
                             request.AccountId
                        },
                        {
                            MwServerConstants.Password,
                            request.Password
                        },
                        {
                            MwServerConstants.SenderName,
                            request.SenderName
                        },
                        {
                            MwServerConstants.ReceiverMSISDN,
                            request.ReceiverMSISDN
                        },
                        {
                            MwServerConstants.SMSText,
                            request.SMSText
                        },
                    }
             );

            return GenerateSecureHash(composeData, vodafoneSecretKey);
        }

        private static string GenerateSecureHash(string request, string secretKey)
        {
            // Both the key and the data are UTF-8 encoded before hashing.
            var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey));
            var requestInBytes = Encoding.UTF8.GetBytes(request);

            var hash = hmac.ComputeHash(requestInBytes);
            // BitConverter gives pairs such as "3F-A0". Removing the dashes leaves 64 hex
            // characters for the 32-byte SHA-256 result.
            string hashString2 = BitConverter.ToString(hash).Replace("-", "").ToUpper();
            return hashString2;
        }


        private static string
                 ComposeData(Dictionary<string, string> requestParameters)
        {
            // A null dictionary yields an empty string, which GenerateSecureHash still hashes.
            if (requestParameters == null)
            {
                return string.Empty;
            }
            string rawData = string.Empty;

            requestParameters = requestParameters.ToDictionary(pair => pair.Key, pair => pair.Value);
            foreach (var parameter in requestParameters)
            {
                // Null, empty and whitespace-only values are skipped along with their key, so
                // fields A, blank and S produce "k1=A&k3=S".
                if (parameter.Value != null && !string.IsNullOrWhiteSpace(parameter.Value))
                {
                    rawData = rawData + $"{parameter.Key}={parameter.Value}&";
                }
            }

            // Each kept pair ends with '&', and Trim drops the last one. When every value is
            // blank, the result is an empty string.
            return rawData.Trim('&');
        }
    }

    class TwilioSmsManager : ISms
    {
        /// <summary>
        /// Each thread keeps its own value, so sends on different threads do not mix bank ids
        /// between setting BankId and reading the configuration.
        /// </summary>
        [ThreadStatic]
        private static long? _bankId;
        private static long? BankId { get { return _bankId; } set { _bankId = value; } }
        private static string TwilioAccountSID
        {
            get
            {
                return SysConfigurationManager
                        .GetConfParameterValue(ConfParameterConstants.TwilioAccountSID, BankId);
            }
        }

        private static string TwilioAuthToken
        {
            get
            {
                return SysConfigurationManager
                        .GetConfParameterValue(ConfParameterConstants.TwilioAuthToken, BankId);
            }
        }

        private static string TwilioFromNumber
        {
            get
            {
                return SysConfigurationManager
                                .GetConfParameterValue(ConfParameterConstants.TwilioFromNumber, BankId);
            }
        }


        public bool SendSms(string toMobileNumber, string smsMessage, string logMessage, long communicationLogId = 0,
            long? bankId = default(long?), Common.Message.BankNotificationManagement.BankNotificationModel bankNotificationModel = null)
        {
            // BankId must be set before any configuration property is read. A false
            // WillSendFromBankApi result makes the lookups use null.
            BankId = SOLRANEXOperationBase<RequestBase, ResponseBase>.WillSendFromBankApi(bankId)
                                                                          ? bankId : null;
            // These checks sit outside the try, so blank configuration or inputs return false
            // without a log entry.
            if (string.IsNullOrWhiteSpace(TwilioAccountSID)
                || string.IsNullOrWhiteSpace(TwilioAuthToken)
                || string.IsNullOrWhiteSpace(TwilioFromNumber)
                || string.IsNullOrWhiteSpace(toMobileNumber)
                || string.IsNullOrWhiteSpace(smsMessage))
            {
                return false;
            }

            long smsLogId = 0;
            try
            {
                // A leading '+' is removed first. Numbers starting with "01" then get "+2" in
                // front, and all others get "+". So "+01012345678" becomes "+201012345678", and
                // "447700900123" becomes "+447700900123".
                toMobileNumber = toMobileNumber.TrimStart('+');
                toMobileNumber = toMobileNumber.StartsWith("01") ? $"+2{toMobileNumber}" : $"+{toMobileNumber}";
                // TwilioClient is static, so these credentials, and any rest client set below,
                // apply to the whole process rather than only this call.
                TwilioClient.Init(TwilioAccountSID, TwilioAuthToken);
                string apiUrl = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.TwilioApiUrl, BankId);
                // When TwilioApiUrl is configured, the SDK's rest client is replaced by one whose
                // HttpClient passes every request through ApiAddress.
                if (!string.IsNullOrWhiteSpace(apiUrl))
                {
                    TwilioClient.SetRestClient(new Twilio.Clients.TwilioRestClient(TwilioAccountSID, TwilioAuthToken,
                        httpClient: new Twilio.Http.SystemNetHttpClient(new System.Net.Http.HttpClient(new ApiAddress(new Uri(apiUrl))))));
                }
                // The log entry is opened only after client setup, so a failure in Init or in
                // parsing apiUrl is logged against id 0.
                smsLogId = LogManager.LogSMS(SMSAPIType.TwilioSMS, toMobileNumber, logMessage, null, 0, bankId);
                MessageResource smsRes = MessageResource.Create(
                                                        to: new PhoneNumber(toMobileNumber),
                                                        from: new PhoneNumber(TwilioFromNumber),
                                                        body: smsMessage);

                // The returned status is logged first. A non-null ErrorCode then throws, and the
                // catch overwrites the entry with Failed. A null result skips both steps and still
                // returns true.
                if (smsRes != null)
                {
                    LogManager.LogSMS(SMSAPIType.TwilioSMS, null, null, smsRes.Status.ToString(), smsLogId);
                    if (smsRes.ErrorCode != null)
                    {
                        throw new SOLRANEXSystemException(string.Format(MwServerConstants.TwilioSMSErrorFormat,
                                                                smsRes.ErrorCode, smsRes.Status.ToString(),
                                                                smsRes.ErrorMessage));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSMS(SMSAPIType.TwilioSMS, null, null, SMSAPIStatus.Failed.ToString(), smsLogId);
                LogManager.LogException(ex, communicationLogId);
                return false;
            }
        }

        /// <summary>Sends Twilio's requests to the TwilioApiUrl address instead of api.twilio.com.</summary>
        private class ApiAddress : System.Net.Http.DelegatingHandler
        {
            private readonly Uri address;

            /// <summary>
            /// The inner HttpClientHandler performs the actual sending after SendAsync has
            /// rewritten the address.
            /// </summary>
            public ApiAddress(Uri address) : base(new System.Net.Http.HttpClientHandler())
            {
                this.address = address;
            }

            protected override System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
            {
                // Combining with the absolute PathAndQuery keeps the SDK's path and query but
                // takes scheme, host and port from address. Because that path starts with '/', it
                // replaces any path in the configured address instead of being appended to it.
                request.RequestUri = new Uri(address, request.RequestUri.PathAndQuery);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
