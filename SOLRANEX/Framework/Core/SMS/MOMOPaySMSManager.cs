/*
 * Sends an SMS through the notification host configured for a bank and reports whether the host
 * accepted it. SendSms needs both a bank id and a notification model, resolves the bank's host
 * from the cache and host list, and branches on the host's message format. The
 * BankNotificationJSON branch maps the model into a SharedReq and succeeds when the reply's
 * ResponseCode is "0". The MOMOPayNotification branch builds one of three versioned payloads,
 * records an SMS log row, and succeeds only on the expected HTTP status plus a "0000" body status.
 * Every other case returns false.
 */
using Framework.Definitions;
using Framework.Interfaces;
using Framework.Manager;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using Newtonsoft.Json;
using System;
using System.Linq;
using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.CubeMessages;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPayNotification;
using Common.Message.IntegrationMessages.MOMOPay;
using System.Net;
using Common.Message.BankNotificationManagement;
using Common.Message.IntegrationMessages.BankNotificationManagement;
using SharedReq = Common.Message.IntegrationMessages.BankNotificationManagement.SharedReq;

namespace Framework.Core.SMS
{
    /// <summary>
    /// Holds no state; each call resolves its host afresh from CacheManager and MWServer.
    /// </summary>
    public class BankNotificationSMSManager : ISms
    {
        /// <summary>
        /// logMessage, not smsMessage, goes into the SMS log, and communicationLogId is not read
        /// here. Exceptions from either send path reach the caller.
        /// </summary>
        public bool SendSms(string toMobileNumber, string smsMessage, string logMessage, long communicationLogId = 0, long? bankId = null, BankNotificationModel bankNotificationModel = null)
        {
            // Without a bank id and a model, nothing is sent and the result is false.
            if (bankId != null && bankNotificationModel != null)
            {
                var bankConfig = CacheManager.Instance.GetBankConfiguration(bankId.Value);
                if (bankConfig != null)
                {
                    HostsCommunicator hostsCommunicator=null;
                    // Only a positive HostRefIdForNotification is looked up. Null or zero leaves
                    // the host null, which ends in false.
                    if (bankConfig.HostRefIdForNotification!=null&&bankConfig.HostRefIdForNotification.Value>0)
                    {
                        hostsCommunicator= MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(s=>s.HostRefId==bankConfig.HostRefIdForNotification.Value);

                    }

                    if (hostsCommunicator != null && hostsCommunicator.MessageFormat == MessageFormat.BankNotificationJSON)
                    {
                        // Fields are copied from the model, and TranCode is the numeric
                        // BankNotification code as a string. A TransactionDateTime equal to
                        // DateTime.MinValue is sent as null; any other value is formatted
                        // day-month-year on a 24-hour clock.
                        SharedReq req = new SharedReq
                        {
                            TranCode = ((int)ExternalTransactionCodes.BankNotification).ToString(),
                            AccessKey = AccessKey.SMS,
                            SrcAccount = toMobileNumber,
                            Message = smsMessage,
                            HostRefId = bankNotificationModel.HostRefId,
                            Action = bankNotificationModel.Action,
                            MerchantId = bankNotificationModel.MerchantId,
                            MerchantName = bankNotificationModel.MerchantName,
                            TerminalId = bankNotificationModel.TerminalId,
                            TransactionAmount = bankNotificationModel.TransactionAmount,
                            CardHolderName = bankNotificationModel.CardHolderName,
                            ExternalReceiptNo = bankNotificationModel.ExternalReceiptNo,
                            MaskCard = bankNotificationModel.MaskCard,
                            TransactionId = bankNotificationModel.TransactionId,
                            PayLinkUrl = bankNotificationModel.PayLinkUrl,
                            TransactionDateTime = bankNotificationModel.TransactionDateTime != DateTime.MinValue ? bankNotificationModel.TransactionDateTime.ToString("dd-MM-yyyy HH:mm:ss") : null,
                            UserName = bankNotificationModel.UserName,
                            Password = bankNotificationModel.Password,
                            PayerName = bankNotificationModel.PayerName,
                            MerchantMessage = bankNotificationModel.MerchantMessage,
                            GeneratedOTP = bankNotificationModel.GeneratedOtp,



                        };

                        // The request content travels in AdditionalData, while
                        // ConvertToExternalRequest gets only an empty ExecuteTransactionReq. The
                        // HBL configuration carries just the merchant and terminal ids.
                        MessagesAdapter messagesAdapter = MessagesAdapter.CreateAdapter(hostsCommunicator.MessageType, hostsCommunicator.MessageFormat);
                        messagesAdapter.AdditionalData = req;
                        ExternalRequestBase extRequest = messagesAdapter.ConvertToExternalRequest(new ExecuteTransactionReq(), hostsCommunicator.MessageFormat);
                        HBLConfigurations hblConfigurations = new HBLConfigurations
                        {
                            MerchantRefId = bankNotificationModel?.MerchantRefId,
                            TerminalNodeId = bankNotificationModel?.TerminalNodeId
                        };
                        ExternalResponseBase extResponse = hostsCommunicator.SendMessage(extRequest, hblConfigurations);
                        // A null reply falls through to false. A non-null reply must be a
                        // SendBankNotificationRes, and success needs a Response whose ResponseCode
                        // is exactly "0".
                        if (extResponse != null)
                        {
                            var BankNotificationRes = (SendBankNotificationRes)extResponse;
                            return BankNotificationRes != null && BankNotificationRes.Response != null && BankNotificationRes.Response.ResponseCode == "0";
                            
                        }
                    }
                    else if (hostsCommunicator != null && hostsCommunicator.MessageFormat == MessageFormat.MOMOPayNotification)
                    {
                        // The send is logged before it is tried. The returned id lets the reply's
                        // status text be written to the same row later.
                        long smsLogId = LogManager.LogSMS(SMSAPIType.MOMOPay, toMobileNumber, logMessage, null, 0, bankId);
                        // Kept for the finally block, which logs these values on every exit.
                        string requestLog = null;
                        string responseLog = null;
                        string responseCode = null;
                        DateTime? beginTime = null;
                        DateTime? endTime = null;
                        ExternalRequestBase notificationReq = null;
                        MOMOPayNotificationConfigurations notificationConfigurations = null;
                        try
                        {
                            // MomoPaySMSVersion picks the payload. Version 1 prefixes the number
                            // with "+" and sends isFromRange as "false". Versions 2 and 3 put the
                            // bare number in a one-element receiverAddress, and version 3 also
                            // sets serviceCode. Any other version leaves the request and
                            // configuration null.
                            if (hostsCommunicator.MomoPaySMSVersion == 1)
                            {
                                notificationReq = new MOMOPayNotificationExternalReq
                                {
                                    body = smsMessage,
                                    @from = hostsCommunicator.MoMoPayTargetEnvironment,
                                    to = "+" + toMobileNumber,
                                    isFromRange = false.ToString().ToLower()
                                };
                            }
                            else if (hostsCommunicator.MomoPaySMSVersion == 2)
                            {
                                notificationReq = new MOMOPayNotificationV2ExternalReq
                                {
                                    clientCorrelator = hostsCommunicator.CorrelationId,
                                    message = smsMessage,
                                    receiverAddress = new string[] { toMobileNumber },
                                    senderAddress = hostsCommunicator.MoMoPayTargetEnvironment
                                };
                            }
                            else if (hostsCommunicator.MomoPaySMSVersion == 3)
                            {
                                notificationReq = new MOMOPayNotificationV2ExternalReq
                                {
                                    clientCorrelator = hostsCommunicator.CorrelationId,
                                    message = smsMessage,
                                    receiverAddress = new string[] { toMobileNumber },
                                    senderAddress = hostsCommunicator.MoMoPayTargetEnvironment,
                                    serviceCode = hostsCommunicator.MoMoPayTargetEnvironment
                                };
                            }

                            // The SMS text is masked as "***" in the logged request. Replace
                            // throws on an empty or null smsMessage, and the catch records that
                            // and rethrows.
                            requestLog = JsonConvert.SerializeObject(notificationReq).Replace(smsMessage, "***");

                            MessagesAdapter notificationAdapter = MessagesAdapter.CreateAdapter(hostsCommunicator.MessageType, hostsCommunicator.MessageFormat);
                            notificationAdapter.AdditionalData = notificationReq;
                            // Each version sets its own TransactionTypeId (0, 1, 2) and
                            // NotificationType (SMS, SMSV2, SMSV3), matching the payload built
                            // above.
                            if (hostsCommunicator.MomoPaySMSVersion == 1)
                            {
                                notificationAdapter.TransactionTypeId = 0;
                                notificationConfigurations = new MOMOPayNotificationConfigurations
                                {
                                    NotificationType = MOMOPayNotificationConstants.MOMOPayNotificationType.SMS
                                };
                            }
                            else if (hostsCommunicator.MomoPaySMSVersion == 2)
                            {
                                notificationAdapter.TransactionTypeId = 1;
                                // MerchantId is parsed as a decimal, so a non-numeric id throws
                                // FormatException before anything is sent.
                                CountryDBHelper.GetCountry(MerchantDBHelper.GetMerchantByMerchantId(decimal.Parse(bankNotificationModel.MerchantId), false).CountryId, null);
                                notificationConfigurations = new MOMOPayNotificationConfigurations
                                {
                                    NotificationType = MOMOPayNotificationConstants.MOMOPayNotificationType.SMSV2
                                };
                            }
                            else if (hostsCommunicator.MomoPaySMSVersion == 3)
                            {
                                notificationAdapter.TransactionTypeId = 2;
                                CountryDBHelper.GetCountry(MerchantDBHelper.GetMerchantByMerchantId(decimal.Parse(bankNotificationModel.MerchantId), false).CountryId, null);
                                notificationConfigurations = new MOMOPayNotificationConfigurations
                                {
                                    NotificationType = MOMOPayNotificationConstants.MOMOPayNotificationType.SMSV3
                                };
                            }

                            ExternalRequestBase extNotificationRequest = notificationAdapter.ConvertToExternalRequest(new ExecuteTransactionReq(), hostsCommunicator.MessageFormat);
                            // Times the send for the finally log. If SendMessage throws, endTime
                            // stays null and prints as empty.
                            beginTime = DateTime.Now;
                            ExternalResponseBase notificationResponse = hostsCommunicator.SendMessage(extNotificationRequest, notificationConfigurations);
                            endTime = DateTime.Now;
                            if (notificationResponse != null)
                            {
                                var sharedRes = (Common.Message.IntegrationMessages.MOMOPayNotification.SharedRes)notificationResponse;
                                // Holds the HTTP status name, such as "Created", for the log.
                                responseCode = sharedRes?.ResponseCode?.ToString();

                                if (hostsCommunicator.MomoPaySMSVersion == 1)
                                {
                                    // Version 1 needs HTTP 200 OK and a non-blank body. The
                                    // statusDescription goes to the SMS log row, and success
                                    // requires statusCode "0000". Any other reply falls through to
                                    // false.
                                    if (sharedRes != null && sharedRes.ResponseCode == HttpStatusCode.OK && !string.IsNullOrWhiteSpace(sharedRes.ResponseStr))
                                    {
                                        responseLog = sharedRes.ResponseStr;
                                        var notificationRes = JsonConvert.DeserializeObject<MOMOPayNotificationExternalRes>(sharedRes.ResponseStr);
                                        LogManager.LogSMS(SMSAPIType.MOMOPay, null, null, notificationRes?.statusDescription, smsLogId, null);
                                        return notificationRes != null && notificationRes.statusCode == "0000";
                                    }
                                }
                                else if (hostsCommunicator.MomoPaySMSVersion == 2 || hostsCommunicator.MomoPaySMSVersion == 3)
                                {
                                    // Versions 2 and 3 need HTTP 201 Created instead and log
                                    // statusMessage. Success again requires statusCode "0000".
                                    if (sharedRes != null && sharedRes.ResponseCode == HttpStatusCode.Created && !string.IsNullOrWhiteSpace(sharedRes.ResponseStr))
                                    {
                                        responseLog = sharedRes.ResponseStr;
                                        var notificationV2Res = JsonConvert.DeserializeObject<MOMOPayNotificationV2ExternalRes>(sharedRes.ResponseStr);
                                        LogManager.LogSMS(SMSAPIType.MOMOPay, null, null, notificationV2Res?.statusMessage, smsLogId, null);
                                        return notificationV2Res != null && notificationV2Res.statusCode == "0000";
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error text becomes the logged response before the exception is
                            // rethrown unchanged.
                            responseLog = ex.Message;
                            throw;
                        }
                        finally
                        {
                            // Runs on every exit from the try, including the returns above. It
                            // writes the times, the masked request, the response or error, and the
                            // status name.
                            LogManager.LogMessage(string.Format("Begin:{0} Req:{1} - End:{2} Res:{3}  Response code {4}", beginTime.ToString(), requestLog, endTime.ToString(), responseLog, responseCode), 19, 0, null);
                        }
                    }
                  
                }
            }
            // Reached when no branch returned: missing inputs, no suitable host, another format,
            // or a reply that failed its branch's checks.
            return false;
        }
    }
}
