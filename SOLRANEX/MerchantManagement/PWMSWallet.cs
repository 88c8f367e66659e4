using System.Collections.Generic;
using System.Text.RegularExpressions;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages.PWMS;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>The Merchant service's calls to the PWMS (Meeza Digital wallet) service, signed with the Cube's channel.</summary>
    internal static class PWMSWallet
    {
        /// <summary>A wallet mobile number: 11 digits starting with 01 (without the +2 prefix).</summary>
        public static bool IsMobileNumber(string mobileNumber)
        {
            // For example, 01012345678 matches, while +201012345678 and 1012345678 do not.
            return mobileNumber != null && Regex.IsMatch(mobileNumber, "^01[0-9]{9}$");
        }

        /// <summary>Signs the request with the channel's secret key (over the pairs and the channel id) and sends it; throws when the PWMS refuses it.</summary>
        public static R Send<R>(PWMSIntegrationRequestBase request, PWMSCommunicatorActions action, int channelId, string secretKey,
            Dictionary<string, string> pairs, string requestLanguage) where R : PWMSIntegrationResponseBase
        {
            request.ChannelId = channelId;
            // The channel id is added to the pairs before hashing so the hash covers it. This
            // changes the caller's dictionary.
            pairs[SecureHashKeys.ChannelId.ToString()] = channelId.ToString();
            request.SecureHash = SecureHash.GenerateSecureHash(SecureHashGenerator.ComposeData(pairs), secretKey);
            // Only "ar", in any case, picks Arabic. Any other value, including null, gives
            // English.
            var language = string.Equals(requestLanguage, "ar", System.StringComparison.OrdinalIgnoreCase) ? CUBELang.AR : CUBELang.EN;
            var response = PWMSCommunicator.Instance.SendRequest<R>(request, action, language);
            // No reply is a system error. A refusal is a business error carrying the PWMS message
            // when it has one.
            if (response == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            if (!response.Success)
            {
                throw new SOLRANEXBusinessException(string.IsNullOrWhiteSpace(response.Message) ? BusinessExceptionConstants.InvalidRequest : response.Message);
            }
            return response;
        }
    }
}
