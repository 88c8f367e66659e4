/*
 * Sends one SMS through an HTTP gateway configured in system settings, and logs the attempt before
 * sending and the outcome after. Each property reads its setting from configuration anew on every
 * access. SendSMS first creates a log record and keeps its id. It then builds a VodafoneSmsReq,
 * hashes it with the secret key, fills an XML template with escaped values, posts it and reads the
 * reply as a SubmitSMSResponse. Every later status, success or failure, is logged against that
 * same id. SendSMSAsync runs SendSMS on a background task and returns at once.
 */
using Common.Constants;
using RestSharp;


using System;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace INVCHost.Manager
{
    class VodafoneSMSManager
    {
        static string AccountId
        {
            get
            {
                return SysConfigurationManager.GetConfParameterValue(AppCofigurationsConstants.VodafoneSMSAccountId);
            }
        }
        static string Password
        {
            get
            {
                return SysConfigurationManager.GetConfParameterValue(AppCofigurationsConstants.VodafoneSMSPassword);
            }
        }
        static string SenderName
        {
            get
            {
                return SysConfigurationManager.GetConfParameterValue(AppCofigurationsConstants.VodafoneSMSSenderName);
            }
        }
        static string VodafoneSecretKey
        {
            get
            {
                return SysConfigurationManager.GetConfParameterValue(AppCofigurationsConstants.VodafoneSecretKey);
            }
        }
        static string VodafoneServiceUrl
        {
            get
            {
                return SysConfigurationManager.GetConfParameterValue(AppCofigurationsConstants.VodafoneServiceUrl);
            }
        }
        public static bool SendSMS(string toMobileNumber, string SMS)
        {
            // Missing credentials, recipient or text return false before anything is logged. The
            // secret key and service URL are not checked here.
            if (string.IsNullOrWhiteSpace(AccountId) || string.IsNullOrWhiteSpace(Password) || string.IsNullOrWhiteSpace(SenderName) || string.IsNullOrWhiteSpace(toMobileNumber) || string.IsNullOrWhiteSpace(SMS))
            {
                return false;
            }

            // Declared outside the try block so the catch block can update the same log record. It
            // stays 0 if the first LogSMS call throws.
            int logSMSId = 0;

            try
            {
                bool result = false;
                // The first call passes id 0 and a null status, and returns the new record's id.
                // Later calls pass that id with a status and null number and text.
                logSMSId = LogManager.LogSMS(
                    global::Common.Constants.SMSAPIType.VODAFONE,
                    toMobileNumber,
                    SMS,
                    null,
                    0,
                    null
                    );

                VodafoneSmsReq sendSmsRequest = new VodafoneSmsReq()
                {
                    ReceiverMSISDN = toMobileNumber,
                    AccountId = AccountId,
                    Password = Password,
                    SenderName = SenderName,
                    SMSText = SMS
                };
                // Set after every other field, because GenerateHashString receives the whole
                // request object.
                sendSmsRequest.SecureHash = SmsSecureHash.GenerateHashString(sendSmsRequest, VodafoneSecretKey);

                var client = new RestClient(VodafoneServiceUrl);

                var request = new RestRequest(Method.POST);
                request.AddHeader(INVConstants.ContentType, INVConstants.ApplicationXml);


                // Escape replaces XML special characters such as < and &, so the account values
                // and message text cannot break the XML body. The six arguments fill template
                // placeholders 0 to 5 in this order.
                var messaageTemplate = string.Format(global::Common.Constants.AppCofigurationsConstants.VodafoneMessaageTemplate,
                    SecurityElement.Escape(sendSmsRequest.AccountId),
                    SecurityElement.Escape(sendSmsRequest.Password),
                    SecurityElement.Escape(sendSmsRequest.SecureHash),
                    SecurityElement.Escape(sendSmsRequest.SenderName),
                    SecurityElement.Escape(toMobileNumber),
                    SecurityElement.Escape(sendSmsRequest.SMSText)
                    );
                request.AddParameter(INVConstants.ApplicationXml, messaageTemplate, ParameterType.RequestBody);
                IRestResponse<SubmitSMSResponse> response = client.Execute<SubmitSMSResponse>(request);

                SubmitSMSResponse result_1 = response.Data;
                // A non-200 status or a null Data leaves result false. In that case no status is
                // logged and the method returns false.
                if (response.StatusCode == System.Net.HttpStatusCode.OK && result_1 != null)
                {
                    result = true;
                }
                if (result)
                {
                    LogManager.LogSMS(
                        global::Common.Constants.SMSAPIType.VODAFONE,
                        null, null,
                        result_1.ResultStatus,
                        logSMSId,
                        null
                        );
                    // A 200 reply whose ResultStatus is not the success constant becomes an
                    // exception. The catch block then logs FAILED_TO_SUBMIT against the same
                    // record and returns false.
                    if (result_1.ResultStatus != global::Common.Constants.MwServerConstants.SUCCESS)
                    {
                        throw new Exception(string.Format(global::Common.Constants.MwServerConstants.VodafoneSMSErrorFormat,
                            result_1.ResultStatus,
                            result_1.SMSStatus
                            )
                        );
                    }
                }

                return result;

            }
            catch (Exception ex)
            {
                // Any exception from the try block ends here, including the status check above.
                // The failure is recorded on the record created at the start, or with id 0 if that
                // record was never created.
                LogManager.LogSMS(
                        global::Common.Constants.SMSAPIType.VODAFONE,
                        null, null,
                        global::Common.Constants.SMSAPIStatus.FAILED_TO_SUBMIT.ToString(),
                        logSMSId,
                        null
                        );
                LogManager.LogException(ex);
                return false;
            }

        }
        /// <summary>
        /// Always returns true before the send has run, so the caller never learns the real
        /// outcome. Only the log records written by SendSMS show it.
        /// </summary>
        public static bool SendSMSAsync(string toMobileNumber, string SMS)
        {

            Task.Factory.StartNew(() =>
            {
                SendSMS(toMobileNumber, SMS);
            });
            return true;


        }
    }
}
