using System.Collections.Generic;
using System.Text.RegularExpressions;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages.PWMS;
using Common.Message.SysPrefrencesMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Unregisters a merchant's mobile number (01xxxxxxxxx) from Meeza Digital (Merchant/UnRegisterMobile): the PWMS
    /// service removes it from the bank's Tahweel scheme.
    /// </summary>
    public class UnRegisterMobile : UnRegisterMobile<UnregisterMobileReq, UnregisterMobileRes>
    {
    }

    public class UnRegisterMobile<T, R> : TransformOperationBase<T, R>
        where T : UnregisterMobileReq, new()
        where R : UnregisterMobileRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (string.IsNullOrWhiteSpace(requestParameter.MobileNumber) || !Regex.IsMatch(requestParameter.MobileNumber, "^01[0-9]{9}$"))
            {
                throw new SOLRANEXBusinessException("Invalid mobile number: it is 11 digits starting with 01");
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var scheme = TahweelSchemeDBHelper.GetTahweelSchemeByBankId(requestParameter.BankId);
            if (scheme == null || scheme.TahweelSchemeId != requestParameter.TahweelSchemeId)
            {
                throw new SOLRANEXBusinessException("The bank has no such Meeza Digital scheme");
            }

            var request = new UnregisterMerchantMobileReq
            {
                CubeBankId = requestParameter.BankId,
                TahweelSchemeId = scheme.TahweelSchemeId,
                MobileNumber = requestParameter.MobileNumber,
                ChannelId = CubePwmsChannelId
            };
            var hashData = SecureHashGenerator.ComposeData(new Dictionary<string, string>
            {
                { SecureHashKeys.CubeBankId.ToString(), requestParameter.BankId.ToString() },
                { SecureHashKeys.ChannelId.ToString(), CubePwmsChannelId.ToString() }
            });
            request.SecureHash = SecureHash.GenerateSecureHash(hashData, CubePwmsSecretKey);
            var response = PWMSCommunicator.Instance.SendRequest<UnregisterMerchantMobileRes>(request, PWMSCommunicatorActions.UnregisterMobile, CUBELang.EN);
            if (response == null)
            {
                throw new SOLRANEXSystemException("The PWMS service did not answer");
            }
            if (!response.Success)
            {
                throw new SOLRANEXBusinessException(string.IsNullOrWhiteSpace(response.Message) ? "The PWMS service refused the request" : response.Message);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
