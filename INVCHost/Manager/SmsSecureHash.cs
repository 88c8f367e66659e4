/*
 * Builds the hash that the SMS request carries from five of its fields and the secret key passed
 * in.
 */
using System.Collections.Generic;
using SOLRANEX.Security;

namespace INVCHost.Manager
{
    /// <summary>The Vodafone SMS API's request hash: HMAC-SHA256 of AccountId, Password, SenderName, ReceiverMSISDN and SMSText.</summary>
    public static class SmsSecureHash
    {
        public static string GenerateHashString(VodafoneSmsReq request, string vodafoneSecretKey)
        {
            // ComposeData decides the pair order and format, so the receiver has to compose the
            // same five names and values for the hash to match.
            return SecureHash.GenerateSecureHash(new Dictionary<string, string>
            {
                { "AccountId", request.AccountId },
                { "Password", request.Password },
                { "SenderName", request.SenderName },
                { "ReceiverMSISDN", request.ReceiverMSISDN },
                { "SMSText", request.SMSText }
            }.ComposeData(), vodafoneSecretKey);
        }
    }
}
