/*
 * Answers a request for the details of one merchant-terminal pair. Execute first checks the
 * request's secure hash when configuration enables it. It then loads the merchant and the terminal
 * and requires the terminal's node to be linked to that merchant; each failed check raises an
 * exception carrying a fixed message. Only after every check passes does Fill copy into the
 * response the merchant's channel flags, wallet options, encrypted terms, country ISO code and
 * bank e-commerce settings. Any exception from any step, database reads included, is caught in one
 * place and becomes a failed response with Status 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Framework.Core;
using Framework.Manager;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// A merchant's terminal as the pay page and the invoice host need it: its name, channels (card, wallets, MPGS,
    /// CyberSource, Meeza ...), public key, terms and conditions (RC5-encrypted) and its bank's e-commerce configuration.
    /// When SecureHashEnabled, the request's SecureHash must be the hash of "CardAcceptorIDcode=MID&amp;CardAcceptorTerminalID=TID"
    /// with the terminal secret key. Status 0 answers the merchant, 1 a refusal (Message says why).
    /// </summary>
    public class FetchMerchantDetails : CubeOperationBase<FetchMerchantDetailsRequest, FetchMerchantDetailsResponse>
    {
        /// <summary>
        /// Status 0 is set only after every check and Fill have succeeded; Status 1 is set for any
        /// exception.
        /// </summary>
        private const int StatusSuccess = 0;
        private const int StatusFailed = 1;

        protected override void Execute(FetchMerchantDetailsRequest requestParameter, FetchMerchantDetailsResponse responseParameter)
        {
            try
            {
                // The hash is checked only while the SecureHashEnabled parameter is on. A mismatch
                // throws a system exception, which the catch below turns into Status 1.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && !IsSecureHashValid(requestParameter))
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }
                // The checks run in a fixed order (merchant, then terminal, then their link), so
                // the first missing record determines the message returned.
                Merchant merchant = MerchantDBHelper.GetMerchantByMerchantId(requestParameter.MerchantId);
                if (merchant == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
                }
                Terminal terminal = TerminalDBHelper.GetTerminalByTerminalId(requestParameter.TerminalId);
                if (terminal == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
                }
                // A terminal that exists but belongs to another merchant is refused here, because
                // the link is looked up by the terminal's node and this merchant's reference ID.
                if (TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(terminal.NodeId, merchant.MerchantRefId) == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
                }
                // Status and Success are set only after Fill has finished, so an exception thrown
                // inside Fill still ends as a failure.
                Fill(responseParameter, merchant, terminal);
                responseParameter.Status = StatusSuccess;
                responseParameter.Success = true;
            }
            catch (Exception ex)
            {
                // This also catches the exception TerminalSecretKey throws when its setting is
                // missing, and any database error.
                responseParameter.Status = StatusFailed;
                OperationResult.SetFailure(responseParameter, ex, null, CommunicationLogId);
            }
        }

        private static bool IsSecureHashValid(FetchMerchantDetailsRequest request)
        {
            // The data is composed from the terminal and merchant IDs only. The "0" format writes
            // the merchant ID with no decimal places, so the client must hash the same digits.
            string data = SecureHash.ComposeData(new Dictionary<string, string>
            {
                { MwServerConstants.CardAcceptorTerminalID, request.TerminalId.ToString() },
                { MwServerConstants.CardAcceptorIDcode, request.MerchantId.ToString("0") }
            });
            // A blank SecureHash is rejected before the expected hash is computed.
            return !string.IsNullOrWhiteSpace(request.SecureHash)
                && request.SecureHash == SecureHash.GenerateSecureHash(data, MwServerConstants.TerminalSecretKey);
        }

        private static void Fill(FetchMerchantDetailsResponse response, Merchant merchant, Terminal terminal)
        {
            response.MerchantName = merchant.MerchantName;
            // The category code is padded to four digits, so 742 becomes "0742"; with no category
            // the value is null.
            response.MerchantCategoryCode = merchant.CategoryCodeId.HasValue ? merchant.CategoryCodeId.Value.ToString("0000") : null;
            response.Address = merchant.Address1;
            response.TerminalPublicKey = terminal.WT_PublicKey;
            response.TerminalTypeId = terminal.TerminalTypeId;
            response.IsCard = terminal.IsCard;
            // Each of these two wallet flags is true only when the channel is enabled and not
            // suspended.
            response.IsTahweel = terminal.IsTahweel && !terminal.SuspendTahweel;
            response.IsmVisa = terminal.IsMVisa && !terminal.SuspendmVisa;
            response.Enforce3DSecure = merchant.Enforce3DSecure;
            response.IsMeeza = merchant.IsMeeza;
            response.IsDRAVOLIN = merchant.IsDRAVOLIN;
            response.IsMiGS = merchant.IsMIGS;
            response.IsMPGS = merchant.IsMPGS;
            response.IsCyberSource = merchant.IsCyberSource;
            response.IsEPG = merchant.IsEPG;
            response.IsLBAnonymousSecureHashVersionTwo = merchant.IsLBAnonymousSecureHashVersionTwo;
            response.MerchantSecureKey = merchant.MerchantSecureKey;
            // True only for a touch-point merchant that also has an account ID.
            response.IsAllowDorreNoPoint = merchant.IsTouchPoint && merchant.TouchPointAccountId.HasValue;
            response.TermsAndConditionsEnabled = merchant.TermsAndConditionsEnabled;
            // Blank terms leave the response field unset; only non-blank text is encrypted and
            // sent.
            if (!string.IsNullOrWhiteSpace(merchant.TermsAndConditions))
            {
                response.TermsAndConditions = RC5DataEncryption.EncryptData(merchant.TermsAndConditions);
            }

            // The && skips the database query for merchants that are not CyberSource merchants. A
            // missing BankId is passed as 0. The flag needs at least one account with a non-blank
            // SamsungPayServiceId.
            response.IsAllowSamsungPay = merchant.IsCyberSource && CyberSourceAccountDBHelper.GetCyberSourceAccountByMerchantRefId(merchant.MerchantRefId, merchant.BankId.GetValueOrDefault())
                .Any(a => !string.IsNullOrWhiteSpace(a.SamsungPayServiceId));
            // The account is looked up only when an ID is set. The flag requires a non-blank
            // identifier, but the identifier itself is copied even when it is blank.
            var applePay = merchant.ApplePayAccountId.HasValue ? ApplePayAccountDBHelper.GetApplePayAccount(merchant.ApplePayAccountId.Value) : null;
            response.IsApplePay = applePay != null && !string.IsNullOrWhiteSpace(applePay.InternalMerchantIdentifier);
            response.ApplePayInternalMerchantIdentifier = applePay == null ? null : applePay.InternalMerchantIdentifier;
            // The ISO code comes from the first cached country whose ID matches; it is null when
            // the merchant has no country or the ID is not in the list.
            response.CountryCode = merchant.CountryId.HasValue ? CacheManager.Instance.CountryList.Where(c => c.Id == merchant.CountryId).Select(c => c.Iso).FirstOrDefault() : null;
            response.IsTokenized = merchant.TokenizationAccountId.HasValue;

            // Without a BankId, or when no configuration is found, BankConfiguration stays unset.
            Common.DbPropertyLayer.BankConfiguration bank = merchant.BankId.HasValue ? BankConfigurationDBHelper.GetBankConfigurationByBankId(merchant.BankId.Value) : null;
            if (bank != null)
            {
                // The database type and the message type share a name but are separate classes,
                // copied field by field, so a new bank setting must be added to this mapping.
                response.BankConfiguration = new PayInterface.Messages.Cube.BankConfiguration
                {
                    IsEcommerce_ICS = bank.IsEcommerce_ICS,
                    Ecommerce_ICS_IsMiGS = bank.Ecommerce_ICS_IsMiGS,
                    IsEcommerce_NPS = bank.IsEcommerce_NPS,
                    IsEcommerce_DRAVOLIN = bank.IsEcommerce_DRAVOLIN,
                    IsApplePay = bank.IsApplePay,
                    DomainNames = bank.DomainNames,
                    EncryptTo = bank.EncryptTo,
                    PartnerMerchantName = bank.PartnerMerchantName,
                    LightBoxTopBarColor = bank.LightBoxTopBarColor,
                    LightBoxButtonPayColor = bank.LightBoxButtonPayColor
                };
            }
        }
    }
}
