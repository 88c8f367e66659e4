/*
 * Runs one mobile-wallet payment operation for a terminal. It validates the incoming request,
 * forwards it to the external PayMob service chosen by ServiceCode, maps the reply back into the
 * response object and logs the exchange. Validation is split between ValidateRequest and
 * BeforeExecute, and each step runs only while isRequestValid is still true, so the first failure
 * stops the chain and leaves its exception in validationEx. Validation failures are not thrown
 * where they occur: Execute reads isRequestValid and raises them then, so it relies on both
 * validation hooks having run first. The merchant and terminal found during validation are reused
 * when the communication log is built.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SOLRANEX.CubeManagement
{

    /// <summary>
    /// Generic over request and response message types constrained to the PayMob base messages, so
    /// every field read or written here comes from PayMobReq and PayMobRes.
    /// </summary>
    public class ExecutePayMob<T, R> : CubeOperationBase<T, R>
        where T : PayMobReq, new()
       where R : PayMobRes, new()
    {
        /// <summary>
        /// Id of the communication log row saved by Execute; the error path attaches the ticketed
        /// response to that row only when this id is positive.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// Starts false, so Execute rejects a request unless ValidateRequest set it true and every
        /// check in BeforeExecute left it true.
        /// </summary>
        private bool isRequestValid = false;
        /// <summary>
        /// Receives the merchant's bank id through the out parameter of
        /// ValidateTerminalWithMerchant; stays null when that check fails or never runs.
        /// </summary>
        private long? bankId = null;
        /// <summary>
        /// Last validation exception, passed to Execute as the inner exception of the
        /// InvalidRequest error.
        /// </summary>
        private Exception validationEx = null;
        /// <summary>
        /// Set by ValidateTerminalWithMerchant as soon as the lookup returns, so it can be non-null
        /// even when a later check in that method fails.
        /// </summary>
        private Common.DbPropertyLayer.Merchant merchant = null;
        /// <summary>
        /// Terminal found by id; like merchant, it is kept even when the terminal-merchant link or
        /// a later merchant check fails.
        /// </summary>
        private Common.DbPropertyLayer.Terminal terminal = null;

        /// <summary>
        /// Builds the log entry from the request's local transaction time and, when known, the
        /// terminal node id and merchant reference id. Both are null-checked because validation may
        /// have stopped before the lookups ran.
        /// </summary>
        public override Common.DbPropertyLayer.CommunicationLog FillCommunicationLogObj(T request)
        {
            Common.DbPropertyLayer.CommunicationLog communicationLog = new Common.DbPropertyLayer.CommunicationLog()
            {
                RequestDateTime = request.DateTimeLocalTrxn
            };

            communicationLog.TerminalNodeId = terminal == null ? new int?() : (int)terminal.NodeId;
            communicationLog.MerchantRefId = merchant == null ? new int?() : (int)merchant.MerchantRefId;
            return communicationLog;
        }

        /// <summary>
        /// Only the presence of required fields is checked here; the replay, hash and merchant
        /// checks wait for BeforeExecute.
        /// </summary>
        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            // Each later check is gated on the earlier one, so a missing field means no replay
            // lookup in the database.
            if (isRequestValid)
            {
                // A request with the same terminal id and local date-time string as one already
                // logged is treated as a replay.
                isRequestValid = ValidateRequestReplay(requestParameter.CardAcceptorTerminalID, requestParameter.DateTimeLocalTrxn);

                if (isRequestValid)
                {
                    // FillInternalRequest comes from the base class; the flag is tested again
                    // after it so the remaining checks stay behind the same gate.
                    FillInternalRequest(requestParameter);
                    if (isRequestValid)
                    {
                        // The same configuration flag makes SecureHash mandatory in
                        // ValidateRequiredFields; when it is off, the hash check is skipped
                        // entirely.
                        var isSecureHashEnabled = SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled);
                        if (isSecureHashEnabled)
                        {
                            isRequestValid = ValidateRequestSecureHash(requestParameter);
                        }
                        if (isRequestValid)
                        {
                            // Runs last, so the merchant and terminal lookups happen only for
                            // requests that passed every earlier check; it also stores bankId.
                            isRequestValid = ValidateTerminalWithMerchant(requestParameter, out bankId);
                        }
                    }
                }
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // Every validation failure surfaces here as one exception with the message
                // InvalidRequest, which the catch block below matches to choose the
                // terminal-validation error text.
                if (!isRequestValid)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }
                string action = string.Empty;
                PayMobRequestBase payMobExternalRequest = null;
                // Service codes 00 to 04 each pick a PayMob action and an outgoing request shape.
                // Any other code throws here and ends in the UnSuccessfulTransaction message,
                // since ValidateRequiredFields does not reject unknown codes.
                switch (requestParameter.ServiceCode)
                {
                    case ("00"):
                        action = PayMobActions.InquireLatest;
                        payMobExternalRequest = this.ComposeInquireLatestExternalReq(requestParameter);
                        break;
                    case ("01"):
                        action = PayMobActions.TransactionInquiry;
                        payMobExternalRequest = this.ComposeTransactionInquiryExternalReq(requestParameter);
                        break;
                    case ("02"):
                        action = PayMobActions.LatestOrderInquiry;
                        payMobExternalRequest = this.ComposeLatestOrderInquiryExternalReq(requestParameter);
                        break;
                    case ("03"):
                        action = PayMobActions.OrderInquiry;
                        payMobExternalRequest = this.ComposeOrderInquiryExternalReq(requestParameter);
                        break;
                    case ("04"):
                        action = PayMobActions.RequestToPay;
                        payMobExternalRequest = this.ComposeRequestToPayExternalReq(requestParameter);
                        break;
                    default:
                        throw new SOLRANEXSystemException(PayMobConstants.InvalidServiceCode);
                }

                // The outgoing request and the raw reply are both serialized into the base class's
                // properties before the reply is inspected, so they are available for logging even
                // if mapping later throws.
                this.ExternalRequest = JsonConvert.SerializeObject(payMobExternalRequest);
                var externalResponse = PayMobCommunicator.Instance.SendRequest(payMobExternalRequest, action);
                this.ExternalResponse = JsonConvert.SerializeObject(externalResponse);

                // A transport-level error carried on the RestSharp response is rethrown so the
                // catch block logs it; only a response without one is mapped.
                if (externalResponse.ErrorException == null)
                {
                    // The same code picks the matching parser; no default branch is needed because
                    // unknown codes already threw above.
                    switch (requestParameter.ServiceCode)
                    {
                        case ("00"):
                            this.ComposeInquireLatestInternalRes(externalResponse.Content, responseParameter);
                            break;
                        case ("01"):
                            this.ComposeTransactionInquiryInternalRes(externalResponse.Content, responseParameter);
                            break;
                        case ("02"):
                            this.ComposeLatestOrderInquiryInternalRes(externalResponse.Content, responseParameter);
                            break;
                        case ("03"):
                            this.ComposeOrderInquiryInternalRes(externalResponse.Content, responseParameter);
                            break;
                        case ("04"):
                            this.ComposeRequestToPayInternalRes(externalResponse.Content, responseParameter);
                            break;
                    }

                    // Any HTTP status other than 200 or 201 is reported as "404". For example, a
                    // 500 from the service still has its body mapped above but gets StatusCode
                    // "404".
                    if (externalResponse.StatusCode == HttpStatusCode.OK || externalResponse.StatusCode == HttpStatusCode.Created)
                    {
                        responseParameter.StatusCode = 200.ToString();
                    }
                    else
                    {
                        responseParameter.StatusCode = 404.ToString();
                    }
                }
                else
                {
                    throw externalResponse.ErrorException;
                }

                this.InternalResponse = JsonConvert.SerializeObject(responseParameter);

                // Logged only after the response is fully built, so the saved internal response
                // matches what the caller receives.
                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                string err = string.Empty;
                // Every failure, whether from validation or from the remote call, returns normally
                // with the SuccessWithWarning action code and an error message instead of
                // propagating.
                responseParameter.MWActionCode = Convert.ToString((int)SOLRANEXResult.SuccessWithWarning);
                // All validation failures arrive with this message and map to the
                // terminal-validation text; remote and mapping failures get the generic
                // unsuccessful-transaction text.
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    err = GetErrorMessage(ErrorMessagesEnum.MWTerminalValidationFailure);
                }
                else
                {
                    err = GetErrorMessage(ErrorMessagesEnum.UnSuccessfulTransaction);
                }

                responseParameter.MWMessage = err;
                this.InternalResponse = JsonConvert.SerializeObject(responseParameter);
                // The log is saved first so that its id can be tied to the exception log on the
                // next line.
                this.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                long errorLogId = LogManager.LogException(ex, currCommunicationLog);
                if (errorLogId > 0)
                {
                    // When the exception was logged, its id is formatted with ErrorTicketFormat
                    // and joined to the message with a colon. For example, id 57 gives the
                    // formatted ticket for 57, then ":", then the error text.
                    err = string.Concat(string.Format(MwServerConstants.ErrorTicketFormat, errorLogId), ":", err);
                    responseParameter.MWMessage = err;

                    // The saved communication log holds the response without the ticket, so the
                    // edited response is encrypted and logged against the same log id; this is
                    // skipped when the save produced no id.
                    if (currCommunicationLog > 0)
                    {
                        var internalResEdited = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(null, internalResEdited, null, null, 0, null, null, null, null, 0, null, currCommunicationLog);
                    }
                }
            }
        }

        /// <summary>
        /// Transaction inquiry is keyed only by ReferenceNumber, which ValidateRequiredFields
        /// demands for code 01.
        /// </summary>
        private PayMobRequestBase ComposeTransactionInquiryExternalReq(T requestParameter)
        {
            TransactionInquiryReq externalReq = new TransactionInquiryReq()
            {
                reference_number = requestParameter.ReferenceNumber,
            };

            return externalReq;
        }

        /// <summary>
        /// Latest-transaction inquiry needs only the merchant id, taken from CardAcceptorIDcode.
        /// </summary>
        private PayMobRequestBase ComposeInquireLatestExternalReq(T requestParameter)
        {
            InquireLatestReq externalReq = new InquireLatestReq()
            {
                merchant_id = requestParameter.CardAcceptorIDcode,
            };

            return externalReq;
        }

        /// <summary>
        /// Order inquiry is keyed by OrderId, which is required for code 03.
        /// </summary>
        private PayMobRequestBase ComposeOrderInquiryExternalReq(T requestParameter)
        {
            OrderInquiryReq externalReq = new OrderInquiryReq()
            {
                order_id = requestParameter.OrderId,
            };

            return externalReq;
        }

        /// <summary>
        /// Like the latest-transaction inquiry, this sends only the merchant id.
        /// </summary>
        private PayMobRequestBase ComposeLatestOrderInquiryExternalReq(T requestParameter)
        {
            LatestOrderInquiryReq externalReq = new LatestOrderInquiryReq()
            {
                merchant_id = requestParameter.CardAcceptorIDcode,
            };

            return externalReq;
        }

        /// <summary>
        /// AmountTrxn is converted to a whole number of cents, so a value Convert.ToInt64 cannot
        /// convert throws and Execute reports an unsuccessful transaction. The mobile number goes
        /// to wallet_notification, and OrderId is sent as the merchant's order id.
        /// </summary>
        private PayMobRequestBase ComposeRequestToPayExternalReq(T requestParameter)
        {
            RequestToPayReq externalReq = new RequestToPayReq()
            {
                amount_cents = Convert.ToInt64(requestParameter.AmountTrxn),
                currency = requestParameter.CurrencyCodeTrxn,
                merchant_id = requestParameter.CardAcceptorIDcode,
                merchant_order_id = requestParameter.OrderId,
                wallet_notification = requestParameter.MobileNo,
            };

            return externalReq;
        }

        /// <summary>
        /// Parses the service's JSON into the inquiry response type and copies its fields, turning
        /// numbers and flags into strings. A body that parses to null leaves responseParameter
        /// unchanged, and reference_number is copied into ReferenceNumber.
        /// </summary>
        private PayMobResponseBase ComposeInquireLatestInternalRes(string externalContent, R responseParameter)
        {
            InquireLatestRes inquireLatestRes = new InquireLatestRes();
            {
                inquireLatestRes = JsonConvert.DeserializeObject<InquireLatestRes>(externalContent);

                if (inquireLatestRes != null)
                {
                    responseParameter.id = Convert.ToString(inquireLatestRes.id);
                    responseParameter.amount_cents = Convert.ToString(inquireLatestRes.amount_cents);
                    responseParameter.success = Convert.ToString(inquireLatestRes.success);
                    responseParameter.created_at = inquireLatestRes.created_at;
                    responseParameter.currency = inquireLatestRes.currency;
                    responseParameter.is_void = Convert.ToString(inquireLatestRes.is_void);
                    responseParameter.is_refund = Convert.ToString(inquireLatestRes.is_refund);
                    responseParameter.refunded_amount_cents = Convert.ToString(inquireLatestRes.refunded_amount_cents);
                    responseParameter.order_id = Convert.ToString(inquireLatestRes.order_id);
                    responseParameter.profile_id = Convert.ToString(inquireLatestRes.profile_id);
                    responseParameter.ReferenceNumber = inquireLatestRes.reference_number;
                    responseParameter.wallet_notification = inquireLatestRes.wallet_notification;
                    responseParameter.approval_code = inquireLatestRes.approval_code;
                    responseParameter.message = inquireLatestRes.message;
                }
            }

            return inquireLatestRes;
        }

        /// <summary>
        /// Applies the same field mapping as the latest-transaction parser to a single-transaction
        /// inquiry reply.
        /// </summary>
        private PayMobResponseBase ComposeTransactionInquiryInternalRes(string externalContent, R responseParameter)
        {
            TransactionInquiryRes transactionInquiryRes = new TransactionInquiryRes();
            {
                transactionInquiryRes = JsonConvert.DeserializeObject<TransactionInquiryRes>(externalContent);

                if (transactionInquiryRes != null)
                {
                    responseParameter.id = Convert.ToString(transactionInquiryRes.id);
                    responseParameter.amount_cents = Convert.ToString(transactionInquiryRes.amount_cents);
                    responseParameter.success = Convert.ToString(transactionInquiryRes.success);
                    responseParameter.created_at = transactionInquiryRes.created_at;
                    responseParameter.currency = transactionInquiryRes.currency;
                    responseParameter.is_void = Convert.ToString(transactionInquiryRes.is_void);
                    responseParameter.is_refund = Convert.ToString(transactionInquiryRes.is_refund);
                    responseParameter.refunded_amount_cents = Convert.ToString(transactionInquiryRes.refunded_amount_cents);
                    responseParameter.order_id = Convert.ToString(transactionInquiryRes.order_id);
                    responseParameter.profile_id = Convert.ToString(transactionInquiryRes.profile_id);
                    responseParameter.ReferenceNumber = transactionInquiryRes.reference_number;
                    responseParameter.wallet_notification = transactionInquiryRes.wallet_notification;
                    responseParameter.approval_code = transactionInquiryRes.approval_code;
                    responseParameter.message = transactionInquiryRes.message;
                }
            }

            return transactionInquiryRes;
        }

        /// <summary>
        /// Order replies carry merchant_order_id and paid_amount_cents in place of the transaction
        /// flags, so success, is_void, is_refund and ReferenceNumber keep whatever values they had.
        /// </summary>
        private PayMobResponseBase ComposeOrderInquiryInternalRes(string externalContent, R responseParameter)
        {
            OrderInquiryRes orderInquiryRes = new OrderInquiryRes();
            {
                orderInquiryRes = JsonConvert.DeserializeObject<OrderInquiryRes>(externalContent);

                if (orderInquiryRes != null)
                {
                    responseParameter.id = Convert.ToString(orderInquiryRes.id);
                    responseParameter.amount_cents = Convert.ToString(orderInquiryRes.amount_cents);
                    responseParameter.created_at = orderInquiryRes.created_at;
                    responseParameter.currency = orderInquiryRes.currency;
                    responseParameter.wallet_notification = orderInquiryRes.wallet_notification;
                    responseParameter.merchant_order_id = orderInquiryRes.merchant_order_id;
                    responseParameter.paid_amount_cents = Convert.ToString(orderInquiryRes.paid_amount_cents);
                    responseParameter.message = orderInquiryRes.message;
                }
            }

            return orderInquiryRes;
        }

        /// <summary>
        /// Uses the same order-shaped mapping as order inquiry.
        /// </summary>
        private PayMobResponseBase ComposeLatestOrderInquiryInternalRes(string externalContent, R responseParameter)
        {
            LatestOrderInquiryRes latestOrderInquiryRes = new LatestOrderInquiryRes();
            {
                latestOrderInquiryRes = JsonConvert.DeserializeObject<LatestOrderInquiryRes>(externalContent);

                if (latestOrderInquiryRes != null)
                {
                    responseParameter.id = Convert.ToString(latestOrderInquiryRes.id);
                    responseParameter.amount_cents = Convert.ToString(latestOrderInquiryRes.amount_cents);
                    responseParameter.created_at = latestOrderInquiryRes.created_at;
                    responseParameter.currency = latestOrderInquiryRes.currency;
                    responseParameter.wallet_notification = latestOrderInquiryRes.wallet_notification;
                    responseParameter.merchant_order_id = latestOrderInquiryRes.merchant_order_id;
                    responseParameter.paid_amount_cents = Convert.ToString(latestOrderInquiryRes.paid_amount_cents);
                    responseParameter.message = latestOrderInquiryRes.message;
                }
            }

            return latestOrderInquiryRes;
        }

        /// <summary>
        /// A payment request reply is mapped with the order-shaped fields, not the transaction
        /// fields.
        /// </summary>
        private PayMobResponseBase ComposeRequestToPayInternalRes(string externalContent, R responseParameter)
        {
            RequestToPayRes requestToPayRes = new RequestToPayRes();
            {
                requestToPayRes = JsonConvert.DeserializeObject<RequestToPayRes>(externalContent);

                if (requestToPayRes != null)
                {
                    responseParameter.id = Convert.ToString(requestToPayRes.id);
                    responseParameter.amount_cents = Convert.ToString(requestToPayRes.amount_cents);
                    responseParameter.created_at = requestToPayRes.created_at;
                    responseParameter.currency = requestToPayRes.currency;
                    responseParameter.wallet_notification = requestToPayRes.wallet_notification;
                    responseParameter.merchant_order_id = requestToPayRes.merchant_order_id;
                    responseParameter.paid_amount_cents = Convert.ToString(requestToPayRes.paid_amount_cents);
                    responseParameter.message = requestToPayRes.message;
                }
            }

            return requestToPayRes;
        }

        /// <summary>
        /// Returns false instead of throwing. The exception is stored in validationEx and logged
        /// with communication log id 0, since no log row exists yet.
        /// </summary>
        private bool ValidateRequestReplay(string terminalId, string requestDateTime)
        {
            try
            {
                decimal _terminalId;
                // A terminal id that is not a valid number leaves _terminalId at 0, and the replay
                // check runs with 0.
                decimal.TryParse(terminalId, out _terminalId);
                bool isReplay = CommunicationLogDBHelper.CheckRequestReplay(_terminalId, requestDateTime);

                if (isReplay)
                {
                    // Thrown only so the catch below records it; the caller sees just false.
                    throw new SOLRANEXBusinessException(MwServerConstants.RequestAlreadyExecuted);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                validationEx = ex;

                LogManager.LogException(ex, 0);
            }

            return false;
        }

        /// <summary>
        /// Collects the name of every missing field before failing, so one error lists them all.
        /// For example, a missing terminal id and service code build ",A,B", which is trimmed to
        /// "A,B" for RequestFieldsRequiredError. On failure it records the exception and returns
        /// false.
        /// </summary>
        private bool ValidateRequiredFields(PayMobReq transaction)
        {
            try
            {
                string requiredFields = string.Empty;
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorIDcode))
                    requiredFields += "," + MwServerConstants.CardAcceptorIDcode;

                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorTerminalID))
                    requiredFields += "," + MwServerConstants.CardAcceptorTerminalID;

                if (string.IsNullOrWhiteSpace(transaction.DateTimeLocalTrxn))
                    requiredFields += "," + MwServerConstants.DateTimeLocalTrxn;

                if (string.IsNullOrWhiteSpace(transaction.ServiceCode))
                {
                    requiredFields += "," + MwServerConstants.ServiceCode;
                }
                else
                {
                    // Only codes 01 and 03 have extra required fields; every other code, including
                    // unknown ones, passes here.
                    if (transaction.ServiceCode == "01" && string.IsNullOrWhiteSpace(transaction.ReferenceNumber))
                    {
                        requiredFields += "," + MwServerConstants.ReferenceNumber;
                    }
                    else if (transaction.ServiceCode == "03" && string.IsNullOrWhiteSpace(transaction.OrderId))
                    {
                        requiredFields += "," + MwServerConstants.OrderId;
                    }
                }

                var isSecureHashEnabled = SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled);
                if (isSecureHashEnabled)
                {
                    if (string.IsNullOrWhiteSpace(transaction.SecureHash))
                    {
                        requiredFields += "," + MwServerConstants.SecureHash;
                    }
                }
                if (!string.IsNullOrWhiteSpace(requiredFields))
                {
                    // Removes the leading comma left by the "," prefix on each name.
                    requiredFields = requiredFields.Trim(',');
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, requiredFields));
                }

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                LogManager.LogException(ex, 0);
            }

            return false;
        }

        /// <summary>
        /// Hashes the terminal id, merchant id and local date-time with a key from
        /// MwServerConstants and compares the result with the client's SecureHash. Failures go to
        /// ListExceptionDetails rather than LogManager and are returned as false.
        /// </summary>
        private bool ValidateRequestSecureHash(PayMobReq transaction)
        {
            try
            {
                Dictionary<string, string> requestFields = new Dictionary<string, string>();
                requestFields.Add(MwServerConstants.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);
                requestFields.Add(MwServerConstants.CardAcceptorIDcode, transaction.CardAcceptorIDcode);
                requestFields.Add(MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);

                string strData = ComposeData(requestFields);

                string generatedSecureHash = string.Empty;
                try
                {
                    // A failure inside hash generation is recorded with its own details and
                    // replaced by a SecureHashError exception, so validationEx shows the hash
                    // error rather than the raw cause.
                    generatedSecureHash = SecureHash.GenerateSecureHash(strData, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // String inequality is ordinal and case-sensitive, so a hash that differs only in
                // letter case is rejected.
                if (transaction.SecureHash != generatedSecureHash)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                ListExceptionDetails.Add(new ExceptionDetails(ex));
            }

            return false;
        }

        /// <summary>
        /// Builds the string to hash: pairs sorted by key, null or whitespace values skipped,
        /// joined as key=value with '&amp;'. For example, B="2", A="1", C=" " gives "A=1&amp;B=2".
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
                return string.Empty;

            string dataToURL = string.Empty;

            // Sorting makes the result independent of the order in which fields were added.
            requestParameters = requestParameters.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value);

            foreach (var pair in requestParameters)
            {
                if (pair.Value != null && !string.IsNullOrWhiteSpace(pair.Value))
                    dataToURL = dataToURL + string.Format("{0}={1}&", pair.Key, pair.Value);
            }

            // Trim drops the '&' appended after the last pair; the result is "" when every value
            // is empty.
            return dataToURL.Trim('&');
        }

        /// <summary>
        /// Checks in order that the merchant exists, the terminal exists, the two are linked, the
        /// merchant has a bank and the merchant is PayMob-enabled. The first failing check ends the
        /// method with its exception in validationEx, and bankId is set only when all of them pass.
        /// </summary>
        private bool ValidateTerminalWithMerchant(PayMobReq transaction, out long? bankId)
        {
            bankId = null;

            try
            {
                // Convert.ToDecimal throws on a non-numeric id; the catch below handles it like
                // any other failure.
                var terminalId = Convert.ToDecimal(transaction.CardAcceptorTerminalID);
                var merchantNum = Convert.ToDecimal(transaction.CardAcceptorIDcode);

                merchant = MerchantDBHelper.GetMerchantByMerchantId(merchantNum, false);
                if (merchant == null)
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);

                terminal = TerminalDBHelper.GetTerminalByTerminalId(terminalId);
                if (terminal == null)
                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);

                // The link is looked up by the terminal's node id and the merchant's reference id,
                // not by the raw ids from the request.
                var terminalMerchant = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(terminal.NodeId, merchant.MerchantRefId);

                if (terminalMerchant == null)
                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);

                if (merchant.BankId == null)
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidMerchantBank);

                if (!merchant.IsPayMobEnabled)
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotPM);

                bankId = merchant.BankId;
                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                ListExceptionDetails.Add(new ExceptionDetails(ex));
            }

            return false;
        }
    }
}
