/*
 * Translates the platform's internal card transaction messages to and from the EPG payment
 * gateway's request and response objects. ConvertToExternalRequest picks an EPG operation from
 * base-class state (EPGTxnTypeId, IsCheck3DS) or from the request's 3DS id and processing code. It
 * then builds one request object for that operation, with credentials read from the merchant
 * channel's EPG account. Along the way it overwrites the request's RetrievalRefNr, which becomes
 * the EPG order id. ConvertFromExternalResponse later reads EPGRes.EPGTxnTypeId to choose which
 * JSON shape to deserialize. It copies the gateway's result fields onto the internal response and
 * maps code 0 to the platform's success action code.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.EPG;
using Common.Message.IntegrationMessages.CYDAREL;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.ISOEngine;
using SOLRANEX.Security;
using SOLRANEX.TLVParser;
using SOLRANEX.Utilities;
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter for the EPG gateway. It depends on base-class members MerchantChannel, EPGTxnTypeId,
    /// IsCheck3DS and RequestLanguage being set before conversion.
    /// </summary>
    public class EPGAdapter : HTTPMessagesAdapter
    {
        /// <summary>
        /// Does no terminal-to-merchant validation for EPG: every request passes.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        /// <summary>
        /// Deserializes res.Response as the JSON type matching res.EPGTxnTypeId and copies
        /// TransactionID, ResponseCode, description and ApprovalCode onto internalResponse.
        /// ResponseCode goes into both TxnResponseCode and ActionCode. If the code parses as an
        /// integer found in the cached response list, Message is replaced with the cached
        /// description. Code 0 also sets both codes to MiGSConstants.SuccessActionCode. Other codes
        /// keep the raw value, with the message formatted like "Response: 51 - desc  ". Any other
        /// type, or a null transaction, leaves internalResponse untouched.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            EPGRes res = (EPGRes)externalResponse;
            if (res.EPGTxnTypeId == EPGConstants.TrasnactionType.VP)
            {
                // Authorization (VP) result. The JSON shape must match AuthorizationRes, or the
                // fields stay unset.
                AuthorizationRes aRes = JsonConvert.DeserializeObject<AuthorizationRes>(res.Response);
                if (aRes != null && aRes.Transaction != null)
                {
                    internalResponse.TransactionNo = aRes.Transaction.TransactionID;
                    internalResponse.TxnResponseCode = internalResponse.ActionCode = aRes.Transaction.ResponseCode;
                    internalResponse.Message = aRes.Transaction.ResponseDescription;
                    internalResponse.ApprovalCode = aRes.Transaction.ApprovalCode;
                    int resCode;
                    // Non-numeric codes skip the cache lookup, so the gateway's own code and
                    // description stay on the response.
                    if (int.TryParse(internalResponse.TxnResponseCode, out resCode))
                    {
                        Common.DbPropertyLayer.TransactionResponseCode oTransactionResponseCode = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == resCode);
                        if (oTransactionResponseCode != null)
                        {
                            // Only success shows the bare cached description. Every other known
                            // code is prefixed with its number so the caller can see which code
                            // was returned.
                            internalResponse.Message = oTransactionResponseCode.Code == 0 ? oTransactionResponseCode.Description : string.Format("Response: {0} - {1}  ", oTransactionResponseCode.Code, oTransactionResponseCode.Description);
                            if (oTransactionResponseCode.Code == 0)
                            {
                                internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                                // Leaves at once after mapping success. Nothing follows the
                                // if/else chain, so this has the same effect as falling through.
                                return;
                            }
                        }
                    }
                }
            }
            else if (res.EPGTxnTypeId == EPGConstants.TrasnactionType.FF)
            {
                // Finalization (FF) is the only branch that also copies the card number into
                // internalResponse.PAN.
                FinalizationRes fRes = JsonConvert.DeserializeObject<FinalizationRes>(res.Response);
                if (fRes != null && fRes.Transaction != null)
                {
                    internalResponse.TransactionNo = fRes.Transaction.TransactionID;
                    internalResponse.TxnResponseCode = internalResponse.ActionCode = fRes.Transaction.ResponseCode;
                    internalResponse.Message = fRes.Transaction.ResponseDescription;
                    internalResponse.PAN = fRes.Transaction.CardNumber;
                    internalResponse.ApprovalCode = fRes.Transaction.ApprovalCode;
                    int resCode;
                    if (int.TryParse(internalResponse.TxnResponseCode, out resCode))
                    {
                        Common.DbPropertyLayer.TransactionResponseCode oTransactionResponseCode = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == resCode);
                        if (oTransactionResponseCode != null)
                        {
                            internalResponse.Message = oTransactionResponseCode.Code == 0 ? oTransactionResponseCode.Description : string.Format("Response: {0} - {1}  ", oTransactionResponseCode.Code, oTransactionResponseCode.Description);
                            if (oTransactionResponseCode.Code == 0)
                            {
                                internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                                return;
                            }
                        }
                    }
                }
            }
            else if (res.EPGTxnTypeId == EPGConstants.TrasnactionType.CE)
            {
                // Capture (CE) result, mapped the same way as authorization.
                CaptureRes cRes = JsonConvert.DeserializeObject<CaptureRes>(res.Response);
                if (cRes != null && cRes.Transaction != null)
                {
                    internalResponse.TransactionNo = cRes.Transaction.TransactionID;
                    internalResponse.TxnResponseCode = internalResponse.ActionCode = cRes.Transaction.ResponseCode;
                    internalResponse.Message = cRes.Transaction.ResponseDescription;
                    internalResponse.ApprovalCode = cRes.Transaction.ApprovalCode;
                    int resCode;
                    if (int.TryParse(internalResponse.TxnResponseCode, out resCode))
                    {
                        Common.DbPropertyLayer.TransactionResponseCode oTransactionResponseCode = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == resCode);
                        if (oTransactionResponseCode != null)
                        {
                            internalResponse.Message = oTransactionResponseCode.Code == 0 ? oTransactionResponseCode.Description : string.Format("Response: {0} - {1}  ", oTransactionResponseCode.Code, oTransactionResponseCode.Description);
                            if (oTransactionResponseCode.Code == 0)
                            {
                                internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                                return;
                            }
                        }
                    }
                }
            }
            else if (res.EPGTxnTypeId == EPGConstants.TrasnactionType.RV)
            {
                // Reversal (RV) result, mapped the same way as authorization.
                ReversalRes rRes = JsonConvert.DeserializeObject<ReversalRes>(res.Response);
                if (rRes != null && rRes.Transaction != null)
                {
                    internalResponse.TransactionNo = rRes.Transaction.TransactionID;
                    internalResponse.TxnResponseCode = internalResponse.ActionCode = rRes.Transaction.ResponseCode;
                    internalResponse.Message = rRes.Transaction.ResponseDescription;
                    internalResponse.ApprovalCode = rRes.Transaction.ApprovalCode;
                    int resCode;
                    if (int.TryParse(internalResponse.TxnResponseCode, out resCode))
                    {
                        Common.DbPropertyLayer.TransactionResponseCode oTransactionResponseCode = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == resCode);
                        if (oTransactionResponseCode != null)
                        {
                            internalResponse.Message = oTransactionResponseCode.Code == 0 ? oTransactionResponseCode.Description : string.Format("Response: {0} - {1}  ", oTransactionResponseCode.Code, oTransactionResponseCode.Description);
                            if (oTransactionResponseCode.Code == 0)
                            {
                                internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                                return;
                            }
                        }
                    }
                }
            }
            else if (res.EPGTxnTypeId == EPGConstants.TrasnactionType.RF)
            {
                // Refund (RF) result, mapped the same way as authorization.
                RefundRes rRes = JsonConvert.DeserializeObject<RefundRes>(res.Response);
                if (rRes != null && rRes.Transaction != null)
                {
                    internalResponse.TransactionNo = rRes.Transaction.TransactionID;
                    internalResponse.TxnResponseCode = internalResponse.ActionCode = rRes.Transaction.ResponseCode;
                    internalResponse.Message = rRes.Transaction.ResponseDescription;
                    internalResponse.ApprovalCode = rRes.Transaction.ApprovalCode;
                    int resCode;
                    if (int.TryParse(internalResponse.TxnResponseCode, out resCode))
                    {
                        Common.DbPropertyLayer.TransactionResponseCode oTransactionResponseCode = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == resCode);
                        if (oTransactionResponseCode != null)
                        {
                            internalResponse.Message = oTransactionResponseCode.Code == 0 ? oTransactionResponseCode.Description : string.Format("Response: {0} - {1}  ", oTransactionResponseCode.Code, oTransactionResponseCode.Description);
                            if (oTransactionResponseCode.Code == 0)
                            {
                                internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                                return;
                            }
                        }
                    }
                }
            }
            else if (res.EPGTxnTypeId == EPGConstants.TrasnactionType.QT)
            {
                // Query (QT) result. Unlike the other branches, it sets neither TransactionNo nor
                // ApprovalCode, so those keep whatever values the caller already had.
                QueryTransactionRes qRes = JsonConvert.DeserializeObject<QueryTransactionRes>(res.Response);
                if (qRes != null && qRes.Transaction != null)
                {
                    internalResponse.TxnResponseCode = internalResponse.ActionCode = qRes.Transaction.ResponseCode;
                    internalResponse.Message = qRes.Transaction.ResponseDescription;
                    int resCode;
                    if (int.TryParse(internalResponse.TxnResponseCode, out resCode))
                    {
                        Common.DbPropertyLayer.TransactionResponseCode oTransactionResponseCode = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == resCode);
                        if (oTransactionResponseCode != null)
                        {
                            internalResponse.Message = oTransactionResponseCode.Code == 0 ? oTransactionResponseCode.Description : string.Format("Response: {0} - {1}  ", oTransactionResponseCode.Code, oTransactionResponseCode.Description);
                            if (oTransactionResponseCode.Code == 0)
                            {
                                internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CYDAREL messages are not handled by this adapter.
        /// </summary>
        public override void ConvertFromExternalResponse(ExecuteCYDARELTransactionRes externalResponse, CYDARELRes internalResponse)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Direct-connect conversion is not available through this adapter.
        /// </summary>
        public override ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the EPG request for one transaction. It computes the amount, currency, expiry,
        /// credentials, a fresh order id and the transaction hint, then chooses the operation.
        /// Registration, finalization, capture, refund, reversal and query return their own request
        /// objects early. Every other case falls through to an authorization request, which for
        /// non-web (POS) requests also carries EMV chip data.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            // Default amount text "0", kept when AmountTrxn is blank or the summed total is not
            // positive.
            string amount = 0.ToString();
            if (!string.IsNullOrWhiteSpace(internalRequest.AmountTrxn))
            {
                decimal txnAmount = 0;
                // A failed parse leaves txnAmount at 0, but fee and tip are still added below. For
                // example, AmountTrxn "abc" with FeeAmount "50" still sends an amount derived from
                // 50.
                decimal.TryParse(internalRequest.AmountTrxn, out txnAmount);

                decimal feeAmount;
                // Only positive fees and tips are added. For example, AmountTrxn "1000", FeeAmount
                // "50" and TipAmount "-5" total 1050 before conversion.
                if (decimal.TryParse(internalRequest.FeeAmount, out feeAmount) && feeAmount > 0)
                {
                    txnAmount += feeAmount;
                }

                decimal tipAmount;
                if (decimal.TryParse(internalRequest.TipAmount, out tipAmount) && tipAmount > 0)
                {
                    txnAmount += tipAmount;
                }

                if (txnAmount > 0)
                {
                    // The summed minor-unit total is converted with two decimal places before
                    // being sent as text.
                    amount = AmountConverter.ConvertFromPiaster(txnAmount, 2).ToString();
                }
            }

            string currency = string.Empty;
            // Convert.ToInt16 throws on text that is not numeric or does not fit in a short. A
            // null value yields 0, which matches no currency unless one has Id 0.
            short currencyCodeTrxn = Convert.ToInt16(internalRequest.CurrencyCodeTrxn);
            var result = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);

            if (result != null)
            {
                // EPG receives the currency's Describtion text from the cache, not the numeric
                // code. An unknown code leaves Currency as an empty string.
                currency = result.Describtion;
            }

            DateTime ExpiryDate;
            // The return value is ignored. A missing or malformed "yyMM" expiry leaves ExpiryDate
            // at DateTime.MinValue, so the authorization sends month "01" and year "0001".
            DateTime.TryParseExact(internalRequest.DateExpiration, "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out ExpiryDate);

            Common.DbPropertyLayer.EPGAccount epgAccount = null;
            // Without an EPG account id on the merchant channel, the user name, password and
            // customer are all sent as empty strings.
            if (MerchantChannel.EPGAccountId.HasValue)
                epgAccount = EPGAccountDBHelper.GetEPGAccount(MerchantChannel.EPGAccountId.Value);

            string userName = string.Empty;
            string password = string.Empty;
            string customer = string.Empty;
            if (epgAccount != null)
            {
                if (!string.IsNullOrWhiteSpace(epgAccount.UserName))
                {
                    userName = epgAccount.UserName;
                }

                if (!string.IsNullOrWhiteSpace(epgAccount.Password))
                {
                    // The account password is stored RC4-encrypted and decrypted here just before
                    // being placed in the request.
                    password = RC4DataEncryption.DecryptData(epgAccount.Password);
                }

                if (!string.IsNullOrWhiteSpace(epgAccount.Customer))
                {
                    customer = epgAccount.Customer;
                }
            }
            var currentDateTime = DateTime.UtcNow;

            // Overwrites the caller's RetrievalRefNr, which is also sent as OrderID. It is 12
            // characters of UTC "yyMMddHHmmss", then the 3-digit day of year, then a 3-digit
            // random suffix, 18 characters in all. A suffix of 7 becomes "007".
            internalRequest.RetrievalRefNr = currentDateTime.ToString("yyMMddHHmmss") + currentDateTime.DayOfYear.ToString("000") + NextRefNrSuffix().ToString("D3");
            string channel = internalRequest.IsWebRequest ? "Web" : "POS";
            string orderName = "Pay";

            // The hint always carries "VCC:Y;". Its second part depends on the merchant channel's
            // auth-capture setting: "CPT:N;" when set, "CPT:Y;" otherwise.
            string transactionHint = "VCC:Y;";
            if (MerchantChannel.IsAuthCaptureEPG)
            {
                transactionHint += "CPT:N;";
            }
            else
            {
                transactionHint += "CPT:Y;";
            }

            // Operation selection in order of precedence. An explicit EPGTxnTypeId wins, then a
            // 3DS check (SL), then a present 3DS transaction id (FF). After those comes the
            // processing code: PC200200 gives CE, PC200000 gives RF, PC200300 gives RV. Anything
            // else stays VP. AU and QT can be reached only through EPGTxnTypeId.
            EPGConstants.TrasnactionType txnType = EPGConstants.TrasnactionType.VP;
            if (EPGTxnTypeId != null)
            {
                txnType = EPGTxnTypeId.Value;
            }
            else if (IsCheck3DS)
            {
                txnType = EPGConstants.TrasnactionType.SL;
            }
            else if (!string.IsNullOrWhiteSpace(internalRequest.vpc_3DSXID))
            {
                txnType = EPGConstants.TrasnactionType.FF;
            }
            else if (internalRequest.ProcessingCode == ProcessingCodeConstants.PC200200)
            {
                txnType = EPGConstants.TrasnactionType.CE;
            }
            else if (internalRequest.ProcessingCode == ProcessingCodeConstants.PC200000)
            {
                txnType = EPGConstants.TrasnactionType.RF;
            }
            else if (internalRequest.ProcessingCode == ProcessingCodeConstants.PC200300)
            {
                txnType = EPGConstants.TrasnactionType.RV;
            }

            // SL and AU both produce a registration request carrying the order, amount and
            // ReturnPath, with no card data.
            if (txnType == EPGConstants.TrasnactionType.SL || txnType == EPGConstants.TrasnactionType.AU)
            {
                return new RegistrationReq()
                {
                    Registration = new EPGRegistration
                    {
                        UserName = userName,
                        Password = password,
                        Customer = customer,
                        TransactionHint = transactionHint,
                        OrderID = internalRequest.RetrievalRefNr,
                        OrderName = orderName,
                        Amount = amount,
                        Currency = currency,
                        Channel = channel,
                        ReturnPath = internalRequest.ResponseUrl
                    }
                };
            }
            else if (txnType == EPGConstants.TrasnactionType.FF)
            {
                // Finalization only needs credentials and the 3DS transaction id received earlier.
                return new FinalizationReq()
                {
                    Finalization = new EPGFinalization
                    {
                        UserName = userName,
                        Password = password,
                        Customer = customer,
                        TransactionID = internalRequest.vpc_3DSXID
                    }
                };
            }
            else if (txnType == EPGConstants.TrasnactionType.CE)
            {
                // Capture, refund and reversal all reference the earlier gateway transaction
                // through internalRequest.TransactionNo, with the recomputed amount and currency.
                return new CaptureReq()
                {
                    Capture = new EPGCapture
                    {
                        TransactionID = internalRequest.TransactionNo,
                        Customer = customer,
                        UserName = userName,
                        Password = password,
                        Amount = amount,
                        Currency = currency
                    }
                };
            }
            else if (txnType == EPGConstants.TrasnactionType.RF)
            {
                return new RefundReq()
                {
                    Refund = new EPGRefund
                    {
                        TransactionID = internalRequest.TransactionNo,
                        Customer = customer,
                        UserName = userName,
                        Password = password,
                        Amount = amount,
                        Currency = currency
                    }
                };
            }
            else if (txnType == EPGConstants.TrasnactionType.RV)
            {
                return new ReversalReq()
                {
                    Reversal = new EPGReversal
                    {
                        TransactionID = internalRequest.TransactionNo,
                        Customer = customer,
                        UserName = userName,
                        Password = password,
                        Amount = amount,
                        Currency = currency
                    }
                };
            }

            else if (txnType == EPGConstants.TrasnactionType.QT)
            {
                // A query sends only the transaction id and credentials, with no amount.
                return new QueryTransactionReq()
                {
                    QueryTransaction = new EPGQueryTransaction
                    {
                        TransactionID = internalRequest.TransactionNo,
                        Customer = customer,
                        UserName = userName,
                        Password = password
                    }
                };
            }

            // From here on the operation is VP, or any other type without a branch above, and an
            // authorization request is built. A web request keeps emvInfo null and sends the PAN
            // directly.
            EMVInfoWrapper emvInfo = null;
            if (!internalRequest.IsWebRequest)
            {
                // Left-pads the entry mode to three digits and requires its first two to be "05".
                // For example, "51" becomes "051", which passes, while "901" is rejected.
                if (internalRequest.POSEntryMode.PadLeft(3, '0').Substring(0, 2) != "05")
                {
                    // ONLY EMV
                    throw new SOLRANEXException("POSEntryMode is not supported with EPG");
                }

                if (internalRequest.ICCardSystemRelatedData == null)
                {
                    // ONLY EMV
                    throw new SOLRANEXSystemException("ICCardSystemRelatedData Is empty");
                }

                emvInfo = new EMVInfoPlainWrapper();
                // Parses the chip data into a TLV list that GetTagFromEMVInfo later searches by
                // tag.
                emvInfo.LoadData(internalRequest.ICCardSystemRelatedData);
            }

            var req = new AuthorizationReq()
            {
                Authorization = new EPGAuthorization()
                {
                    CardNumber = emvInfo == null ? internalRequest.PAN : null,
                    ExpiryMonth = ExpiryDate.ToString("MM"),
                    ExpiryYear = ExpiryDate.ToString("yyyy"),
                    VerifyCode = internalRequest.cvv2,
                    UserName = userName,
                    Password = password,
                    Customer = customer,
                    TransactionHint = transactionHint,
                    OrderID = internalRequest.RetrievalRefNr,
                    OrderName = orderName,
                    Amount = amount,
                    Currency = currency,
                    Channel = channel,
                    Language = RequestLanguage == CUBELang.ar ? "AR" : "EN"
                }
            };

            if (emvInfo != null)
            {
                req.Authorization.EMVRequest = new EMVRequest();

                // Each EMV field is copied from the tag of the same hex name in the chip data. A
                // tag absent from the data leaves that field null.
                req.Authorization.EMVRequest.ApplicationTransactionCounter = GetTagFromEMVInfo(emvInfo, "9F36");

                req.Authorization.EMVRequest.CvmResults = GetTagFromEMVInfo(emvInfo, "9F34");
                req.Authorization.EMVRequest.ExtraParameters = new ExtraParameters();
                // These extra parameters are fixed constants for every chip request rather than
                // values read from the card.
                req.Authorization.EMVRequest.ExtraParameters.TerminalInterfaceMode = "Contact";
                req.Authorization.EMVRequest.ExtraParameters.OperationEnvironment = "2";
                req.Authorization.EMVRequest.ExtraParameters.CardHolderAuthenticationMethod = "1";
                req.Authorization.EMVRequest.ExtraParameters.DedicatedFile = GetTagFromEMVInfo(emvInfo, "84");
                req.Authorization.EMVRequest.ExtraParameters.DeviceType = GetTagFromEMVInfo(emvInfo, "9F6E");
                req.Authorization.EMVRequest.ExtraParameters.TerminalOperator = GetTagFromEMVInfo(emvInfo, "9F5C");
                req.Authorization.EMVRequest.ExtraParameters.CardHolderAuthenticationEntity = GetTagFromEMVInfo(emvInfo, "5A");
                req.Authorization.EMVRequest.ExtraParameters.TerminalModel = "IDTechVP5300";
                req.Authorization.EMVRequest.ExtraParameters.CardHolderAuthCapability = GetTagFromEMVInfo(emvInfo, "5F4C");

                req.Authorization.EMVRequest.AmountOther = "0.00";
                req.Authorization.EMVRequest.IssuerApplicationData = GetTagFromEMVInfo(emvInfo, "9F10");
                req.Authorization.EMVRequest.CardSequenceNumber = GetTagFromEMVInfo(emvInfo, "5F34");
                req.Authorization.EMVRequest.UnpredictableNumber = GetTagFromEMVInfo(emvInfo, "9F37");
                req.Authorization.EMVRequest.TransactionType = GetTagFromEMVInfo(emvInfo, "9C");
                req.Authorization.EMVRequest.ApplicationIdentifier = GetTagFromEMVInfo(emvInfo, "9F06");
                req.Authorization.EMVRequest.TransactionDate = GetTagFromEMVInfo(emvInfo, "9A");
                req.Authorization.EMVRequest.TransactionSequenceCounter = GetTagFromEMVInfo(emvInfo, "9F41");
                req.Authorization.EMVRequest.CryptogramInformationData = GetTagFromEMVInfo(emvInfo, "9F27");
                // Terminal capabilities and Track 2 come from request fields rather than from the
                // TLV list.
                req.Authorization.EMVRequest.TerminalCapabilities = internalRequest.TermCapa;
                req.Authorization.EMVRequest.ApplicationInterchangeProfile = GetTagFromEMVInfo(emvInfo, "82");
                req.Authorization.EMVRequest.Track2 = internalRequest.Track2Data;
                req.Authorization.EMVRequest.TransactionCurrencyCode = GetTagFromEMVInfo(emvInfo, "5F2A");
                req.Authorization.EMVRequest.TerminalType = GetTagFromEMVInfo(emvInfo, "9F35");
                req.Authorization.EMVRequest.TerminalCountryCode = GetTagFromEMVInfo(emvInfo, "9F1A");
                req.Authorization.EMVRequest.InterfaceDeviceSerialNumber = GetTagFromEMVInfo(emvInfo, "9F1E");
                req.Authorization.EMVRequest.TerminalVerificationResult = GetTagFromEMVInfo(emvInfo, "95");
                req.Authorization.EMVRequest.Cryptogram = GetTagFromEMVInfo(emvInfo, "9F26");
                req.Authorization.EMVRequest.TerminalApplicationVersionNumber = GetTagFromEMVInfo(emvInfo, "9F09");

                // Takes the Track 2 text before the first '=' and strips any leading ';'
                // sentinels. For example, ";PAN=rest" yields "PAN".
                req.Authorization.AccountNumber = internalRequest.Track2Data.Split('=')[0].TrimStart(';');
            }
            return req;
        }

        /// <summary>
        /// Random suffix for the order id, drawn from the cryptographic RNG. The unsigned 32-bit
        /// value modulo 999 gives 0 to 998, so "999" is never produced.
        /// </summary>
        private static int NextRefNrSuffix()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                rng.GetBytes(bytes);
                return (int)(BitConverter.ToUInt32(bytes, 0) % 999);
            }
        }

        /// <summary>
        /// Linear search of the extracted TLV list for the first entry whose TagStr equals tagStr
        /// exactly, including case. Returns its Value, or null when the wrapper, the list or the
        /// tag is missing.
        /// </summary>
        private string GetTagFromEMVInfo(EMVInfoWrapper emvInfo, string tagStr)
        {
            string result = null;
            if (emvInfo != null && emvInfo.ExtractedTLVList != null)
            {
                var tag = emvInfo.ExtractedTLVList.FirstOrDefault(s => s.TagStr == tagStr);
                if (tag != null)
                {
                    result = tag.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// CYDAREL requests are not handled by this adapter.
        /// </summary>
        public override ExternalCYDARELRequestBase ConvertToExternalRequest(CYDARELReq internalRequest, MessageFormat format)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// EPG transactions produce no SMS template. Callers receive null.
        /// </summary>
        public override Common.Message.CubeMessages.SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return null;
        }
    }
}
