/*
 * Adapts internal card transactions to a touch-points host. It builds balance enquiry, payment
 * initiation, redemption and reversal requests from the internal request, and maps redemption and
 * reversal replies back. Before any request is built, the card number is encrypted by an external
 * Java library with the store id as key, and the resulting ciphertext and IV go into the card and
 * expiry fields. Callers must first set TransactionTerminal, StoreId and TransactionTypeId, and
 * may set a SharedReq in AdditionalData. The remaining overrides return null, do nothing, accept
 * every terminal or turn SMS off.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Web.Hosting;
using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.RENMETECTouchPoints;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.Security;
using SOLRANEX.Utilities;

namespace SOLRANEX.Adapters
{
    public class RENMETECTouchPointsAdapter : HTTPMessagesAdapter
    {
        /// <summary>
        /// Every terminal is accepted for every merchant.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }
        /// <summary>
        /// Deserialises the raw JSON reply according to its transaction type. A non-blank approval
        /// code marks success; otherwise the host's error description becomes the message.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            // The external response must be a SharedRes<dynamic>; any other type throws
            // InvalidCastException here.
            SharedRes<dynamic> response = (SharedRes<dynamic>)externalResponse;
            if (!string.IsNullOrWhiteSpace(response.ResponseStr))
            {
                //Redemption
                if (response.TrasnactionType == RENMETECTouchPointConstants.TrasnactionType.Redemption)
                {
                    RedemptionRes result = JsonConvert.DeserializeObject<RedemptionRes>(response.ResponseStr);
                    if (result != null && result.response != null)
                    {
                        // The reply's request id becomes TransactionNo, which is the field the
                        // reversal request sends as originalTransactionNumber.
                        internalResponse.TransactionNo = result.response.requestId;
                        if (!string.IsNullOrWhiteSpace(result.response.approvalCode))
                        {
                            // Success uses the same action code as MiGS, and the message text
                            // comes from the cached response code 0.
                            internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ApprovalCode = result.response.approvalCode;
                            Common.DbPropertyLayer.TransactionResponseCode respCode = Framework.Manager.CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                            if (respCode != null)
                            {
                                internalResponse.Message = respCode.Description;
                                // Redeemed points are copied only when the cached code-0 entry
                                // exists.
                                internalResponse.RedeemedTouchPoints = result.response.redeemedTouchPoints;
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(result.response.errorDesc))
                        {
                            internalResponse.Message = result.response.errorDesc;
                        }

                    }
                }
                //Reversal
                else if (response.TrasnactionType == RENMETECTouchPointConstants.TrasnactionType.Reversal)
                {
                    PaymentReversalRes result = JsonConvert.DeserializeObject<PaymentReversalRes>(response.ResponseStr);
                    if (result != null && result.response != null)
                    {
                        internalResponse.TransactionNo = result.response.requestId;
                        if (!string.IsNullOrWhiteSpace(result.response.approvalCode))
                        {
                            internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ApprovalCode = result.response.approvalCode;
                            Common.DbPropertyLayer.TransactionResponseCode respCode = Framework.Manager.CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                            if (respCode != null)
                            {
                                internalResponse.Message = respCode.Code != 0 ? "Response code " + respCode.Description : respCode.Description;
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(result.response.errorDesc))
                        {
                            internalResponse.Message = result.response.errorDesc;
                        }
                    }
                }
            }

            // Fallback for any path that set no message: a blank reply, a type other than
            // redemption or reversal, a reply with neither an approval code nor error text, or no
            // cached code-0 entry.
            if (string.IsNullOrWhiteSpace(internalResponse.Message))
            {
                internalResponse.Message = MwServerConstants.ResponseCodeError;
            }
        }

        /// <summary>
        /// This overload leaves the CYDAREL response unchanged.
        /// </summary>
        public override void ConvertFromExternalResponse(ExecuteCYDARELTransactionRes externalResponse, Common.Message.IntegrationMessages.CYDAREL.CYDARELRes internalResponse)
        {
        }

        /// <summary>
        /// No DC request is produced; callers receive null.
        /// </summary>
        public override ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            return null;
        }

        /// <summary>
        /// Locates the bundled jar under the application path and passes it, the configured JDK
        /// folder and the three values to the external-library helper. The output must split on
        /// CRLF into exactly two parts, ciphertext hex then IV. Blank output, any other shape or an
        /// unset JDK path returns (null, null).
        /// </summary>
        private (string encryptedHexText, string ivValueStr) EncryptText(string plainText, string exipryDate, string key)
        {
            string jrePath = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "ExternalLib", "EncryptionAESGCMNoPadding.jar");
            var javaJDKFolderPath = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.JavaJDKFolderPath);
            if (!string.IsNullOrWhiteSpace(javaJDKFolderPath))
            {
                string resultStr = EncryptionHelperExternalLib.EncryptionByExternalLib(jrePath, javaJDKFolderPath, new string[]{
                plainText, exipryDate, key });
                if (!string.IsNullOrWhiteSpace(resultStr))
                {
                    // A trailing CRLF would produce a third, empty element and fail the length
                    // check below.
                    string[] encryptedArray = resultStr.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    if (encryptedArray.Length == 2)
                    {
                        return (encryptedArray[0], encryptedArray[1]);
                    }
                }
            }
            return (null, null);
        }

        /// <summary>
        /// Builds the host request for the current TransactionTypeId. Types other than balance
        /// enquiry, initial payment, redemption and reversal return null.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            // Without AdditionalData, the merchant and sub-merchant fields come from a freshly
            // constructed SharedReq.
            SharedReq additionalData = AdditionalData != null ? (SharedReq)AdditionalData : new SharedReq();
            // The request id joins the terminal node id, a 12-digit local timestamp and a
            // four-digit random suffix. For example, node 12 and random 42 give "12", then the
            // timestamp, then "0042". The suffix ranges from 0000 to 9998 because Next's upper
            // bound is exclusive.
            string requestId = TransactionTerminal.NodeId.ToString() + DateTime.Now.ToString("yyMMddHHmmss") + new Random().Next(0, 9999).ToString("D4");
            var cardHolderName = internalRequest.CardHolderName;
            // Encryption runs for every transaction type, balance enquiry included; if the run
            // fails, both values stay null in the request.
            var (encryptedHexText, ivValueStr) = EncryptText(internalRequest.PAN, internalRequest.DateExpiration, StoreId);
            var encryptedHex = encryptedHexText;
            var ivValue = ivValueStr;

            long amountTxn = 0;
            if (!string.IsNullOrWhiteSpace(internalRequest.AmountTrxn))
            {
                // long.Parse throws FormatException on a non-numeric amount or tip. Unlike
                // GetTotalAmountPiasters, this total leaves out the fee and adds a tip of any
                // sign.
                amountTxn = amountTxn + long.Parse(internalRequest.AmountTrxn);
            }

            if (!string.IsNullOrWhiteSpace(internalRequest.TipAmount))
            {
                amountTxn = amountTxn + long.Parse(internalRequest.TipAmount);
            }

            // The minor-unit total goes through AmountConverter.ConvertFromPiaster, and its string
            // form is sent as transactionAmount by payment, redemption and reversal; balance
            // enquiry sends no amount.
            var amountTxnDollar = AmountConverter.ConvertFromPiaster(amountTxn, 2).ToString();


            //Balance
            if (TransactionTypeId == (int)TransactionType.BALANCE_ENQ)
            {
                // expiryDate carries the IV from EncryptText, not the card's expiry date, and the
                // same holds in every request below.
                return new BalanceReq()
                {
                    cardNumber = encryptedHex,
                    customerName = cardHolderName,
                    expiryDate = ivValue,
                    requestId = requestId,
                    merchantId = additionalData.merchantId,
                    merchantName = additionalData.merchantName,
                    subMerchantId = additionalData.subMerchantId,
                    subMerchantName = additionalData.subMerchantName
                };
            }
            //Initialize Payment
            else if (TransactionTypeId == (int)TransactionType.INITIAL_PAY)
            {
                return new PaymentInitiationReq()
                {
                    cardNumber = encryptedHex,
                    expiryDate = ivValue,
                    customerName = cardHolderName,
                    transactionAmount = amountTxnDollar,
                    requestId = requestId,
                    merchantId = additionalData.merchantId,
                    merchantName = additionalData.merchantName,
                    subMerchantId = additionalData.subMerchantId,
                    subMerchantName = additionalData.subMerchantName
                };
            }
            //Redemption
            else if (TransactionTypeId == (int)TransactionType.REDEM)
            {
                // When the request holds an OTP, the redemption uses flag "F" and sends the OTP,
                // its reference, and OTPRequestId as requestId. Without one, the OTP fields are
                // "0", the flag is "P" and the generated request id is used.
                bool isWithOTP = !string.IsNullOrWhiteSpace(internalRequest.OtpPoint);
                RedemptionReq request = new RedemptionReq()
                {
                    cardNumber = encryptedHex,
                    expiryDate = ivValue,
                    otp = isWithOTP ? internalRequest.OtpPoint : "0",
                    otpReferenceNbr = isWithOTP ? internalRequest.OtpPointReferenceNumber : "0",
                    tpRedemptionFlag = isWithOTP ? "F" : "P",
                    transactionAmount = amountTxnDollar,
                    customerName = cardHolderName,
                    requestId = isWithOTP ? internalRequest.OTPRequestId : requestId,
                    merchantId = additionalData.merchantId,
                    merchantName = additionalData.merchantName,
                    subMerchantId = additionalData.subMerchantId,
                    subMerchantName = additionalData.subMerchantName
                };
                return request;
            }
            //Reversal
            else if (TransactionTypeId == (int)TransactionType.REV)
            {
                // The reversal sends transaction type "R" and the internal TransactionNo as the
                // original transaction number.
                return new PaymentReversalReq()
                {
                    cardNumber = encryptedHex,
                    customerName = cardHolderName,
                    expiryDate = ivValue,
                    requestId = requestId,
                    merchantId = additionalData.merchantId,
                    merchantName = additionalData.merchantName,
                    subMerchantId = additionalData.subMerchantId,
                    subMerchantName = additionalData.subMerchantName,
                    transactionAmount = amountTxnDollar,
                    tranType ="R",
                    originalTransactionNumber = internalRequest.TransactionNo
                };
            }
            return null;
        }
        /// <summary>
        /// This overload builds no CYDAREL request and returns null.
        /// </summary>
        public override ExternalCYDARELRequestBase ConvertToExternalRequest(Common.Message.IntegrationMessages.CYDAREL.CYDARELReq internalRequest, MessageFormat format)
        {
            return null;
        }

        /// <summary>
        /// SMS sending is switched off for every touch-points transaction.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return new SMSModel()
            {
                IsSendSMS = false
            };
        }
    }
}
