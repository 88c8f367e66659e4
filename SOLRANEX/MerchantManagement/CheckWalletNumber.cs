/*
 * Checks the mobile number's format, then sends a wallet check for it to the PWMS. Success is set
 * only if the PWMS call returns without throwing.
 */
using System.Collections.Generic;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages.PWMS;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>Merchant/CheckWalletNumber: asks the PWMS whether the mobile number holds a wallet (fails with the PWMS's message when not).</summary>
    public class CheckWalletNumber : CheckWalletNumber<CheckWalletNumberReq, CheckWalletNumberRes>
    {
    }

    public class CheckWalletNumber<T, R> : TransformOperationBase<T, R>
        where T : CheckWalletNumberReq, new()
        where R : CheckWalletNumberRes, new()
    {
        /// <summary>
        /// Rejects a malformed number with InvalidMobileNumber before any call to the PWMS is made.
        /// </summary>
        protected override void ValidateRequest(T requestParameter)
        {
            if (!PWMSWallet.IsMobileNumber(requestParameter.MobileNumber))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidMobileNumber);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The response body is not read. The dictionary is empty, so unlike Deposit and
            // ForceAdvice no SecureHashKeys values go with the request.
            PWMSWallet.Send<PWMSIntegrationResponseBase>(new WalletMobileReq { MobileNumber = requestParameter.MobileNumber },
                PWMSCommunicatorActions.CheckWalletNumber, CubePwmsChannelId, CubePwmsSecretKey, new Dictionary<string, string>(),
                requestParameter.RequestLanguage);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
