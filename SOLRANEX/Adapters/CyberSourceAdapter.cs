/*
 * Converts the platform's internal transaction messages to and from the JSON payloads of a
 * card-payment gateway's REST API, and fills an SMS model for successful sales.
 * ConvertToExternalRequest adds up the amount, picks a gateway transaction type, and hands off to
 * one private builder per type. The 3-D Secure and timeout flags override the type value the
 * adapter already holds. ConvertToDCRequest derives a DMReq from a payment request that has
 * already been built. ConvertFromExternalResponse chooses a response model from the HTTP status
 * and the transaction type carried on the response, then copies its fields into the internal
 * response. The builders share the adapter's merchant, terminal, channel and host state, and reuse
 * the helpers for reference codes, currency and order data.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CyberSource;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.TLVParser;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Both directions switch on CyberSourceTxnTypeId. The request side sets it and selects a
    /// builder from it. The response side reads the same value from CyberSourceRes to choose the
    /// model it deserializes. A type that has a builder but no parsing branch leaves the internal
    /// response untouched.
    /// </summary>
    public class CyberSourceAdapter : HTTPMessagesAdapter
    {
        /// <summary>
        /// Builds the DMReq from a payment request that has already been converted. For a web
        /// request it adds wallet, device-fingerprint and merchant-defined fields taken from the
        /// internal request and the transaction merchant. A non-web request gets only the three
        /// copied sections.
        /// </summary>
        public override ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            // The request must be a ProcessPaymentReq. The as-cast yields null for any other type,
            // and the first field copy below then throws a NullReferenceException.
            var pprReq = request as ProcessPaymentReq;
            var dmReq = new DMReq();

            // The client reference, payment and order sections are reused from the payment
            // request, so this request describes the same payment as the Sale it accompanies.
            dmReq.clientReferenceInformation = pprReq.clientReferenceInformation;
            dmReq.paymentInformation = pprReq.paymentInformation;
            dmReq.orderInformation = pprReq.orderInformation;

            if (internalRequest.IsWebRequest)
            {
                // The wallet flags need an exact, case-sensitive match with the enum member's
                // name. "APPLEPAY" sets isApplePay, while "ApplePay" or a blank value leaves both
                // flags false and the card path is used.
                bool isApplePay = !string.IsNullOrWhiteSpace(internalRequest.vpc_Wallet3DS) && internalRequest.vpc_Wallet3DS == ThreeDSGatewayType.APPLEPAY.ToString();
                bool isMasterPass = !string.IsNullOrWhiteSpace(internalRequest.vpc_Wallet3DS) && internalRequest.vpc_Wallet3DS == ThreeDSGatewayType.MASTERPASS.ToString();
                if (isApplePay || isMasterPass)
                {
                    dmReq.processingInformation = new ProcessingInformation();
                    // Only the two wallets get a payment solution code: "008" when isApplePay
                    // holds, otherwise "001" for the MASTERPASS wallet. Plain card payments leave
                    // processingInformation unset.
                    dmReq.processingInformation.paymentSolution = (isApplePay) ? "008" : "001";
                }

                // A fingerprint session id is sent only when FingerPrintReference is non-blank;
                // otherwise deviceInformation stays null in this request.
                if (!string.IsNullOrWhiteSpace(internalRequest.FingerPrintReference))
                {
                    dmReq.deviceInformation = new DeviceInformation();
                    dmReq.deviceInformation.fingerprintSessionId = internalRequest.FingerPrintReference;
                }
                // The merchant-defined entries are added in a fixed order. Key 25 always carries
                // the fixed literal. Key 26 carries the merchant name only when it is non-blank.
                // Key 27 carries the merchant id formatted with "0", which writes no group
                // separators.
                dmReq.merchantDefinedInformation = new List<MerchantDefinedInformation>();
                dmReq.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = CyberSourceConstants.MerchantDefinedData25,
                    value = "BraroNia"
                });
                if (!string.IsNullOrWhiteSpace(TransactionMerchant.MerchantName))
                {
                    dmReq.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                    {
                        key = CyberSourceConstants.MerchantDefinedData26,
                        value = TransactionMerchant.MerchantName
                    });
                }
                dmReq.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = CyberSourceConstants.MerchantDefinedData27,
                    value = TransactionMerchant.MerchantId.ToString("0")
                });
                // The ECI entry (key 28) applies only to card payments. Wallet payments skip it
                // even when 3-D Secure values are present.
                if (!isMasterPass && !isApplePay)
                {
                    if (!string.IsNullOrWhiteSpace(internalRequest.vpc_3DSECI) || !string.IsNullOrWhiteSpace(internalRequest.vpc_ucafCollectionIndicator))
                    {
                        int eciValue;
                        // The value parsed depends on the card. For a PAN where IsMasterCard()
                        // holds and vpc_ucafCollectionIndicator is non-blank, that indicator is
                        // parsed; otherwise vpc_3DSECI is parsed. Example: another card type with
                        // ECI "05" parses to 5 and is sent as "5", losing the leading zero. A
                        // value that fails int.TryParse adds no entry.
                        if (int.TryParse((internalRequest.PAN.IsMasterCard() && !string.IsNullOrWhiteSpace(internalRequest.vpc_ucafCollectionIndicator)) ? internalRequest.vpc_ucafCollectionIndicator : internalRequest.vpc_3DSECI, out eciValue))
                        {

                            dmReq.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                            {
                                key = CyberSourceConstants.MerchantDefinedData28,
                                value = eciValue.ToString()
                            });
                        }
                    }
                }
            }
            // For non-web requests the result carries only the sections copied from the payment
            // request.
            return dmReq;
        }

        /// <summary>
        /// Extract data from input trx request and set in external request based on external integration content type (JSON\XML\SOAP)
        /// </summary>
        /// <param name="internalRequest">Trx request \w internal format</param>
        /// <param name="format"></param>
        /// <returns>External request to external gateway</returns>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            // The amount is sent as a string and stays "0" when AmountTrxn is blank, or when the
            // total computed below is not positive.
            string amount = 0.ToString();
            if (!string.IsNullOrWhiteSpace(internalRequest.AmountTrxn))
            {
                decimal txAmount;
                // A failed parse leaves txAmount at 0, so an unparseable AmountTrxn with a
                // positive fee or tip still yields a non-zero total made of only those extras.
                decimal.TryParse(internalRequest.AmountTrxn, out txAmount);
                decimal Feeamount;
                // The fee and tip are each added only when they parse and are strictly positive.
                // Negative, zero, blank or malformed values are ignored rather than subtracted.
                if (decimal.TryParse(internalRequest.FeeAmount, out Feeamount) && Feeamount > 0)
                {
                    txAmount += Feeamount;
                }
                decimal tipAmount;
                if (decimal.TryParse(internalRequest.TipAmount, out tipAmount) && tipAmount > 0)
                {
                    txAmount += tipAmount;
                }

                // Worked example: AmountTrxn "1000", FeeAmount "50", TipAmount "0" give txAmount
                // 1050, because the tip fails the > 0 test. The total of 1050 is then passed to
                // ConvertFromPiaster with 2.
                if (txAmount > 0)
                {
                    // The two formatting routes differ by terminal type. Pc and Kiosk terminals
                    // format the converted amount with FormatAmountWithoutComma; other terminals
                    // use the decimal's default ToString.
                    amount = ((TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) ?
                            AmountConverter.FormatAmountWithoutComma(AmountConverter.ConvertFromPiaster(txAmount, 2)) :
                            (AmountConverter.ConvertFromPiaster(txAmount, 2).ToString()));
                }
            }

            // The flags are checked in this order, and only the first one that is true overrides
            // CyberSourceTxnTypeId. For example, if IsSetup3DS and IsTransactionSearch are both
            // set, the type becomes SetupPayer3DS. When no flag is set, the value already held on
            // the adapter decides the builder.
            if (IsSetup3DS)
            {
                CyberSourceTxnTypeId = CyberSourceConstants.TrasnactionType.SetupPayer3DS;
            }
            else if (IsCheck3DS)
            {
                CyberSourceTxnTypeId = CyberSourceConstants.TrasnactionType.Validate3DS;
            }
            else if (IsProcess3DS)
            {
                CyberSourceTxnTypeId = CyberSourceConstants.TrasnactionType.ProceedPayment;
            }
            else if (IsTransactionSearch)
            {
                CyberSourceTxnTypeId = CyberSourceConstants.TrasnactionType.TrasnactionSearch;
            }
            else if (IsTimeOutVoid)
            {
                CyberSourceTxnTypeId = CyberSourceConstants.TrasnactionType.TimeOutVoid;
            }
            else if (IsTimeOutReversal)
            {
                CyberSourceTxnTypeId = CyberSourceConstants.TrasnactionType.TimeOutReversal;
            }
            // Each case returns a freshly built request for the selected type. Refund and OCT
            // share the refund-capture builder, and TimeOutVoid is the one builder called without
            // the amount.
            switch (CyberSourceTxnTypeId)
            {
                case CyberSourceConstants.TrasnactionType.Sale:
                    return GetProcessPaymentReq(internalRequest, amount);

                case CyberSourceConstants.TrasnactionType.PreAuthReversal:
                    return GetProcessAuthorizationReversalReq(internalRequest, amount);

                case CyberSourceConstants.TrasnactionType.Capture:
                    return GetCapturePaymentReq(internalRequest, amount);

                case CyberSourceConstants.TrasnactionType.Refund:
                case CyberSourceConstants.TrasnactionType.OCT:
                    return GetRefundCaptureReq(internalRequest, amount);

                case CyberSourceConstants.TrasnactionType.VoidSale:
                    return GetVoidPaymentReq(internalRequest, amount);

                case CyberSourceConstants.TrasnactionType.VoidCapture:
                    return GetVoidCaptureReq(internalRequest, amount);

                case CyberSourceConstants.TrasnactionType.VoidRefund:
                    return GetVoidRefundReq(internalRequest, amount);

                case CyberSourceConstants.TrasnactionType.VoidOCT:
                    return GetVoidCreditReq(internalRequest, amount);

                case CyberSourceConstants.TrasnactionType.Validate3DS:
                    return GetCheckEnrollmentReq(internalRequest, amount);

                case CyberSourceConstants.TrasnactionType.ProceedPayment:
                    return GetValidateAuthenticationReq(internalRequest, amount);
                case CyberSourceConstants.TrasnactionType.TrasnactionSearch:
                    return GetTransactionSearchReq(internalRequest, amount);
                case CyberSourceConstants.TrasnactionType.TimeOutVoid:
                    return GetTimeOutVoidReq(internalRequest);
                case CyberSourceConstants.TrasnactionType.TimeOutReversal:
                    return GetTimeOutReversalReq(internalRequest, amount);
                case CyberSourceConstants.TrasnactionType.SetupPayer3DS:
                    return GetSetupPayerAuthReq(internalRequest, amount);
            }
            // Reached for any type the switch does not list, such as DecisionManager; the caller
            // then receives null instead of a request.
            return null;
        }

        /// <summary>
        /// Maps the gateway's HTTP reply onto the internal response. Error statuses 400, 502 and
        /// 401 set only Message, taken from the error body. A 201 reply is parsed with the model
        /// for CyberSourceTxnTypeId and, on success, sets the success action code, the transaction
        /// number and the reference. Other statuses, a null response or an empty body leave the
        /// internal response unchanged.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            // A direct cast: a non-null response of another type throws InvalidCastException here,
            // while a null passes through and is caught by the check below.
            CyberSourceRes response = (CyberSourceRes)externalResponse;
            if (response != null && !string.IsNullOrWhiteSpace(response.Response))
            {
                // The three error branches deserialize the body into their own error models. A
                // body that is not valid JSON makes JsonConvert throw, and an empty parse result
                // leaves Message unchanged.
                if (response.ResponseCode == HttpStatusCode.BadRequest)
                {
                    var result = JsonConvert.DeserializeObject<InvalidRequestResponse>(response.Response);
                    if (result != null)
                    {
                        internalResponse.Message = result.message;
                        return;
                    }
                }
                else if (response.ResponseCode == HttpStatusCode.BadGateway)
                {
                    var result = JsonConvert.DeserializeObject<UnexpectedSystemErrorOrSystemTimeoutResponse>(response.Response);
                    if (result != null)
                    {
                        internalResponse.Message = result.message;
                        return;
                    }
                }
                else if (response.ResponseCode == HttpStatusCode.Unauthorized)
                {
                    var result = JsonConvert.DeserializeObject<UnauthorizedResponse>(response.Response);
                    // For 401 the text sits one level deeper, in response.rmsg, so both the outer
                    // object and its response member must be present before Message is set.
                    if (result != null && result.response != null)
                    {
                        internalResponse.Message = result.response.rmsg;
                        return;
                    }
                }
                else if (response.ResponseCode == HttpStatusCode.Created)
                {
                    // Under 201 the transaction type picks both the model class and the success
                    // rule. Sale checks status, PreAuthReversal and the capture, refund and void
                    // families accept any parsed body, DecisionManager needs "ACCEPTED", and
                    // VoidRefund needs "VOIDED".
                    if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.Sale)
                    {
                        // For a Sale, TransactionNo and ApprovalCode are copied before any status
                        // check, so a declined reply still carries the gateway id and any approval
                        // code it returned.
                        var result = JsonConvert.DeserializeObject<ProcessPaymentRes>(response.Response);
                        if (result != null)
                        {
                            internalResponse.TransactionNo = result.id;
                            if (result.processorInformation != null)
                            {
                                internalResponse.ApprovalCode = result.processorInformation.approvalCode;
                            }
                            // A non-blank error message takes precedence and is reported as
                            // Message, and the success codes are then not set even if the status
                            // would have qualified.
                            if (result.errorInformation != null && !string.IsNullOrWhiteSpace(result.errorInformation.message))
                            {
                                internalResponse.Message = result.errorInformation.message;
                            }
                            else
                            {
                                // The Sale counts as approved when the status is exactly
                                // "AUTHORIZED", or when the processor response code equals the
                                // success action code. Any other status, such as "DECLINED",
                                // leaves TxnResponseCode and ActionCode unset.
                                if ((result.status == "AUTHORIZED") || (result?.processorInformation?.responseCode == MiGSConstants.SuccessActionCode))
                                {
                                    internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                    internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                                    // The success text comes from the cached response list entry
                                    // with Code 0. If the cache has no such entry, the success
                                    // codes are still set but Message keeps its prior value.
                                    var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                                    if (body != null)
                                    {
                                        internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                                    }
                                }
                            }
                            // The client reference code is copied for every parsed Sale reply,
                            // approved or not, and becomes null when the reply has no
                            // clientReferenceInformation.
                            internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                            return;
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.PreAuthReversal)
                    {
                        // A 201 reversal reply is treated as successful as soon as it
                        // deserializes, with no status field examined.
                        var result = JsonConvert.DeserializeObject<ProcessAuthorizationReversalRes>(response.Response);
                        if (result != null)
                        {
                            internalResponse.TransactionNo = result.id;
                            internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                            if (body != null)
                            {
                                internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                            }
                            internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                            return;
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.Capture)
                    {
                        // Capture, Refund, OCT, VoidCapture, VoidOCT and VoidSale all follow this
                        // pattern: a non-null parsed body means success. OCT uses RefundCaptureRes
                        // while Refund uses RefundPaymentRes, matching the shared request builder
                        // for OCT.
                        var result = JsonConvert.DeserializeObject<CapturePaymentRes>(response.Response);
                        if (result != null)
                        {
                            internalResponse.TransactionNo = result.id;
                            internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                            var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                            if (body != null)
                            {
                                internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                                return;
                            }
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.Refund)
                    {
                        var result = JsonConvert.DeserializeObject<RefundPaymentRes>(response.Response);
                        if (result != null)
                        {
                            internalResponse.TransactionNo = result.id;
                            internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                            var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                            if (body != null)
                            {
                                internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                                return;
                            }
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.OCT)
                    {
                        var result = JsonConvert.DeserializeObject<RefundCaptureRes>(response.Response);
                        if (result != null)
                        {
                            internalResponse.TransactionNo = result.id;
                            internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                            var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                            if (body != null)
                            {
                                internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                                return;
                            }
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.VoidCapture)
                    {
                        var result = JsonConvert.DeserializeObject<VoidCaptureRes>(response.Response);
                        if (result != null)
                        {
                            internalResponse.TransactionNo = result.id;
                            internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                            var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                            if (body != null)
                            {
                                internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                                return;
                            }
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.VoidOCT)
                    {
                        var result = JsonConvert.DeserializeObject<VoidCreditRes>(response.Response);
                        if (result != null)
                        {
                            internalResponse.TransactionNo = result.id;
                            internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                            var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                            if (body != null)
                            {
                                internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                                return;
                            }
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.VoidSale)
                    {
                        var result = JsonConvert.DeserializeObject<VoidPaymentRes>(response.Response);
                        if (result != null)
                        {
                            internalResponse.TransactionNo = result.id;
                            internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                            internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                            internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                            var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                            if (body != null)
                            {
                                internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                                return;
                            }
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.DecisionManager)
                    {
                        // A DMReq reply counts as success only with status "ACCEPTED". Otherwise
                        // its error message, if any, becomes Message. A reply with neither leaves
                        // only TransactionNo filled.
                        var result = JsonConvert.DeserializeObject<DMRes>(response.Response);
                        if (result != null)
                        {
                            internalResponse.TransactionNo = result.id;
                            if (!string.IsNullOrWhiteSpace(result.status) && result.status == "ACCEPTED")
                            {
                                internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                                internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                                var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                                if (body != null)
                                {
                                    internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                                    return;
                                }
                            }
                            else if (result.errorInformation != null && !string.IsNullOrWhiteSpace(result.errorInformation.message))
                            {
                                internalResponse.Message = result.errorInformation.message;
                                return;
                            }
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.TrasnactionSearch)
                    {
                        // A search reply has no single result. The model exposes a list of
                        // transaction summaries under _embedded, and the matching summary below
                        // supplies both the reference and the transaction number.
                        var result = JsonConvert.DeserializeObject<ValidateAuthenticationRes>(response.Response);
                        if (result?._embedded != null && result._embedded.transactionSummaries != null)
                        {
                            // The first summary whose application list holds an "ics_auth" entry
                            // with reason code "100" or "120" is taken as the found transaction.
                            // Example: summaries with reasons "200", then "100", select the second
                            // one. With no match nothing is set.
                            var body = result._embedded.transactionSummaries.FirstOrDefault(s => s.applicationInformation.applications.Any(d => d.name == "ics_auth" &&
                            (d.reasonCode == "100" || d.reasonCode == "120")));
                            if (body != null)
                            {
                                internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                                internalResponse.UniqueReferenceNumber = body.clientReferenceInformation?.code;
                                var defaultMsg = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                                if (defaultMsg != null)
                                {
                                    internalResponse.Message = defaultMsg.Code == 0 ? defaultMsg.Description : "Response code " + defaultMsg.Description;
                                }
                                internalResponse.TransactionNo = body.id;
                                return;
                            }
                        }
                    }
                    else if (response.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.VoidRefund)
                    {
                        var result = JsonConvert.DeserializeObject<VoidRefundRes>(response.Response);
                        if (result != null)
                        {
                            // A voided refund is accepted only when the reply status is exactly
                            // "VOIDED". Any other status leaves the internal response, including
                            // TransactionNo, unchanged.
                            if (result.status == "VOIDED")
                            {
                                internalResponse.TransactionNo = result.id;
                                internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;
                                internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                                internalResponse.UniqueReferenceNumber = result.clientReferenceInformation?.code;
                                var body = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == 0);
                                if (body != null)
                                {
                                    internalResponse.Message = body.Code == 0 ? body.Description : "Response code " + body.Description;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true unconditionally, so no terminal-to-merchant check is made for this gateway.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }
        /// <summary>
        /// Fills an SMS model only for a successful Sale. For any other outcome it returns an empty
        /// SMSModel, leaving IsSendSMS at its default.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            SMSModel sMSModel = new SMSModel();
            try
            {
                // PAN stays empty, so the SMS model never carries a card number from this adapter.
                string PAN = string.Empty;
                ExecuteTransactionRes response = inResponse;
                ExecuteTransactionReq request = inRequest;
                CyberSourceRes cyberSourceResponse = (CyberSourceRes)exResponse;
                // Both conditions are required: the internal ActionCode must equal the success
                // code and the gateway type must be Sale. An approved capture or refund produces
                // no SMS data.
                if (response.ActionCode == MiGSConstants.SuccessActionCode && cyberSourceResponse.CyberSourceTxnTypeId == CyberSourceConstants.TrasnactionType.Sale)
                {
                    string templateSMS = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.TransactionSMSTemplate, bankId);
                    bool sendSMS;
                    // A missing or non-boolean configuration value fails bool.TryParse and leaves
                    // sendSMS false, so sending is opt-in per bank.
                    bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SendSMSWithTransactionSale, bankId), out sendSMS);
                    sMSModel.IsSendSMS = sendSMS;
                    sMSModel.TransactionSMSTemplate = templateSMS;
                    sMSModel.toMobileNumber = request.MobileNo;
                    sMSModel.PAN = PAN;
                    sMSModel.Amount = request.AmountTrxn;
                    Common.DbPropertyLayer.Merchant merchant = TransactionMerchant;
                    if (merchant != null)
                    {
                        sMSModel.MerchantName = merchant.MerchantName;
                        sMSModel.MerchantID = merchant.MerchantId.ToString();
                    }
                    sMSModel.ReferenceNumber = response.TransactionNo;
                    sMSModel.CommunicationLogId = CommunicationLogId;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast of exResponse, is logged, and the partly
                // filled model is still returned instead of propagating the error.
                LogException(ex);
            }
            return sMSModel;
        }
        /// <summary>
        /// Builds the Sale request. It first derives the card number, wallet and POS flags and the
        /// merchant descriptor, then takes one of three card paths (web, wallet or terminal entry
        /// mode). It then adds either 3-D Secure data or POS entry-mode data, order and
        /// merchant-defined fields, and finally any aggregator block. Later steps depend on objects
        /// created by earlier ones, notably processingInformation.
        /// </summary>
        private ProcessPaymentReq GetProcessPaymentReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            bool isApplePay = !string.IsNullOrWhiteSpace(internalRequest.vpc_Wallet3DS) && internalRequest.vpc_Wallet3DS == Common.Constants.ThreeDSGatewayType.APPLEPAY.ToString();
            bool isMasterPass = !string.IsNullOrWhiteSpace(internalRequest.vpc_Wallet3DS) && internalRequest.vpc_Wallet3DS == Common.Constants.ThreeDSGatewayType.MASTERPASS.ToString();
            bool isMasterCard = internalRequest.PAN.IsMasterCard();

            string PAN = internalRequest.PAN;
            // When no PAN is given, it is read from Track 2 as the text before "=", with a leading
            // ";" removed. Example: ";1234567890123456=2512101" gives "1234567890123456". The
            // card-type check is repeated on that derived number.
            if (string.IsNullOrWhiteSpace(PAN) && !string.IsNullOrWhiteSpace(internalRequest.Track2Data))
            {
                PAN = internalRequest.Track2Data.Split('=')[0].TrimStart(';');
                isMasterCard = PAN.IsMasterCard();
            }
            ProcessPaymentReq request = new ProcessPaymentReq();
            // By default the sub-merchant id is the terminal id. The aggregator block at the end
            // replaces this whole object whenever AggregatorId is supplied.
            request.aggregatorInformation = new AggregatorInformation() { subMerchant = new SubMerchant() { id = TransactionTerminal.TerminalId.ToString("0") } };
            bool isdomesitc = false;

            string country = null;
            // Country is the ISO value of the cached country with the merchant's CountryId. It
            // stays null when CountryId is null or no cached country matches.
            if (TransactionMerchant.CountryId != null)
            {
                country = CacheManager.Instance.CountryList.FirstOrDefault(s => s.Id == TransactionMerchant.CountryId)?.Iso;
            }
            string state = null;
            if (TransactionMerchant.StateId != null)
            {
                // Unlike the country lookup, this uses First, so a StateId with no matching cached
                // state throws InvalidOperationException instead of leaving locality empty.
                state = CacheManager.Instance.StateList.First(s => s.Id == TransactionMerchant.StateId).Name;
            }
            // Descriptor fields are cut to fixed lengths: name to 22 characters, address to 29,
            // locality to 13. The contact phone is dropped entirely when longer than 13
            // characters. Example: a 30-character merchant name is sent as its first 22
            // characters.
            request.merchantInformation = new MerchantInformation()
            {
                merchantDescriptor = new MerchantDescriptor()
                {
                    name = TransactionMerchant.MerchantName.Length > 22 ? TransactionMerchant.MerchantName.Substring(0, 22) : TransactionMerchant.MerchantName,
                    address1 = TransactionMerchant.Address1.Length > 29 ? TransactionMerchant.Address1.Substring(0, 29) : TransactionMerchant.Address1,
                    contact = string.IsNullOrWhiteSpace(TransactionMerchant.ContactPersonPhone) || TransactionMerchant.ContactPersonPhone.Length > 13 ? null : TransactionMerchant.ContactPersonPhone,
                    country = country,
                    locality = string.IsNullOrWhiteSpace(state) ? null : ((state.Length > 13) ? state.Substring(0, 13) : state)
                },
                categoryCodeDomestic = (TransactionMerchant.CategoryCodeId ?? 0).ToString()
            };



            // deviceInformation is always created, even when empty, because the non-wallet web
            // path below may write the fingerprint session id into it.
            request.deviceInformation = new DeviceInformation();
            if (!string.IsNullOrWhiteSpace(internalRequest.EComIp))
            {
                request.deviceInformation.ipAddress = internalRequest.EComIp;
            }

            // The reference code comes from FillClientReferenceCode, which prefers the caller's
            // UniqueReferenceNumber and otherwise composes one from node and trace number.
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            // For a web request, or one without a POS entry mode, the POS flag depends only on the
            // terminal type being Pc or Kiosk; any other request counts as POS. Example: a web
            // request from a Kiosk terminal gives true, a web request from another terminal gives
            // false, and a non-web request with entry mode "051" gives true.
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;
            // Keyed POS entry is detected on the unpadded entry mode string. "012" qualifies,
            // while "051" does not. This flag later decides whether the PAN and expiry are sent
            // and whether the billing block carries only a postal code.
            var POSSpecialCase = isPOS && internalRequest.POSEntryMode?.StartsWith("01", StringComparison.Ordinal) == true;


            if (isPOS)
            {
                request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
            }

            // Web sales authorize and capture together unless the merchant is set to
            // IsAuthCaptureCyberSource, in which case only an authorization is requested.
            if (internalRequest.IsWebRequest)
            {
                request.processingInformation = new ProcessingInformation()
                {
                    capture = !TransactionMerchant.IsAuthCaptureCyberSource
                };
                // The commerce indicator is chosen in order. A wallet payment where IsMasterCard()
                // holds gets CommerceIndicatorspa. Otherwise a MASTERPASS payment with vpc_3DSECI
                // "5" gets CommerceIndicatorvbv. Everything else, including APPLEPAY with other
                // cards, gets CommerceIndicatorInternet.
                request.processingInformation.commerceIndicator = (isApplePay || isMasterPass) && isMasterCard ? CyberSourceConstants.CommerceIndicatorspa :
                                                                    isMasterPass && internalRequest.vpc_3DSECI == "5" ? CyberSourceConstants.CommerceIndicatorvbv :
                                                                    CyberSourceConstants.CommerceIndicatorInternet;
            }

            request.paymentInformation = new PaymentInformation();
            if (internalRequest.IsWebRequest)
            {
                // APPLEPAY expiry dates arrive as "MMyy" and all others as "yyMM". Example: "2512"
                // parsed as yyMM gives month "12" and year "2025". A failed parse leaves
                // DateTime.MinValue, so "01" and "0001" would be sent.
                DateTime.TryParseExact(internalRequest.DateExpiration, isApplePay ? "MMyy" : "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate_outer);
                if (isApplePay || isMasterPass)
                {
                    // This line relies on processingInformation having been created in the web
                    // block above. Both sit under IsWebRequest, so the object is present whenever
                    // this wallet branch runs.
                    request.processingInformation.paymentSolution = isApplePay ? "008" : "001";
                    // Wallet payments send the token as tokenizedCard instead of card, with the
                    // cryptogram taken from vpc_cavvAlgorithm and transactionType "1". No security
                    // code is included.
                    request.paymentInformation.tokenizedCard = new TokenizedCard()
                    {
                        number = internalRequest.PAN,
                        expirationMonth = expDate_outer.ToString("MM"),
                        expirationYear = expDate_outer.ToString("yyyy"),
                        cryptogram = internalRequest.vpc_cavvAlgorithm,
                        transactionType = "1"
                    };
                    // For wallet payments where IsMasterCard() holds, the UCAF collection
                    // indicator is fixed to "2" instead of being taken from the request.
                    if (isMasterCard)
                    {
                        request.consumerAuthenticationInformation = new ConsumerAuthenticationInformation()
                        {
                            ucafCollectionIndicator = "2",
                        };
                    }
                }
                else
                {
                    // The plain web card carries the number, CVV2 and a yyMM-parsed expiry. The
                    // fingerprint session id goes into the deviceInformation created earlier when
                    // one is supplied.
                    DateTime.TryParseExact(internalRequest.DateExpiration, "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate);
                    request.paymentInformation.card = new Card()
                    {
                        number = internalRequest.PAN,
                        securityCode = internalRequest.cvv2,
                        expirationMonth = expDate.ToString("MM"),
                        expirationYear = expDate.ToString("yyyy")
                    };
                    if (!string.IsNullOrWhiteSpace(internalRequest.FingerPrintReference))
                        request.deviceInformation.fingerprintSessionId = internalRequest.FingerPrintReference;
                }
            }
            else if (!string.IsNullOrWhiteSpace(PAN))
            {
                // For terminal payments the number is sent only for keyed entry; other entry modes
                // rely on track or chip data. The type is "001" when the PAN starts with "4" and
                // "002" for any other first digit.
                request.paymentInformation.card = new Card()
                {
                    number = POSSpecialCase ? PAN : null,
                    type = (PAN.Substring(0, 1) == "4" ? "001" : "002")
                };
                // Expiry is sent only for keyed entry with a non-blank date, parsed as yyMM. An
                // unparseable date yields month "01" and year "0001".
                if (POSSpecialCase && !string.IsNullOrWhiteSpace(internalRequest.DateExpiration))
                {
                    DateTime.TryParseExact(internalRequest.DateExpiration, "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate);
                    request.paymentInformation.card.expirationMonth = expDate.ToString("MM");
                    request.paymentInformation.card.expirationYear = expDate.ToString("yyyy");
                }
            }

            // The entry-mode block applies to non-web requests that carry a POS entry mode. Web
            // requests instead reach the 3-D Secure branch below when its conditions hold.
            if (
                !string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) &&
                !internalRequest.IsWebRequest
            )
            {
                string cardSequenceNumber = null;
                string transactionType = null;
                // The chip data is parsed as TLV. Tag 5F34 supplies the card sequence number, and
                // tag 9F6E supplies the value later sent as initiationChannel for contactless
                // payments.
                if (!string.IsNullOrWhiteSpace(internalRequest.ICCardSystemRelatedData))
                {
                    EMVInfoPlainWrapper emvInfo = new EMVInfoPlainWrapper();
                    emvInfo.LoadData(internalRequest.ICCardSystemRelatedData);
                    cardSequenceNumber = GetTagFromEMVInfo(emvInfo, "5F34");
                    transactionType = GetTagFromEMVInfo(emvInfo, "9F6E");
                    // Only a 9F6E value longer than 12 hex characters is reduced: the four hex
                    // digits at offset 8 are converted with HexToByteString. Shorter values are
                    // passed on unchanged.
                    if (!string.IsNullOrWhiteSpace(transactionType) && transactionType.Length > 12)
                        transactionType = HexConverter.HexToByteString(transactionType.Substring(8, 4));
                }
                string service_code = null;
                // The service code is read only for card numbers where IsMasterCard() holds. It is
                // the three characters after skipping the first four following "=" in Track 2.
                // Example: "1234567890123456=2512101000" gives "101". Track 2 with fewer
                // characters after "=" makes Substring throw.
                if (isMasterCard && !string.IsNullOrWhiteSpace(internalRequest.Track2Data))
                {
                    service_code = (internalRequest.Track2Data.Split('=')[1])?.Substring(4, 3);
                }

                // Kiosk terminals are the only ones flagged here, and the flag adds catLevel 6 in
                // every entry-mode case, plus the dedicated-hardware marker for cards where
                // IsMasterCard() holds.
                isdomesitc = TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk;

                // The transaction id concatenates node id, system trace number, current Unix time
                // and a six-digit zero-padded random number. Example: node "7", trace "123" and
                // random 42 give "7", "123", the time digits, then "000042".
                var uniqueReferenceNumber = string.Concat(
                    TransactionTerminal.NodeId, internalRequest.SystemTraceNr, SOLRANEXExtensions.ToUnixTime(DateTime.Now), new Random().Next(0, 1000000).ToString("D6")
                    );

                // The entry mode is left-padded to three digits and its first two select the case.
                // For example "51" becomes "051" and selects chip entry, while "801" selects
                // fallback. Any other prefix, such as "09", throws SOLRANEXSystemException.
                switch (internalRequest.POSEntryMode.PadLeft(3, '0').Substring(0, 2))
                {
                        #region keyedEntry
                    // Keyed entry rebuilds processingInformation with the retail indicator.
                    // Partial approval is disabled and the AVS and CVV results are set to be
                    // ignored.
                    case "01":
                        request.clientReferenceInformation.transactionId = uniqueReferenceNumber;
                        request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
                        request.processingInformation = new ProcessingInformation()
                        {
                            commerceIndicator = "retail",
                            capture = !TransactionMerchant.IsAuthCaptureCyberSource,
                            authorizationOptions = new AuthorizationOptions()
                            {
                                partialAuthIndicator = false,
                                ignoreAvsResult = true,
                                ignoreCvResult = true
                            }
                        };
                        request.pointOfSaleInformation = new PointOfSaleInformation()
                        {
                            entryMode = "keyed",
                            terminalCapability = 4,
                            serviceCode = service_code
                        };
                        // The CVV2 is added only when a card object exists and a value was
                        // entered; card exists here only when the PAN was known.
                        if (request.paymentInformation?.card != null && !string.IsNullOrWhiteSpace(internalRequest.cvv2))
                        {
                            request.paymentInformation.card.securityCode = internalRequest.cvv2;
                        }
                        // This Kiosk block repeats in every entry-mode case: catLevel 6 for all
                        // cards, and isDedicatedHardwareTerminal "1" only when IsMasterCard()
                        // holds.
                        if (isdomesitc)
                        {
                            if (isMasterCard)
                            {
                                request.pointOfSaleInformation.isDedicatedHardwareTerminal = "1";
                            }
                            request.pointOfSaleInformation.catLevel = 6;
                        }
                        break;
                    #endregion

                    #region chipEntry
                    // Chip entry sends the full Track 2, the raw chip data as EMV tags and the
                    // card sequence number from tag 5F34, with the entry mode set to "contact".
                    case "05":
                        request.clientReferenceInformation.transactionId = uniqueReferenceNumber;
                        request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
                        request.processingInformation = new ProcessingInformation()
                        {
                            commerceIndicator = "retail",
                            authorizationOptions = new AuthorizationOptions()
                            {
                                partialAuthIndicator = false
                            }
                        };
                        request.processingInformation.capture = !TransactionMerchant.IsAuthCaptureCyberSource;
                        // Track data is wrapped with start and end sentinels after stripping
                        // trailing "?" characters. Example: "1234=2512101" and "1234=2512101?"
                        // both become ";1234=2512101?". A null Track2Data throws here.
                        request.pointOfSaleInformation = new PointOfSaleInformation()
                        {
                            trackData = ";"+internalRequest.Track2Data.TrimEnd('?')+"?",
                            entryMode = "contact",
                            terminalCapability = 4,
                            emv = new Emv()
                            {
                                cardSequenceNumber = cardSequenceNumber,
                                tags = internalRequest.ICCardSystemRelatedData
                            },
                            serviceCode = service_code
                        };
                        // An online PIN is forwarded only when a PIN block is present. It is sent
                        // with encoding format "0" and the key serial number, and both values are
                        // passed on exactly as received.
                        if (!string.IsNullOrWhiteSpace(internalRequest.PinBlock))
                        {
                            request.pointOfSaleInformation.pinBlockEncodingFormat = "0";
                            request.pointOfSaleInformation.encryptedPin = internalRequest.PinBlock;
                            request.pointOfSaleInformation.encryptedKeySerialNumber = internalRequest.KeySerialNumber;
                        }
                        request.processingInformation.capture = !TransactionMerchant.IsAuthCaptureCyberSource;
                        if (isdomesitc)
                        {
                            if (isMasterCard)
                            {
                                request.pointOfSaleInformation.isDedicatedHardwareTerminal = "1";
                            }
                            request.pointOfSaleInformation.catLevel = 6;
                        }
                        break;
                    #endregion

                    #region contactlessEntry
                    // Contactless entry mirrors chip entry, with entry mode "contactless". It also
                    // adds the 9F6E-derived initiation channel for cards where IsMasterCard()
                    // holds.
                    case "07":
                        request.clientReferenceInformation.transactionId = uniqueReferenceNumber;
                        request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
                        request.processingInformation = new ProcessingInformation()
                        {
                            capture = !TransactionMerchant.IsAuthCaptureCyberSource,
                            commerceIndicator = "retail",
                            authorizationOptions = new AuthorizationOptions()
                            {
                                partialAuthIndicator = false
                            }
                        };
                        request.pointOfSaleInformation = new PointOfSaleInformation()
                        {
                            trackData = ";"+internalRequest.Track2Data.TrimEnd('?')+"?",
                            entryMode = "contactless",
                            terminalCapability = 4,
                            serviceCode = service_code,
                            emv = new Emv()
                            {
                                cardSequenceNumber = cardSequenceNumber,
                                tags = internalRequest.ICCardSystemRelatedData
                            }
                        };
                        if (!string.IsNullOrWhiteSpace(internalRequest.PinBlock))
                        {
                            request.pointOfSaleInformation.pinBlockEncodingFormat = "0";
                            request.pointOfSaleInformation.encryptedPin = internalRequest.PinBlock;
                            request.pointOfSaleInformation.encryptedKeySerialNumber = internalRequest.KeySerialNumber;
                        }
                        // paymentInformation was created earlier in this method, so the initiation
                        // channel is written whenever IsMasterCard() holds, even if it is null
                        // because no chip data was sent.
                        if (request.paymentInformation != null)
                            if (isMasterCard)
                            {
                                request.paymentInformation.initiationChannel = transactionType;
                            }
                        if (isdomesitc)
                        {
                            if (isMasterCard)
                            {
                                request.pointOfSaleInformation.isDedicatedHardwareTerminal = "1";
                            }
                            request.pointOfSaleInformation.catLevel = 6;
                        }
                        break;
                    #endregion

                    #region swipeEntry
                    // Swipe entry sends the track data with entry mode "swiped" and carries no EMV
                    // block.
                    case "02":
                        request.clientReferenceInformation.transactionId = uniqueReferenceNumber;
                        request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
                        request.processingInformation = new ProcessingInformation()
                        {
                            commerceIndicator = "retail",
                            capture = !TransactionMerchant.IsAuthCaptureCyberSource,
                            authorizationOptions = new AuthorizationOptions()
                            {
                                partialAuthIndicator = false
                            }
                        };
                        request.pointOfSaleInformation = new PointOfSaleInformation()
                        {
                            trackData = ";" + internalRequest.Track2Data.TrimEnd('?') + "?",
                            entryMode = "swiped",
                            terminalCapability = 4,
                            serviceCode = service_code
                        };
                        if (!string.IsNullOrWhiteSpace(internalRequest.PinBlock))
                        {
                            request.pointOfSaleInformation.pinBlockEncodingFormat = "0";
                            request.pointOfSaleInformation.encryptedPin = internalRequest.PinBlock;
                            request.pointOfSaleInformation.encryptedKeySerialNumber = internalRequest.KeySerialNumber;
                        }
                        if (isdomesitc)
                        {
                            if (isMasterCard)
                            {
                                request.pointOfSaleInformation.isDedicatedHardwareTerminal = "1";
                            }
                            request.pointOfSaleInformation.catLevel = 6;
                        }
                        break;
                    #endregion

                    #region chipFallBackEntry
                    // Chip fallback is sent as a swipe, with an EMV block that only marks fallback
                    // true and fallbackCondition 1. No chip tags are forwarded.
                    case "80":
                        request.clientReferenceInformation.transactionId = uniqueReferenceNumber;
                        request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
                        request.processingInformation = new ProcessingInformation()
                        {
                            commerceIndicator = "retail",
                            capture = !TransactionMerchant.IsAuthCaptureCyberSource,
                            authorizationOptions = new AuthorizationOptions()
                            {
                                partialAuthIndicator = false
                            }
                        };
                        request.pointOfSaleInformation = new PointOfSaleInformation()
                        {
                            trackData = ";" + internalRequest.Track2Data.TrimEnd('?') + "?",
                            entryMode = "swiped",
                            terminalCapability = 4,
                            serviceCode = service_code,
                            emv = new Emv()
                            {
                                fallback = true,
                                fallbackCondition = 1,
                            }
                        };
                        if (!string.IsNullOrWhiteSpace(internalRequest.PinBlock))
                        {
                            request.pointOfSaleInformation.pinBlockEncodingFormat = "0";
                            request.pointOfSaleInformation.encryptedPin = internalRequest.PinBlock;
                            request.pointOfSaleInformation.encryptedKeySerialNumber = internalRequest.KeySerialNumber;
                        }
                        if (isdomesitc)
                        {
                            if (isMasterCard)
                            {
                                request.pointOfSaleInformation.isDedicatedHardwareTerminal = "1";
                            }
                            request.pointOfSaleInformation.catLevel = 6;
                        }
                        break;
                        #endregion

                    // An unrecognised entry-mode prefix stops the conversion with an exception
                    // instead of sending a request without point-of-sale data.
                    default:
                        throw new SOLRANEXSystemException("Unkown POS Entry Mode " + internalRequest.POSEntryMode);
                }
            }
            else if (!isApplePay && !isMasterPass && MerchantChannel.Enforce3DSecure && internalRequest.IsWebRequest)
            {
                // The 3-D Secure block is built only for non-wallet web payments on channels with
                // Enforce3DSecure. Each field is copied only when the request supplies a non-blank
                // value.
                request.consumerAuthenticationInformation = new ConsumerAuthenticationInformation();
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_3DSenrolled))
                {
                    request.consumerAuthenticationInformation.veresEnrolled = internalRequest.vpc_3DSenrolled;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_3DSXID))
                {
                    request.consumerAuthenticationInformation.xid = internalRequest.vpc_3DSXID;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_3DSstatus))
                {
                    request.consumerAuthenticationInformation.paresStatus = internalRequest.vpc_3DSstatus;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_3DSucafAuthenticationData))
                {
                    request.consumerAuthenticationInformation.ucafAuthenticationData = internalRequest.vpc_3DSucafAuthenticationData;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_3DSECI))
                {
                    request.consumerAuthenticationInformation.eciRaw = internalRequest.vpc_3DSECI;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_3DScavv))
                {
                    request.consumerAuthenticationInformation.cavv = internalRequest.vpc_3DScavv;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_cavvAlgorithm))
                {
                    request.consumerAuthenticationInformation.cavvAlgorithm = internalRequest.vpc_cavvAlgorithm;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_indicator))
                {
                    // A supplied vpc_indicator overrides the commerce indicator chosen earlier and
                    // is also sent as the authentication indicator. This relies on
                    // processingInformation created by the web block.
                    request.processingInformation.commerceIndicator = request.consumerAuthenticationInformation.indicator = internalRequest.vpc_indicator;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_specificationVersion))
                {
                    request.consumerAuthenticationInformation.paSpecificationVersion = internalRequest.vpc_specificationVersion;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_ucafCollectionIndicator))
                {
                    // The UCAF collection indicator is passed through, with a fixed "2" used when
                    // isMasterPass holds.
                    request.consumerAuthenticationInformation.ucafCollectionIndicator = isMasterPass ? "2" : internalRequest.vpc_ucafCollectionIndicator;
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_directoryServerTransactionId))
                {
                    request.consumerAuthenticationInformation.directoryServerTransactionId = internalRequest.vpc_directoryServerTransactionId;
                }
            }
            string currencyTxn;
            // Currency resolution runs after the card sections and can throw for a non-numeric
            // currency code; see GetMerchantData.
            GetMerchantData(internalRequest, out currencyTxn);
            // The POS flags drive the billing block. Keyed POS sends only a default postal code,
            // other POS sales send no billing block, and non-POS sales send the full default
            // billing block.
            request.orderInformation = FillOrderInformation(internalRequest.email, totalAmount, currencyTxn, internalRequest.CardHolderName, isPOS, POSSpecialCase);
            request.merchantDefinedInformation = new List<MerchantDefinedInformation>();
            // The resource flag is compared case-insensitively with "true", so "True" or "TRUE"
            // select the first set of merchant-defined fields. Any other value, including blank,
            // selects the second set.
            if (Common.Constants.Resources.SOLRANEX_App_GlobalResources.IsIXNETRO.ToLower() == true.ToString().ToLower())
            {
                if (!string.IsNullOrWhiteSpace(internalRequest.SKU))
                {
                    request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                    {
                        key = Common.Constants.CyberSourceConstants.MerchantDefinedData8,
                        value = internalRequest.SKU
                    });
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.ProductType))
                {
                    request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                    {
                        key = Common.Constants.CyberSourceConstants.MerchantDefinedData9,
                        value = internalRequest.ProductType
                    });
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.ProductName))
                {
                    request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                    {
                        key = Common.Constants.CyberSourceConstants.MerchantDefinedData10,
                        value = internalRequest.ProductName
                    });
                }
                if (!string.IsNullOrWhiteSpace(internalRequest.CustomRegister))
                {
                    request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                    {
                        key = Common.Constants.CyberSourceConstants.MerchantDefinedData21,
                        value = internalRequest.CustomRegister
                    });
                }
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData2,
                    value = TransactionMerchant.MerchantName
                });
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData3,
                    value = TransactionMerchant.MerchantId.ToString()
                });
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData5,
                    value = "PURCHASE"
                });
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData11,
                    value = "WebChannel"
                });
                int eciValue;
                // The same ECI selection as the DMReq, stored under key 12 in this set. An
                // unparseable value adds nothing.
                if (int.TryParse((internalRequest.PAN.IsMasterCard() && !string.IsNullOrWhiteSpace(internalRequest.vpc_ucafCollectionIndicator)) ? internalRequest.vpc_ucafCollectionIndicator : internalRequest.vpc_3DSECI, out eciValue))
                {
                    request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                    {
                        key = Common.Constants.CyberSourceConstants.MerchantDefinedData12,
                        value = eciValue.ToString()
                    });
                }
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData14,
                    value = "Local"
                });
                // The merchant's cached country provides both the name (key 18) and the ISO code
                // (key 19). Both entries are added with null values when no country matches.
                Country country1 = CacheManager.Instance.CountryList.FirstOrDefault(s => s.Id == TransactionMerchant.CountryId);
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData18,
                    value = country1?.Name
                });
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData19,
                    value = country1?.Iso
                });
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData20,
                    value = (TransactionMerchant.CategoryCodeId ?? 0).ToString()
                });
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData22,
                    value = "No"
                });
            }
            else
            {
                // This set holds the merchant reference under key 18 when supplied, then keys 25
                // to 28 built as in ConvertToDCRequest, so the two requests carry matching fields.
                if (!string.IsNullOrWhiteSpace(internalRequest.MerchantReference))
                {
                    request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                    {
                        key = Common.Constants.CyberSourceConstants.MerchantDefinedData18,
                        value = internalRequest.MerchantReference
                    });
                }
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData25,
                    value = "BraroNia"
                });
                if (!string.IsNullOrWhiteSpace(TransactionMerchant.MerchantName))
                {
                    request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                    {
                        key = Common.Constants.CyberSourceConstants.MerchantDefinedData26,
                        value = TransactionMerchant.MerchantName
                    });
                }
                request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                {
                    key = Common.Constants.CyberSourceConstants.MerchantDefinedData27,
                    value = TransactionMerchant.MerchantId.ToString("0")
                });
                if (!string.IsNullOrWhiteSpace(internalRequest.vpc_3DSECI) || !string.IsNullOrWhiteSpace(internalRequest.vpc_ucafCollectionIndicator))
                {
                    int eciValue;
                    if (int.TryParse((internalRequest.PAN.IsMasterCard() && !string.IsNullOrWhiteSpace(internalRequest.vpc_ucafCollectionIndicator)) ? internalRequest.vpc_ucafCollectionIndicator : internalRequest.vpc_3DSECI, out eciValue))
                    {
                        request.merchantDefinedInformation.Add(new MerchantDefinedInformation()
                        {
                            key = Common.Constants.CyberSourceConstants.MerchantDefinedData28,
                            value = eciValue.ToString()
                        });
                    }
                }
            }
            // A non-blank AggregatorId replaces the default aggregator block. The sub-merchant id
            // becomes the merchant id instead of the terminal id, and it reuses the truncation
            // rules of the merchant descriptor.
            if (!string.IsNullOrWhiteSpace(internalRequest.AggregatorId))
            {
                request.aggregatorInformation = new AggregatorInformation()
                {
                    aggregatorId = internalRequest.AggregatorId,
                    name = "IXNETRO",
                    subMerchant = new SubMerchant()
                    {
                        address1 = TransactionMerchant.Address1.Length > 29 ? TransactionMerchant.Address1.Substring(0, 29) : TransactionMerchant.Address1,
                        administrativeArea = "",
                        id = TransactionMerchant.MerchantId.ToString("0"),
                        name = TransactionMerchant.MerchantName.Length > 22 ? TransactionMerchant.MerchantName.Substring(0, 22) : TransactionMerchant.MerchantName,
                        phoneNumber = string.IsNullOrWhiteSpace(TransactionMerchant.ContactPersonPhone) || TransactionMerchant.ContactPersonPhone.Length > 13 ? null : TransactionMerchant.ContactPersonPhone,
                        country = country
                    }
                };
            }
            return request;
        }
        /// <summary>
        /// Returns the caller's UniqueReferenceNumber when it is non-blank. Otherwise it builds
        /// "PS_{node}_{trace}", with "_{fingerprint}" appended when one exists. Example: node 3,
        /// trace "000045" and fingerprint "abc" give "PS_3_000045_abc".
        /// </summary>
        private string FillClientReferenceCode(ExecuteTransactionReq internalRequest)
        {
            return string.IsNullOrWhiteSpace(internalRequest.UniqueReferenceNumber) ?
                string.Format("PS_{0}_{1}", TransactionTerminal.NodeId, internalRequest.SystemTraceNr) + (string.IsNullOrWhiteSpace(internalRequest.FingerPrintReference) ? string.Empty : string.Format("_{0}", internalRequest.FingerPrintReference)) :
                internalRequest.UniqueReferenceNumber;
        }
        /// <summary>
        /// Builds a ProcessCreditReq. Web requests send the entered card with CVV2. Terminal
        /// requests send the PAN (taken from Track 2 if needed), its type and the expiry. Contact
        /// chip data is added only for non-web entry mode "05" when chip data exists.
        /// </summary>
        private ProcessCreditReq GetProcessCreditReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            ProcessCreditReq request = new ProcessCreditReq();
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            request.paymentInformation = new PaymentInformation();
            if (internalRequest.IsWebRequest)
            {
                DateTime.TryParseExact(internalRequest.DateExpiration, "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate);

                request.paymentInformation.card = new Card()
                {
                    number = internalRequest.PAN,
                    expirationMonth = expDate.ToString("MM"),
                    expirationYear = expDate.ToString("yyyy"),
                    securityCode = internalRequest.cvv2
                };
            }
            else
            {
                DateTime.TryParseExact(internalRequest.DateExpiration, "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate);
                string PAN = internalRequest.PAN;
                if (string.IsNullOrWhiteSpace(PAN) && !string.IsNullOrWhiteSpace(internalRequest.Track2Data))
                {
                    // The PAN must come from either field, because the next statement reads its
                    // first character, and a null or empty PAN throws there.
                    PAN = internalRequest.Track2Data.Split('=')[0].TrimStart(';');
                }
                request.paymentInformation.card = new Card()
                {
                    number = PAN,
                    type = (PAN.Substring(0, 1) == "4" ? "001" : "002"),
                    expirationMonth = expDate.ToString("MM"),
                    expirationYear = expDate.ToString("yyyy")
                };
            }
            string currencyTxn;
            GetMerchantData(internalRequest, out currencyTxn);
            // Here the entry mode is padded before the keyed-entry test, so "12" becomes "012" and
            // counts as keyed entry.
            var POSEntryMode = internalRequest?.POSEntryMode?.PadLeft(3, '0');
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;
            var POSSpecialCase = isPOS && POSEntryMode?.StartsWith("01", StringComparison.Ordinal) == true;

            if (isPOS)
            {
                request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
            }
            request.orderInformation = FillOrderInformation(internalRequest.email, totalAmount.ToString(), currencyTxn, internalRequest.CardHolderName, isPOS, POSSpecialCase);
            if (!string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) && !internalRequest.IsWebRequest && POSEntryMode.Substring(0, 2) == "05")
            {
                if (!string.IsNullOrWhiteSpace(internalRequest.ICCardSystemRelatedData))
                {
                    request.pointOfSaleInformation = new PointOfSaleInformation()
                    {
                        cardPresent = "Y",
                        emv = new Emv()
                        {
                            tags = internalRequest.ICCardSystemRelatedData,
                            cardSequenceNumber = internalRequest.CardSequenceNr
                        },
                        entryMode = "contact",
                        terminalCapability = 4
                    };
                }
            }
            return request;
        }
        /// <summary>
        /// The reversal carries only the client reference, an optional partner certification number
        /// for POS, and the amount. No currency or card data is sent.
        /// </summary>
        private ProcessAuthorizationReversalReq GetProcessAuthorizationReversalReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            ProcessAuthorizationReversalReq request = new ProcessAuthorizationReversalReq();
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;

            if (isPOS)
            {
                request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
            }
            request.reversalInformation = new ReversalInformation() { amountDetails = new AmountDetails() { totalAmount = totalAmount } };
            return request;
        }
        /// <summary>
        /// Capture sends the amount in the transaction currency. For POS chip sales (padded entry
        /// mode "05") with chip data, it repeats the EMV tags and adds catLevel 6 on Kiosk
        /// terminals.
        /// </summary>
        private CapturePaymentReq GetCapturePaymentReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            CapturePaymentReq request = new CapturePaymentReq();
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            string currencyTxn;
            GetMerchantData(internalRequest, out currencyTxn);
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;
            if (isPOS)
            {
                // This test pads POSEntryMode, so it requires an entry mode whenever chip data is
                // present on a POS request; a null mode would throw here.
                if (!string.IsNullOrWhiteSpace(internalRequest.ICCardSystemRelatedData) && internalRequest.POSEntryMode.PadLeft(3, '0').Substring(0, 2) == "05")
                {
                    request.pointOfSaleInformation = new PointOfSaleInformation() { emv = new Emv() { tags = internalRequest.ICCardSystemRelatedData } };
                    if (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk)
                    {
                        request.pointOfSaleInformation.catLevel = 6;
                    }
                }
            }
            if (isPOS)
            {
                request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
            }
            request.orderInformation = new OrderInformation() { amountDetails = new AmountDetails() { totalAmount = totalAmount, currency = currencyTxn } };
            return request;
        }
        /// <summary>
        /// Shared by Refund and OCT. It sends the amount and currency, and for POS requests also a
        /// new transaction id and the partner certification number.
        /// </summary>
        private RefundCaptureReq GetRefundCaptureReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            RefundCaptureReq request = new RefundCaptureReq();
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            string currencyTxn;
            GetMerchantData(internalRequest, out currencyTxn);
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;
            if (isPOS)
            {
                // The transaction id uses the same scheme as the Sale: node id, trace number, Unix
                // time and a six-digit random suffix.
                var uniqueReferenceNumber = string.Concat(
                    TransactionTerminal.NodeId, internalRequest.SystemTraceNr, SOLRANEXExtensions.ToUnixTime(DateTime.Now), new Random().Next(0, 1000000).ToString("D6")
                    );
                request.clientReferenceInformation.transactionId = uniqueReferenceNumber;
                request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
            }
            request.orderInformation = new OrderInformation() { amountDetails = new AmountDetails() { totalAmount = totalAmount, currency = currencyTxn } };
            return request;
        }
        /// <summary>
        /// Only POS void-sale requests carry the amount and currency, placed in
        /// reversalInformation. Non-POS voids send the reference code alone.
        /// </summary>
        private VoidPaymentReq GetVoidPaymentReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            VoidPaymentReq request = new VoidPaymentReq();
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            if (isPOS)
            {
                string currencyTxn;
                GetMerchantData(internalRequest, out currencyTxn);
                request.reversalInformation = new OrderInformation() { amountDetails = new AmountDetails() { totalAmount = totalAmount, currency = currencyTxn } };
                request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
            }
            return request;
        }
        /// <summary>
        /// VoidCapture, VoidRefund and VoidCredit requests all carry just the reference code, plus
        /// the partner certification number for POS. totalAmount is accepted but not placed in
        /// them.
        /// </summary>
        private VoidCaptureReq GetVoidCaptureReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            VoidCaptureReq request = new VoidCaptureReq();
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            if (isPOS)
            {
                request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
            }
            return request;
        }
        private VoidRefundReq GetVoidRefundReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            VoidRefundReq request = new VoidRefundReq();
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            if (isPOS)
            {
                request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
            }
            return request;
        }
        private VoidCreditReq GetVoidCreditReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            VoidCreditReq request = new VoidCreditReq();
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            if (isPOS)
            {
                request.clientReferenceInformation.partner = new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber };
            }
            return request;
        }
        /// <summary>
        /// Resolves the transaction currency's text value from the cached currency list by numeric
        /// id. The result is an empty string when no cached entry matches.
        /// </summary>
        private void GetMerchantData(ExecuteTransactionReq internalRequest, out string currencyTxn)
        {
            currencyTxn = string.Empty;
            // Convert.ToInt16 turns a null code into 0, which then usually matches nothing. A
            // non-numeric code throws FormatException, and a code above 32767 throws
            // OverflowException. Example: "123" looks up the entry with Id 123.
            short currencyCodeTrxn = Convert.ToInt16(internalRequest.CurrencyCodeTrxn);
            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (currency != null)
            {
                currencyTxn = currency.Describtion;
            }
        }

        /// <summary>
        /// Builds the amount and currency block, plus a billing block shaped by two flags. The
        /// postal-code-only flag wins over isNotSendBillTo. When neither is set, a full block of
        /// default values is sent with the cardholder's split name and email.
        /// </summary>
        private OrderInformation FillOrderInformation(string emailAddress, string totalAmount, string currencyTxn, string cardHolderName, bool isNotSendBillTo = false, bool isSendpostalCodeOnlyInBillTo = false)
        {
            string firstName = CyberSourceConstants.DefaultConsumerName;
            string lastName = CyberSourceConstants.DefaultConsumerName;
            if (!string.IsNullOrWhiteSpace(cardHolderName))
            {
                // Names with at least two words are split at the first space. Example: "A B C"
                // gives firstName "A" and lastName "B C". A single word or a blank name keeps the
                // default consumer name for both parts.
                var cardHolderNameSplit = cardHolderName.Trim().Split(' ');
                if (cardHolderNameSplit.Length >= 2)
                {
                    firstName = cardHolderNameSplit[0];
                    lastName = cardHolderName.Remove(0, firstName.Length + 1);
                }
            }


            OrderInformation orderInformation = new OrderInformation() { amountDetails = new AmountDetails() { totalAmount = totalAmount, currency = currencyTxn } };
            // With postal-code-only set, only the default postal code is sent. With
            // isNotSendBillTo set, billTo stays null. The 3-D Secure builders pass neither flag
            // and so always get the full block.
            if (isSendpostalCodeOnlyInBillTo)
            {
                orderInformation.billTo = new BillTo()
                {
                    postalCode = CyberSourceConstants.DefaultPostalCode
                };
            }
            else if (!isNotSendBillTo)
            {
                orderInformation.billTo = new BillTo()
                {
                    firstName = firstName,
                    lastName = lastName,
                    address1 = CyberSourceConstants.DefaultAddress1,
                    address2 = string.Empty,
                    locality = CyberSourceConstants.DefaultCity,
                    administrativeArea = CyberSourceConstants.DefaultState,
                    postalCode = CyberSourceConstants.DefaultPostalCode,
                    country = CyberSourceConstants.DefaultCountry,
                    email = !string.IsNullOrWhiteSpace(emailAddress) ? emailAddress : CyberSourceConstants.DefaultEmail,
                    phoneNumber = string.Empty
                };
            }
            return orderInformation;
        }

        /// <summary>
        /// Builds the enrollment check used for the Validate3DS type. It sends the web card
        /// details, full order information, "internet" transaction mode, the setup token as
        /// referenceId when present, and the merchant name truncated to 22 characters.
        /// </summary>
        private CheckEnrollmentReq GetCheckEnrollmentReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {

            CheckEnrollmentReq request = new CheckEnrollmentReq();
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            request.paymentInformation = new PaymentInformation();


            DateTime.TryParseExact(internalRequest.DateExpiration, "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate);

            request.paymentInformation.card = new Card()
            {
                number = internalRequest.PAN,
                securityCode = internalRequest.cvv2,
                expirationMonth = expDate.ToString("MM"),
                expirationYear = expDate.ToString("yyyy")
            };


            string currencyTxn;
            GetMerchantData(internalRequest, out currencyTxn);
            request.orderInformation = FillOrderInformation(internalRequest.email, totalAmount, currencyTxn, internalRequest.CardHolderName);
            request.consumerAuthenticationInformation = new ConsumerAuthenticationInformation() { transactionMode = "internet" };
            if (!string.IsNullOrWhiteSpace(internalRequest.Setup3DSToken))
            {
                request.consumerAuthenticationInformation.referenceId = internalRequest.Setup3DSToken;
            }
            request.merchantDescriptor = new MerchantDescriptor()
            {
                name = TransactionMerchant.MerchantName.Length > 22 ? TransactionMerchant.MerchantName.Substring(0, 22) : TransactionMerchant.MerchantName
            };
            return request;
        }
        /// <summary>
        /// Builds the authentication-validation request for ProceedPayment. It sends the same card
        /// and order data as the enrollment check, plus the authentication result appropriate to
        /// the host's protocol version.
        /// </summary>
        private ValidateAuthenticationReq GetValidateAuthenticationReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            ValidateAuthenticationReq request = new ValidateAuthenticationReq();
            request.clientReferenceInformation = new ClientReferenceInformation()
            {
                code = FillClientReferenceCode(internalRequest)
            };
            request.paymentInformation = new PaymentInformation();

            DateTime.TryParseExact(internalRequest.DateExpiration, "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate);

            request.paymentInformation.card = new Card()
            {
                number = internalRequest.PAN,
                securityCode = internalRequest.cvv2,
                expirationMonth = expDate.ToString("MM"),
                expirationYear = expDate.ToString("yyyy")
            };
            string currencyTxn;
            GetMerchantData(internalRequest, out currencyTxn);
            request.orderInformation = FillOrderInformation(internalRequest.email, totalAmount, currencyTxn, internalRequest.CardHolderName);
            request.consumerAuthenticationInformation = new ConsumerAuthenticationInformation();
            // The channel's account entry for the current host decides the protocol. Is3ds2 true
            // sends ThreeDSId as the authentication transaction id. A false value, or no matching
            // account, falls back to the signed PaRes when one is present.
            var is3ds2 = MerchantChannel.CyberSourceAccountId.FirstOrDefault(x => x.HostRefId == Host.HostRefId)?.Is3ds2;
            if (is3ds2 == true)
            {
                request.consumerAuthenticationInformation.authenticationTransactionId = internalRequest.ThreeDSId;
            }
            else if (!string.IsNullOrWhiteSpace(internalRequest.PaRes))
            {
                request.consumerAuthenticationInformation.signedPares = internalRequest.PaRes;
            }
            return request;
        }
        /// <summary>
        /// Searches by client reference code, using TransactionNo. A blank number produces the
        /// query "clientReferenceInformation.code:" with an empty value.
        /// </summary>
        private TransactionSearchReq GetTransactionSearchReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            TransactionSearchReq request = new TransactionSearchReq();
            request.query = string.Format("clientReferenceInformation.code:{0}", !string.IsNullOrWhiteSpace(internalRequest.TransactionNo) ? internalRequest.TransactionNo : string.Empty);
            // The date window runs from the start of the previous day and ends before the start of
            // the next day. In this range syntax the "[" bound is inclusive and the "}" bound is
            // exclusive.
            request.query = request.query + " AND submitTimeUtc:[NOW/DAY-1DAYS TO NOW/DAY+1DAY}";
            request.sort = "id:asc,submitTimeUtc:asc";
            return request;
        }
        /// <summary>
        /// A timeout void refers to the earlier attempt through TransactionNo as the transaction id
        /// and carries no amount. The partner certification number is sent only for POS requests.
        /// </summary>
        private TimeOutVoidReq GetTimeOutVoidReq(ExecuteTransactionReq internalRequest)
        {
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;

            TimeOutVoidReq request = new TimeOutVoidReq()
            {
                clientReferenceInformation = new ClientReferenceInformation()
                {
                    transactionId = internalRequest.TransactionNo,
                    partner = isPOS ? new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber } : null,
                    code = FillClientReferenceCode(internalRequest)
                }
            };


            return request;
        }
        /// <summary>
        /// A timeout reversal carries the same identifiers as the timeout void plus the reversal
        /// amount.
        /// </summary>
        private TimeOutReversalReq GetTimeOutReversalReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            bool isPOS = (string.IsNullOrWhiteSpace(internalRequest.POSEntryMode) || internalRequest.IsWebRequest) ? (TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Pc || TransactionTerminal.TerminalTypeId == (int)TerminalTypeId.Kiosk) : true;

            TimeOutReversalReq request = new TimeOutReversalReq()
            {
                clientReferenceInformation = new ClientReferenceInformation()
                {
                    transactionId = internalRequest.TransactionNo,
                    partner = isPOS ? new Partner() { thirdPartyCertificationNumber = this.ThirdPartyCertificationNumber } : null,
                    code = FillClientReferenceCode(internalRequest)
                },
                reversalInformation = new ReversalInformation() { amountDetails = new AmountDetails() { totalAmount = totalAmount } }
            };
            return request;
        }

        /// <summary>
        /// Builds the payer-authentication setup request from the card number, its type ("001" when
        /// the PAN starts with "4", else "002") and the yyMM expiry. A null or empty PAN throws
        /// when its first character is read.
        /// </summary>
        private SetupPayerAuthReq GetSetupPayerAuthReq(ExecuteTransactionReq internalRequest, string totalAmount)
        {
            DateTime.TryParseExact(internalRequest.DateExpiration, "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate);

            return new SetupPayerAuthReq()
            {
                clientReferenceInformation = new ClientReferenceInformation()
                {
                    transactionId = internalRequest.TransactionNo,
                    code = FillClientReferenceCode(internalRequest)
                },
                paymentInformation = new PaymentInformation()
                {
                    card = new Card()
                    {
                        type = (internalRequest.PAN.Substring(0, 1) == "4" ? "001" : "002"),
                        number = internalRequest.PAN,
                        expirationMonth = expDate.ToString("MM"),
                        expirationYear = expDate.ToString("yyyy")
                    }
                }
            };

        }

        /// <summary>
        /// Returns the value of the first parsed TLV entry whose tag text equals tagStr, compared
        /// case-sensitively. It returns null when the wrapper, its list or the tag is missing.
        /// </summary>
        private string GetTagFromEMVInfo(EMVInfoWrapper emvInfo, string tagStr)
        {
            string strValue = null;
            if (emvInfo != null)
            {
                if (emvInfo.ExtractedTLVList != null)
                {
                    var tlv = emvInfo.ExtractedTLVList.FirstOrDefault(s => s.TagStr == tagStr);
                    if (tlv != null)
                    {
                        strValue = tlv.Value;
                    }
                }
            }
            return strValue;
        }
    }
}
