/*
 * Creates or updates a configuration parameter found by bank and ParamKey, encrypting its value
 * when flagged. ValidateRequest stops non-anonymous callers from changing the maintenance and
 * settlement mode keys. Execute then merges the request into the stored row, or saves the
 * request's own parameter as new. AfterExecute reloads all cached parameters, resets the SMS API
 * for the active SMS key, and for the two mode keys queues a Hangfire background job that sends a
 * signed update to the PWMS service. IgnoreCheckMaintenanceMode returns true for this operation.
 */
using System;
using System.Collections.Generic;
using Common.Exceptions;
using Common.Message.ConfParamaterMessages;
using SOLRANEX.DBHelper;
using Common.Constants;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using Newtonsoft.Json;
using Hangfire;
using Common.Message.IntegrationMessages.PWMS;
using Common.DbPropertyLayer;

namespace SOLRANEX.ConfParamaterManagement
{
    public class SaveConfParam
        : SaveConfParam<SaveConfParamReq, SaveConfParamRes>
    {
    }

    public class SaveConfParam<T, R> : TransformOperationBase<T, R>
        where T : SaveConfParamReq, new()
        where R : SaveConfParamRes, new()
    {
        protected override bool IgnoreCheckMaintenanceMode
        { get { return true; } }

        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.ConfParameter == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }

            // This check runs before any database work, so a blocked mode key fails with the key
            // named in the message.
            CheckUpdateSystemMode(requestParameter.ConfParameter.ParamKey);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Convert.ToInt32 turns a null BankId into 0, so the lookup then uses bank 0.
            var confParam = ConfParamDBHelper.GetConfParameterByParamKey(Convert.ToInt32(requestParameter.ConfParameter.BankId), requestParameter.ConfParameter.ParamKey);

            // A request with an Id of 0 or less is refused when its key already exists for the
            // bank, unless it comes from a template. From a template, or with a positive Id, the
            // existing row is updated instead.
            if (!requestParameter.IsFromTemplate && confParam != null && requestParameter.ConfParameter.Id <= 0)
            {
                throw new SOLRANEXBusinessException("This param is already exist.");
            }
            else
            {
                if (confParam != null)
                {
                    // Only the value, the encryption flag and the description are copied. The
                    // stored row keeps its own Id and key, so the request's Id does not pick which
                    // row is changed.
                    confParam.ParamValue = requestParameter.ConfParameter.ParamValue;
                    confParam.IsEncrypted = requestParameter.ConfParameter.IsEncrypted;
                    confParam.Description = requestParameter.ConfParameter.Description;
                }
                else
                {
                    // When no row matches the bank and key, the request's own object is saved with
                    // its Id reset to 0.
                    confParam = requestParameter.ConfParameter;
                    confParam.Id = 0;
                }
            }
            if (confParam.IsEncrypted)
            {
                // Every save with the flag set encrypts the value, merged updates included, so the
                // value sent in must be plain text. The fetch operations only ever return the
                // mask.
                confParam.ParamValue = RC5DataEncryption.EncryptData(confParam.ParamValue);
            }

            responseParameter.Id = ConfParamDBHelper.SaveConfParameter(confParam);
            responseParameter.Success = SuccessEnum.Successful;
        }

        protected override void AfterExecute(T requestParameter, R responseParameter)
        {
            // Every save reloads all cached parameters, whatever key was changed.
            SysConfigurationManager.ReloadAllConfParameters();
            if (requestParameter.ConfParameter.ParamKey == ConfParameterConstants.ActiveSMSApi)
            {
                ResetSmsApi();
            }

            if (requestParameter.ConfParameter.ParamKey == ConfParameterConstants.MaintenanceMode || requestParameter.ConfParameter.ParamKey == ConfParameterConstants.IsSettlementMode)
            {
                // The channel id and secret key are passed as job arguments and stored with the
                // job, which is why the target is a static method.
                BackgroundJob.Enqueue(() => SaveConfParam<T, R>.CallPWMSSettlementMode(requestParameter, CubePwmsChannelId, CubePwmsSecretKey));
            }
        }

        /// <summary>
        /// Builds a maintenance-mode update for the saved key, signs it, logs the request and the
        /// response in encrypted form, and sends it to PWMS. Any exception is logged and rethrown,
        /// so the background job fails.
        /// </summary>
        public static void CallPWMSSettlementMode(T requestParameter, int _cubePwmsChannelId, string _CubePwmsSecretKey)
        {
            try
            {
                // The timestamp format yyMMddmmss holds year, month, day, minutes and seconds,
                // with no hour.
                var reqObject = new UpdateMaintenanceModeReq()
                {
                    ChannelId = _cubePwmsChannelId,
                    DateTimeLocalRequest = DateTime.Now.ToString("yyMMddmmss"),
                    BankId = requestParameter.ConfParameter.BankId,
                };

                // Only the flag that matches the key is set. The other flag stays null and enters
                // the hash as False through GetValueOrDefault.
                if (requestParameter.ConfParameter.ParamKey == ConfParameterConstants.MaintenanceMode)
                {
                    bool isMaintenanceMode;
                    // A value that bool.TryParse cannot read, such as "1" or "yes", is sent as
                    // false.
                    bool.TryParse(requestParameter.ConfParameter.ParamValue, out isMaintenanceMode);
                    reqObject.IsMaintenanceMode = isMaintenanceMode;
                }
                else if (requestParameter.ConfParameter.ParamKey == ConfParameterConstants.IsSettlementMode)
                {
                    bool isSettlementMode;
                    bool.TryParse(requestParameter.ConfParameter.ParamValue, out isSettlementMode);
                    reqObject.IsSettlementMode = isSettlementMode;
                }

                // The hash covers the two mode flags, the channel id and the timestamp, but not
                // BankId. ComposeData turns this set into the text that is signed with the secret
                // key.
                var SecureHashParameterValuesSet = new Dictionary<string, string>();

                SecureHashParameterValuesSet.Add(SecureHashKeys.IsMaintenanceMode.ToString(), reqObject.IsMaintenanceMode.GetValueOrDefault().ToString());
                SecureHashParameterValuesSet.Add(SecureHashKeys.IsSettlementMode.ToString(), reqObject.IsSettlementMode.GetValueOrDefault().ToString());
                SecureHashParameterValuesSet.Add(SecureHashKeys.ChannelId.ToString(), reqObject.ChannelId.ToString());
                SecureHashParameterValuesSet.Add(SecureHashKeys.DateTimeLocalRequest.ToString(), reqObject.DateTimeLocalRequest.ToString());

                var DataBeforeHash = SecureHashGenerator.ComposeData(SecureHashParameterValuesSet);

                reqObject.SecureHash = SecureHash.GenerateSecureHash(DataBeforeHash, _CubePwmsSecretKey);

                var reqToLog = JsonConvert.SerializeObject(reqObject);
                // The returned log id links the later response entry to this request entry.
                long LogOperationId = LogManager.LogCommunicationMessage(null, null, RC5DataEncryption.EncryptData(reqToLog), null, 0, null);

                var result = PWMSCommunicator.Instance.SendRequest<UpdateMaintenanceModeRes>(reqObject, PWMSCommunicatorActions.UpdateMaintenanceMode, CUBELang.En);

                // A null result writes no response log entry.
                if (result != null)
                {
                    var resultObjectJSON = JsonConvert.SerializeObject(result);
                    LogManager.LogCommunicationMessageAsync(null, null, null, RC5DataEncryption.EncryptData(resultObjectJSON), 0, null, null, null, null, 0, null, LogOperationId);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0);
                throw ex;
            }
        }

        /// <summary>
        /// The check applies only when AllowAnonymous is false. In that case, changing either mode
        /// key throws with the key formatted into the message.
        /// </summary>
        private void CheckUpdateSystemMode(string paramKey)
        {
            if (!AllowAnonymous)
            {
                if (!string.IsNullOrWhiteSpace(paramKey) &&
                    (paramKey == ConfParameterConstants.MaintenanceMode || paramKey == ConfParameterConstants.IsSettlementMode))
                {
                    throw new SOLRANEXBusinessException(string.Format(MwServerConstants.InvalidUpdateSystemMode, paramKey));
                }
            }
        }
    }
}
