/*
 * Sends one SMS through an HTTP gateway and records the attempt in the SMS log. SendSms first sets
 * the thread's BankId, because the five configuration properties read it on every access. It then
 * checks the configuration and input, writes a log row, builds and signs the request, and posts it
 * as XML. Finally it updates the same log row with the outcome. Missing values, a non-OK reply, an
 * empty body and any exception all return false; a non-success ResultStatus is thrown and then
 * caught, so it also ends as false.
 */
using Common.Constants;
using Common.Exceptions;
using Framework.Definitions;
using Framework.Definitions.SMS;
using Framework.Interfaces;
using Framework.Manager;
using RestSharp;
using System;
using System.Net;
using System.Security;

namespace Framework.Core
{
    /// <summary>
    /// Sends SMS through the Vodafone Web2SMS gateway: an XML SubmitSMSRequest signed by SmsSecureHash with the account's secret key.
    /// </summary>
    class VodafoneSMSManager : ISms
    {
        /// <summary>
        /// ThreadStatic gives each thread its own _bankId, so SendSms calls running at the same
        /// time on different threads don't overwrite each other's bank.
        /// </summary>
        [ThreadStatic]
        private static long? _bankId;
        /// <summary>
        /// Passed as the bank id to every configuration lookup below; SendSms sets it before
        /// reading any of them.
        /// </summary>
        private static long? BankId { get { return _bankId; } set { _bankId = value; } }

        /// <summary>
        /// Each of these five properties calls SysConfigurationManager again on every read, with
        /// the current BankId. SendSms reads each one twice: once in the blank check and once when
        /// it uses the value.
        /// </summary>
        private static string AccountId
        {
            get { return SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.VodafoneSMSAccountId, BankId); }
        }

        private static string Password
        {
            get { return SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.VodafoneSMSPassword, BankId); }
        }

        private static string SenderName
        {
            get { return SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.VodafoneSMSSenderName, BankId); }
        }

        private static string SecretKey
        {
            get { return SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.VodafoneSecretKey, BankId); }
        }

        private static string ServiceUrl
        {
            get { return SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.VodafoneServiceUrl, BankId); }
        }

        public bool SendSms(string toMobileNumber, string smsMessage, string logMessage, long communicationLogId = 0, long? bankId = default(long?), Common.Message.BankNotificationManagement.BankNotificationModel bankNotificationModel = null)
        {
            // The caller's bankId is kept only when WillSendFromBankApi accepts it; otherwise the
            // configuration is read with a null bank id.
            BankId = SOLRANEXOperationBase<RequestBase, ResponseBase>.WillSendFromBankApi(bankId) ? bankId : null;
            // A blank configuration value or input returns false before any SMS log row is
            // written.
            if (string.IsNullOrWhiteSpace(AccountId)
                || string.IsNullOrWhiteSpace(Password)
                || string.IsNullOrWhiteSpace(SenderName)
                || string.IsNullOrWhiteSpace(SecretKey)
                || string.IsNullOrWhiteSpace(ServiceUrl)
                || string.IsNullOrWhiteSpace(toMobileNumber)
                || string.IsNullOrWhiteSpace(smsMessage))
            {
                return false;
            }

            // Starts at 0 so the catch can still pass it when LogSMS itself throws; the failure
            // update then goes out with id 0.
            long smsLogId = 0;
            try
            {
                // Writes the log row with logMessage, not smsMessage, and no status. The id it
                // returns is what the later LogSMS calls update.
                smsLogId = LogManager.LogSMS(SMSAPIType.VODAFONE, toMobileNumber, logMessage, null, 0, bankId);

                var request = new VodafoneSmsReq
                {
                    AccountId = AccountId,
                    Password = Password,
                    SenderName = SenderName,
                    ReceiverMSISDN = toMobileNumber,
                    SMSText = smsMessage
                };
                // The hash is computed from the filled-in request, so every other field must be
                // set before this line.
                request.SecureHash = SmsSecureHash.GenerateHashString(request, SecretKey);

                // Every value except the hash is XML-escaped, so characters like & or < in the
                // text can't break the body (for example, "A&B" is sent as "A&amp;B"). The
                // escaping happens after hashing, so the hash covers the unescaped values.
                var body = string.Format(MwServerConstants.VodafoneMessageTemplate,
                    SecurityElement.Escape(request.AccountId),
                    SecurityElement.Escape(request.Password),
                    request.SecureHash,
                    SecurityElement.Escape(request.SenderName),
                    SecurityElement.Escape(request.ReceiverMSISDN),
                    SecurityElement.Escape(request.SMSText));

                var client = new RestClient(ServiceUrl);
                var restRequest = new RestRequest(Method.POST);
                restRequest.AddHeader(MwServerConstants.ContentType, MwServerConstants.ApplicationXml);
                restRequest.AddParameter(MwServerConstants.ApplicationXml, body, ParameterType.RequestBody);
                // Execute deserializes the reply body into SubmitSMSResponse; Data stays null when
                // the body can't be read as one.
                IRestResponse<SubmitSMSResponse> response = client.Execute<SubmitSMSResponse>(restRequest);

                // An HTTP failure or an unreadable body marks the log row Failed and returns
                // false.
                if (response.StatusCode != HttpStatusCode.OK || response.Data == null)
                {
                    LogManager.LogSMS(SMSAPIType.VODAFONE, null, null, SMSAPIStatus.Failed.ToString(), smsLogId);
                    return false;
                }

                // The gateway's own ResultStatus text is stored in the row before it is checked.
                LogManager.LogSMS(SMSAPIType.VODAFONE, null, null, response.Data.ResultStatus, smsLogId);
                if (response.Data.ResultStatus != MwServerConstants.SUCCESS)
                {
                    // This throw lands in the catch below, which overwrites the row's status with
                    // Failed and logs the exception together with the gateway's two status values.
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.VodafoneSMSErrorFormat, response.Data.ResultStatus, response.Data.SMSStatus));
                }

                return true;
            }
            catch (Exception ex)
            {
                // Runs for any failure inside the try, including a throw from the first LogSMS,
                // when smsLogId is still 0.
                LogManager.LogSMS(SMSAPIType.VODAFONE, null, null, SMSAPIStatus.Failed.ToString(), smsLogId);
                LogManager.LogException(ex, communicationLogId);
                return false;
            }
        }
    }
}
