/*
 * Sends one SMS through an HTTP gateway that takes a JSON body, and records the attempt through
 * LogManager. SendSms first sets the thread-static BankId, which every credential property reads
 * on each access. It then checks the inputs, opens an SMS log entry, posts the credentials, number
 * and text as JSON, and updates that log entry from the reply. Any exception after the checks is
 * caught: the entry is marked Failed, the exception is logged against communicationLogId, and the
 * method returns false.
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
using System.Web.Script.Serialization;

namespace Framework.Core
{
    class IvasSmsManager : ISms
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy. Sends running at the same time on different
        /// threads therefore cannot overwrite each other's bank id between setting it and reading
        /// the configuration.
        /// </summary>
        [ThreadStatic]
        private static long? _bankId;
        private static long? BankId { get { return _bankId; } set { _bankId = value; } }
        private static string Email
        {
            get
            {
                return SysConfigurationManager
                        .GetConfParameterValue(ConfParameterConstants.IvasSMSEmail, BankId);
            }
        }

        private static string Password
        {
            get
            {
                return SysConfigurationManager
                        .GetConfParameterValue(ConfParameterConstants.IvasSMSpassword, BankId);
            }
        }

        private static string IvasServiceUrl
        {
            get
            {
                return SysConfigurationManager
                                .GetConfParameterValue(ConfParameterConstants.IvasServiceUrl, BankId);
            }
        }


        public bool SendSms(string toMobileNumber, string smsMessage, string logMessage, long communicationLogId = 0
            , long? bankId = default(long?), Common.Message.BankNotificationManagement.BankNotificationModel bankNotificationModel = null)
        {
            // This must run before any property below is read, because they look up configuration
            // by BankId. When WillSendFromBankApi returns false, the lookups receive null instead
            // of the caller's bank id.
            BankId = SOLRANEXOperationBase<RequestBase, ResponseBase>.WillSendFromBankApi(bankId)
                                                                            ? bankId : null;
            // These checks sit outside the try. A blank credential, number or message returns
            // false with no SMS log entry, and a failing configuration lookup is not caught here.
            if (string.IsNullOrWhiteSpace(Email)
                || string.IsNullOrWhiteSpace(Password)
                  || string.IsNullOrWhiteSpace(toMobileNumber)
                  || string.IsNullOrWhiteSpace(smsMessage))
            {
                return false;
            }

            long smsLogId = 0;
            try
            {
                bool valid = false;
                // The later LogSMS calls use the returned id to update this same entry. If
                // anything throws before this assignment, the catch updates id 0.
                smsLogId = LogManager.LogSMS(SMSAPIType.IvasSMS, toMobileNumber, logMessage, null, 0, bankId);

                // JavaScriptSerializer uses the anonymous type's property names as the JSON keys,
                // so renaming a property changes the field the gateway receives.
                var MessageObj = new
                {
                    username = Email,
                    password = Password,
                    msisdn = toMobileNumber,
                    message = smsMessage
                };

                var serializerMessage = new JavaScriptSerializer();
                string jsonMessage = serializerMessage.Serialize(MessageObj);

                var clientSMS = new RestClient(IvasServiceUrl);
                var requestSMS = new RestRequest(Method.POST);
                requestSMS.AddHeader(MwServerConstants.ContentType, MwServerConstants.ApplicationJson);
                requestSMS.AddParameter(MwServerConstants.ApplicationJson, jsonMessage, ParameterType.RequestBody);
                IRestResponse response = clientSMS.Execute(requestSMS);
                // Deserialize throws on content it cannot parse, and the catch turns that into
                // false.
                var ivasSMSRes = serializerMessage.Deserialize<IvasSMSRes>(response.Content);
                if (response.StatusCode == HttpStatusCode.OK
                    && ivasSMSRes != null)
                {
                    valid = true;
                }

                // A non-200 status or a null parsed reply returns false directly without going
                // through the catch. The log entry then keeps only what was written when it was
                // opened.
                if (!valid)
                {
                    return false;
                }
                LogManager.LogSMS(SMSAPIType.IvasSMS, null, null, ivasSMSRes.message, smsLogId);
                // Only reply code 5 counts as sent. Any other code throws after the reply message
                // has already been logged, so the catch then overwrites that entry's status with
                // Failed.
                if (ivasSMSRes.code != 5)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.SendMessageError);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSMS(SMSAPIType.IvasSMS, null, null, SMSAPIStatus.Failed.ToString(), smsLogId);
                LogManager.LogException(ex, communicationLogId);
                return false;
            }
        }
    }
}
