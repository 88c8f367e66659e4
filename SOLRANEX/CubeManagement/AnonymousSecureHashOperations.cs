using System;
using System.Collections.Generic;
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using PayInterface.Messages.Cube;
using SOLRANEX.Security;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Checks a light-box payment that a merchant's site opened: its SecureHashAnonymous must be the hash, with the
    /// merchant's secure key, of its Amount, DateTimeLocalTrxn (the payment's time), MerchantId and TerminalId, and of its
    /// MerchantReference too for a merchant of the anonymous secure hash's second version.
    /// </summary>
    public class AnonymousSecureHashOperations : PayLinkOperationBase<AnonymousSecureHashReq, LBAnonymousSecureHashResponse>
    {
        protected override void ExecuteInternal(AnonymousSecureHashReq requestParameter, LBAnonymousSecureHashResponse responseParameter)
        {
            // A merchant without a secure key, or a request without a hash, fails with the same
            // error as a wrong hash.
            if (string.IsNullOrWhiteSpace(requestMerchant.MerchantSecureKey) || string.IsNullOrWhiteSpace(requestParameter.SecureHashAnonymous))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.SecureHashError);
            }
            // A missing Amount is hashed as its default value, as text from ToString; the
            // merchant's site must format it the same way.
            var data = new Dictionary<string, string>
            {
                { MwServerConstants.Amount, requestParameter.Amount.GetValueOrDefault().ToString() },
                { MwServerConstants.DateTimeLocalTrxn, requestParameter.TransactionDateAnonymous },
                { MwServerConstants.MerchantId, requestParameter.MerchantId },
                { MwServerConstants.TerminalId, requestParameter.TerminalId }
            };
            if (requestMerchant.IsLBAnonymousSecureHashVersionTwo)
            {
                // For version two the merchant's site must hash MerchantReference too, or the
                // hashes differ.
                data.Add(MwServerConstants.MerchantReference, requestParameter.MerchantReference);
            }
            // The merchant's key is stored encrypted and is decrypted here only to compute the
            // hash.
            string expected = SecureHash.GenerateSecureHash(SecureHash.ComposeData(data), RC4DataEncryption.DecryptData(requestMerchant.MerchantSecureKey));
            // Letter case is ignored when the hashes are compared.
            if (!string.Equals(expected, requestParameter.SecureHashAnonymous, StringComparison.OrdinalIgnoreCase))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.SecureHashError);
            }
            responseParameter.Success = true;
        }
    }
}
