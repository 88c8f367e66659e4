/*
 * Unregisters a mobile number at the PWMS. ValidateRequest checks the mobile number, the bank id
 * and the Tahweel scheme id. Execute builds a WalletMobileReq and sends it through PWMSWallet.Send
 * with the UnRegisterMobile action, passing the bank id both in the body and as a hash key pair.
 * The reply is not read. Success is set only when Send returns without throwing.
 */
using System.Collections.Generic;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages.PWMS;
using Common.Message.SysPrefrencesMessages;
using Framework.Core;
using Framework.Definitions;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>Merchant/UnRegisterMobile: unregisters a merchant's wallet mobile number from the bank's Meeza Digital (Tahweel) scheme at the PWMS.</summary>
    public class UnRegisterMobile : UnRegisterMobile<UnregisterMobileReq, UnregisterMobileRes>
    {
    }

    public class UnRegisterMobile<T, R> : TransformOperationBase<T, R>
        where T : UnregisterMobileReq, new()
        where R : UnregisterMobileRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // The mobile number is checked first, so a bad number is reported even when the bank
            // or scheme is also missing.
            if (!PWMSWallet.IsMobileNumber(requestParameter.MobileNumber))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidMobileNumber);
            }
            // Both a positive bank id and a non-blank scheme id are required, and either failing
            // gives the same InvalidRequest error.
            if (requestParameter.BankId <= 0 || string.IsNullOrWhiteSpace(requestParameter.TahweelSchemeId))
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var request = new WalletMobileReq
            {
                MobileNumber = requestParameter.MobileNumber,
                CubeBankId = requestParameter.BankId,
                TahweelSchemeId = requestParameter.TahweelSchemeId
            };
            // A single pair, keyed by the name of SecureHashKeys.CubeBankId and holding the bank
            // id as text, goes to Send with the channel id and secret key.
            var pairs = new Dictionary<string, string> { { SecureHashKeys.CubeBankId.ToString(), requestParameter.BankId.ToString() } };
            // The reply is typed only as PWMSIntegrationResponseBase and is discarded.
            PWMSWallet.Send<PWMSIntegrationResponseBase>(request, PWMSCommunicatorActions.UnRegisterMobile, CubePwmsChannelId, CubePwmsSecretKey,
                pairs, requestParameter.RequestLanguage);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
