/*
 * Translates between the platform's internal transaction messages and the CYDAREL gateway's
 * request and response messages. For web card payments, the card request overload looks up the
 * merchant and its CYDAREL account in the database, copies card and transaction fields, builds a
 * 3-D Secure response URL and signs the request with a hash keyed by the account's decrypted
 * secret. The CYDAREL request overload copies a caller-built request field by field and signs it
 * with a key the caller supplies. The response methods copy gateway results back onto the internal
 * response objects. Two static helpers turn hex text into byte arrays.
 */
using Common.Constants;
using Common.Constants.Resources;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CYDAREL;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using Framework.Manager;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Supplies the CYDAREL versions of the HTTPMessagesAdapter overrides; the terminal check
    /// always returns true and SMS template generation always returns null for this gateway.
    /// </summary>
    public class CYDARELMessagesAdapter : HTTPMessagesAdapter
    {
        /// <summary>
        /// Builds a signed card request. It throws SOLRANEXBusinessException when no merchant
        /// matches the card acceptor code, when the environment isn't production, or when a CYDAREL
        /// merchant's account id has no account row. Card and transaction fields come from the
        /// internal request; merchant id, terminal id and signing key come from the CYDAREL account
        /// data.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            string dataaaa = JsonConvert.SerializeObject(internalRequest);
            ExecuteCYDARELCardTransactionReq externalRequest = new ExecuteCYDARELCardTransactionReq();
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // The card acceptor code is converted to a decimal merchant id before the lookup, so a
            // value Convert.ToDecimal rejects throws before any database call.
            Merchant merchant = MerchantDBHelper.GetMerchantByMerchantId(Convert.ToDecimal(internalRequest.CardAcceptorIDcode));
            CYDARELAccountData cydarelAccountData = null;
            if (merchant != null)
            { 
            // Compares with the enum member's name as an exact, case-sensitive string; any other
            // environment name takes the else branch and throws the same "Invalid Merchant Data"
            // error as a missing merchant.
            if (SOLRANEX_App_GlobalResources.EnvironmentName == Common.Constants.EnvironmentName.Production.ToString())
            {
                // The account row is only loaded for merchants flagged as CYDAREL that also carry
                // an account id.
                if (merchant.IsCYDAREL && merchant.CYDARELAccountId.HasValue)
                {
                    cydarelAccountData = CYDARELAccountDataDBHelper.GetCYDARELAccountData(merchant.CYDARELAccountId);
                    if (cydarelAccountData == null)
                    {
                        throw new SOLRANEXBusinessException("Invalid CYDAREL Account Data ");
                    }

                }
            }
            else
            { throw new SOLRANEXBusinessException("Invalid Merchant Data "); }
            }
            else
            { throw new SOLRANEXBusinessException("Invalid Merchant Data "); }

            externalRequest.PAN = internalRequest.PAN;
            externalRequest.cvv2 = internalRequest.cvv2;
            externalRequest.AmountTrxn = internalRequest.AmountTrxn;
            externalRequest.DateTimeLocalTrxn = internalRequest.DateTimeLocalTrxn;
            externalRequest.DateExpiration = internalRequest.DateExpiration;
            externalRequest.ReturnURL = internalRequest.ReturnUrl; 
            externalRequest.TerminalId = cydarelAccountData.WebTerminalId;
            externalRequest.MerchantId = cydarelAccountData.CYDARELMerchantId.ToString();
            // SecureHash temporarily holds the decrypted secret key, or an empty string when the
            // stored key is blank; it is read as the signing key further down and then overwritten
            // with the computed hash.
            externalRequest.SecureHash = !string.IsNullOrWhiteSpace(cydarelAccountData.SecretKey) ? RC4DataEncryption.DecryptData(cydarelAccountData.SecretKey) : string.Empty;
            externalRequest.CurrencyCodeTrxn = internalRequest.CurrencyCodeTrxn;
            // The gateway is told to return 3-D Secure results to the lightbox host with merchant
            // and terminal in the query; for a LightboxURL base B, merchant id 123 and terminal T1
            // this gives B/ThreeDSChecker/Process3DS?&MID=123&TID=T1.
            externalRequest.ResponseURL = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.LightboxURL) + "/ThreeDSChecker/Process3DS?&MID=" + cydarelAccountData.CYDARELMerchantId.ToString() + "&TID=" + cydarelAccountData.WebTerminalId;
            // Both card acceptor fields receive the CYDAREL merchant id, not the terminal id.
            externalRequest.CardAcceptorTerminalID = cydarelAccountData.CYDARELMerchantId.ToString();
            externalRequest.CardAcceptorIDcode = cydarelAccountData.CYDARELMerchantId.ToString();
            externalRequest.SystemTraceNr = internalRequest.SystemTraceNr;
            externalRequest.FingerPrintReference = internalRequest.FingerPrintReference;
            externalRequest.CardHolderName = internalRequest.CardHolderName;
            externalRequest.email = internalRequest.email;
            externalRequest.IsWebRequest = true;
            externalRequest.MerchantReference = internalRequest.MerchantReference;
            
            #region Adding SecureHash For Request
            // Only terminal id, merchant id and local transaction time go into the hash input, so
            // the hash depends on these three fields alone and must be computed after they are
            // set.
            dictionary.Add(Common.Constants.MwServerConstants.TerminalId, externalRequest.TerminalId);
            dictionary.Add(Common.Constants.MwServerConstants.MerchantId, externalRequest.MerchantId);
            dictionary.Add(Common.Constants.MwServerConstants.DateTimeLocalTrxn, externalRequest.DateTimeLocalTrxn);
            var compose = SecureHash.ComposeData(dictionary);
            // Must run after the key was placed in SecureHash; it passes that key in and replaces
            // it with the hash, so the plain key never leaves in the request.
            externalRequest.SecureHash = SecureHash.GenerateSecureHash(compose, externalRequest.SecureHash); 
            #endregion
            return externalRequest;
        }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            // The caller must pass an ExecuteCYDARELCardTransactionRes; any other type becomes
            // null through the as cast and the first field read then throws
            // NullReferenceException.
            ConvertFromExternalCYDARELResponse(externalResponse as ExecuteCYDARELCardTransactionRes, internalResponse);
        }

        /// <summary>
        /// Copies the gateway's card response onto the internal response field by field, including
        /// the 3-D Secure, Cardinal and CyberSource values the client needs to continue a
        /// challenge.
        /// </summary>
        public void ConvertFromExternalCYDARELResponse(ExecuteCYDARELCardTransactionRes externalResponse, ExecuteTransactionRes internalResponse)
        {
            internalResponse.ActionCode = externalResponse.ActionCode;
            internalResponse.Success = externalResponse.Success;
            internalResponse.Message = externalResponse.Message;
            internalResponse.SystemReference = externalResponse.SystemReference;
            internalResponse.TransactionNo = externalResponse.TransactionNo;
            internalResponse.MWActionCode = externalResponse.MWActionCode;
            internalResponse.MWMessage = externalResponse.MWMessage;
            internalResponse.NetworkReference = externalResponse.NetworkReference;
            internalResponse.ReceiptNumber = externalResponse.ReceiptNumber;
            internalResponse.RefNumber = externalResponse.RefNumber;
            internalResponse.RoutingResult = externalResponse.RoutingResult;
            // The gateway's ThreeDSTxnId fills both ThreeDSecureId here and ThreeDSTxnId below, so
            // the two internal fields always hold the same value.
            internalResponse.ThreeDSecureId = externalResponse.ThreeDSTxnId;
            internalResponse.ChallengeRequired = externalResponse.ChallengeRequired;
            internalResponse.ThreeDSUrl = externalResponse.ThreeDSUrl;
            internalResponse.CardinalChallengeComplete = externalResponse.CardinalChallengeComplete;
            internalResponse.CardinalChallengeRequiredWithoutCardinalSDK = externalResponse.CardinalChallengeRequiredWithoutCardinalSDK;
            internalResponse.CardinalCruiseJWT = externalResponse.CardinalCruiseJWT;
            internalResponse.CardinalNotChallengeRequired = externalResponse.CardinalNotChallengeRequired;
            internalResponse.CyberSourceFingerPrintOrgId = externalResponse.CyberSourceFingerPrintOrgId;
            internalResponse.CyberSourceFingerPrintReference = externalResponse.CyberSourceFingerPrintReference;
            internalResponse.CyberSourceMerchantId = externalResponse.CyberSourceMerchantId;
            internalResponse.CyberSourceOrgUnitId = externalResponse.CyberSourceOrgUnitId;
            internalResponse.DisplayData = externalResponse.DisplayData;
            internalResponse.FingerPrintServerUrl = externalResponse.FingerPrintServerUrl;
            internalResponse.GatewayType = externalResponse.GatewayType;
            internalResponse.OrderNumber = externalResponse.OrderNumber;
            internalResponse.PaReq = externalResponse.PaReq;
            internalResponse.PreChallengeRequired = externalResponse.PreChallengeRequired;
            internalResponse.ResponseURL = externalResponse.ResponseURL;
            internalResponse.ReturnURL = externalResponse.ReturnURL;
            internalResponse.ThreeDSTxnId = externalResponse.ThreeDSTxnId;
            internalResponse._3dHostCardinalJSUrl = externalResponse._3dHostCardinalJSUrl;
            internalResponse.authenticationTransactionId = externalResponse.authenticationTransactionId;

        }

        /// <summary>
        /// No terminal-to-merchant check is made for CYDAREL; every request passes.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        /// <summary>
        /// No SMS template is produced for this gateway.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return null;
        }

        /// <summary>
        /// Builds a signed CYDAREL request by copying the caller's request field by field. Unlike
        /// the card overload, no database lookup is made: merchant, terminal and signing key all
        /// come from the internal request.
        /// </summary>
        public override ExternalCYDARELRequestBase ConvertToExternalRequest(CYDARELReq internalRequest, MessageFormat format)
        {
            try
            {
                ExecuteCYDARELTransactionReq externalRequest = new ExecuteCYDARELTransactionReq();
                externalRequest.Amount = internalRequest.Amount;
                externalRequest.AmountTrxn = internalRequest.AmountTrxn;
                externalRequest.BillNumber = internalRequest.BillNumber;
                externalRequest.ConsumerMobileNumber = internalRequest.ConsumerMobileNumber;
                externalRequest.ConvenienceFeeFixed = internalRequest.ConvenienceFeeFixed;
                externalRequest.ConvenienceFeePercentage = internalRequest.ConvenienceFeePercentage;
                externalRequest.Currency = internalRequest.Currency;
                externalRequest.CustomerLabel = internalRequest.CustomerLabel;
                externalRequest.DateTimeLocalTrxn = internalRequest.DateTimeLocalTrxn;
                externalRequest.LoyaltyNumber = internalRequest.LoyaltyNumber;
                externalRequest.MerchantId = internalRequest.MerchantId;
                // The card acceptor code mirrors the merchant id and the card acceptor terminal id
                // mirrors the terminal id, so these pairs always match in the outgoing request.
                externalRequest.CardAcceptorIDcode = internalRequest.MerchantId;
                externalRequest.MerchantReference = internalRequest.MerchantReference;
                externalRequest.mVisaQR = internalRequest.mVisaQR;
                externalRequest.PurposeOfTransaction = internalRequest.PurposeOfTransaction;
                externalRequest.TahweelQR = internalRequest.TahweelQR;
                externalRequest.CardAcceptorTerminalID = internalRequest.TerminalId;
                externalRequest.TerminalId = internalRequest.TerminalId;
                externalRequest.Tip = internalRequest.Tip;
                externalRequest.Validity = internalRequest.Validity;
                externalRequest.TxnId = internalRequest.TxnId;
                externalRequest.SystemReference = internalRequest.SystemReference;
                externalRequest.RefNumber = internalRequest.RefNumber;
                externalRequest.RefundReason = internalRequest.RefundReason;

                #region new Card QR
                externalRequest.PAN = internalRequest.PAN;
                externalRequest.DateExpiration = internalRequest.DateExpiration;
                externalRequest.CVV2 = internalRequest.CVV2;
                externalRequest.NetworkReference = internalRequest.NetworkReference;
                externalRequest.CardHolderName = internalRequest.CardHolderName;
                #endregion
                externalRequest.ClientId = internalRequest.ClientId;

                externalRequest.IsMobileSDK = internalRequest.IsMobileSDK;
                externalRequest.Latitude = internalRequest.Latitude;
                externalRequest.Longitude = internalRequest.Longitude;
                externalRequest.SessionId = internalRequest.SessionId;
                externalRequest.AuditLogSessionId = internalRequest.AuditLogSessionId;
                externalRequest.RequestIp = internalRequest.RequestIp;
                externalRequest.PipelineParentId = internalRequest.PipelineParentId;
                externalRequest.CurrentUserId = internalRequest.CurrentUserId;
                externalRequest.CurrentUserBankId = internalRequest.CurrentUserBankId;
                externalRequest.IsForExport = internalRequest.IsForExport;
                externalRequest.IsForPDFExport = internalRequest.IsForPDFExport;
                externalRequest.TransactionId = internalRequest.TransactionId;
                externalRequest.UserName = internalRequest.UserName;
                externalRequest.UserPassword = internalRequest.UserPassword;
                externalRequest.ExpiryDate = internalRequest.ExpiryDate;
                externalRequest.HasToken = internalRequest.HasToken;
                externalRequest.ThreeDSTxnGuid = internalRequest.ThreeDSTxnGuid;
                externalRequest.ThreeDSResponseData = internalRequest.ThreeDSResponseData;
                externalRequest.ThreeDSTxnId = internalRequest.ThreeDSTxnId;

                externalRequest.MaxNumberOfPayment = internalRequest.MaxNumberOfPayment;
                externalRequest.MobileNumber = internalRequest.MobileNumber;

                externalRequest.ISOQR = internalRequest.ISOQR;
                externalRequest.IsWebRequest = true;




                #region Adding SecureHash For Request
                // Signs the same three fields as the card overload: terminal id, merchant id and
                // local transaction time.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add(Common.Constants.MwServerConstants.TerminalId, externalRequest.TerminalId);
                dictionary.Add(Common.Constants.MwServerConstants.MerchantId, externalRequest.MerchantId);
                dictionary.Add(Common.Constants.MwServerConstants.DateTimeLocalTrxn, externalRequest.DateTimeLocalTrxn);
                var compose = SecureHash.ComposeData(dictionary);
                // The key is the caller-supplied internalRequest.SecureHash, not a stored secret,
                // and the result is written only to the external request.
                externalRequest.SecureHash = SecureHash.GenerateSecureHash(compose, internalRequest.SecureHash);
                #endregion
                return externalRequest;
            }
            catch (Exception ex)
            {
                // Any failure while mapping or hashing is logged and rethrown with throw;, which
                // keeps the original stack trace for the caller.
                LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the gateway's CYDAREL response onto the internal response, covering QR flags,
        /// receiver details, refund eligibility and transaction identifiers.
        /// </summary>
        public override void ConvertFromExternalResponse(ExecuteCYDARELTransactionRes externalResponse, CYDARELRes internalResponse)
        {
            internalResponse.IsmVisaQR = externalResponse.IsmVisaQR;
            internalResponse.ISOQR = externalResponse.ISOQR;
            internalResponse.IsTahweelQR = externalResponse.IsTahweelQR;
            internalResponse.MerchantReference = externalResponse.MerchantReference;
            internalResponse.Message = externalResponse.Message;
            internalResponse.MName = externalResponse.MName;
            internalResponse.ReceiverCountryId = externalResponse.ReceiverCountryId;
            internalResponse.ResCode = externalResponse.ResCode;
            internalResponse.RoutingResult = externalResponse.RoutingResult;
            internalResponse.Success = externalResponse.Success;
            internalResponse.SystemReference = externalResponse.SystemReference;
            internalResponse.TxnDate = externalResponse.TxnDate;
            internalResponse.TxnId = externalResponse.TxnId;
            internalResponse.Validity = externalResponse.Validity;

            // Message, MerchantReference, RoutingResult, SystemReference and TxnDate are assigned
            // again in this block from the same source properties, so their final values are
            // unchanged.
            internalResponse.ActionCode = externalResponse.ActionCode;
            internalResponse.AuthCode = externalResponse.AuthCode;
            internalResponse.ExternalTxnId = externalResponse.ExternalTxnId;
            internalResponse.IsEnableRefund = externalResponse.IsEnableRefund;
            internalResponse.MerchantReference = externalResponse.MerchantReference;
            internalResponse.Message = externalResponse.Message;
            internalResponse.NetworkReference = externalResponse.NetworkReference;
            internalResponse.ReceiptNumber = externalResponse.ReceiptNumber;
            internalResponse.ReceiverAccountNumber = externalResponse.ReceiverAccountNumber;
            internalResponse.ReceiverName = externalResponse.ReceiverName;
            internalResponse.ReceiverScheme = externalResponse.ReceiverScheme;
            internalResponse.RefNumber = externalResponse.RefNumber;
            internalResponse.RoutingResult = externalResponse.RoutingResult;
            internalResponse.SystemReference = externalResponse.SystemReference;
            // A null or whitespace SystemTxnId becomes null; "12345" becomes 12345; non-numeric
            // text throws FormatException and a value outside the long range throws
            // OverflowException.
            internalResponse.SystemTxnId = string.IsNullOrWhiteSpace(externalResponse.SystemTxnId) ? (long?)null : Convert.ToInt64(externalResponse.SystemTxnId);
            internalResponse.TxnDate = externalResponse.TxnDate;
            internalResponse.ThreeDSTrxn = externalResponse.ThreeDSTrxn;
        }

        /// <summary>
        /// Reads each pair of hex digits as one byte, so "0AFF" gives {0x0A, 0xFF}. Separators
        /// aren't stripped, and for odd-length input the last Substring call runs past the end and
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            int numChars = hex.Length;
            byte[] bytes = new byte[numChars / 2];
            for (int i = 0; i < numChars; i += 2)
            {
                // Convert.ToByte with base 16 accepts upper- or lower-case digits and throws
                // FormatException on any other character.
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Parses hex text that may contain dashes, as produced by BitConverter.ToString, so
        /// "0A-FF" gives {0x0A, 0xFF}.
        /// </summary>
        public static byte[] ConvertFromStringToHex(string inputHex)
        {
            // Dashes are removed before the length is taken; otherwise they would be read as
            // digits and shift every following pair.
            inputHex = inputHex.Replace("-", "");
            byte[] resultantArray = new byte[inputHex.Length / 2];
            // Loops over whole bytes rather than characters, so a trailing odd digit is ignored:
            // "0AF" gives {0x0A}.
            for (int i = 0; i < resultantArray.Length; i++)
            {
                resultantArray[i] = Convert.ToByte(inputHex.Substring(i * 2, 2), 16);
            }
            return resultantArray;
        }
    }
}
