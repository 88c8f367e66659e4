/*
 * Handles an invoice payments search for one terminal of one merchant by checking the request,
 * sending a paged query to the invoice cloud service, and mapping its results into the response.
 * ValidateRequest checks required fields and sets isRequestValid. BeforeExecute then optionally
 * checks the secure hash and looks up the merchant, the terminal and their link, storing them in
 * fields that FillCommunicationLogObj reads. Execute relies on that flag, sets the thread culture
 * from the request language, builds the external request, and converts the reply into display
 * strings. Success and failure both save a communication log, and failures also set an error
 * action code and message.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Common.Message.IntegrationMessages.Invoice;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SOLRANEX.CubeManagement.Invoice
{
    public class InvoicePaymentsSearch<T, R> : CubeOperationBase<T, R> where T : InvoicePaymentsSearchReq, new() where R : InvoicePaymentsSearchRes, new()
    {
        /// <summary>
        /// Id of the communication log saved by Execute; the catch block passes it to exception
        /// logging and to the encrypted response log.
        /// </summary>
        private long currCommunicationLog = 0;
        /// <summary>
        /// Starts false, so Execute rejects the request unless ValidateRequest set it true and the
        /// secure-hash check did not clear it.
        /// </summary>
        private bool isRequestValid = false;
        private long? bankId = null;
        /// <summary>
        /// Holds the validation failure; Execute attaches it as the inner exception of the
        /// invalid-request error.
        /// </summary>
        private Exception validationEx = null;

        /// <summary>
        /// Filled by ValidateTerminalWithMerchant and left null when validation fails before that
        /// lookup runs.
        /// </summary>
        private Merchant requestMerchant = null;
        private Terminal requestTerminal = null;

        /// <summary>
        /// Merchant and terminal ids are set only when the lookups in ValidateTerminalWithMerchant
        /// found them, otherwise they are logged as null; the request time comes straight from the
        /// request.
        /// </summary>
        public override Common.DbPropertyLayer.CommunicationLog FillCommunicationLogObj(T request)
        {
            return new Common.DbPropertyLayer.CommunicationLog()
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                MerchantRefId = requestMerchant != null ? (int?)requestMerchant.MerchantRefId : null,
                TerminalNodeId = requestTerminal != null ? (int?)requestTerminal.NodeId : null
            };
        }

        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Parses both ids as decimals, so a non-numeric id raises a conversion error. It then
        /// requires the merchant, the terminal, and a terminal-merchant link keyed by the
        /// terminal's node id and the merchant's reference id, and each missing one raises its own
        /// business exception.
        /// </summary>
        private void ValidateTerminalWithMerchant(T request)
        {
            decimal trmId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            decimal mrchtId = Convert.ToDecimal(request.CardAcceptorIDcode);

            this.requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(mrchtId, false);
            if (this.requestMerchant == null)
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);

            this.requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(trmId);
            if (this.requestTerminal == null)
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);

            TerminalMerchant requestTerminalMerchant = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(this.requestTerminal.NodeId, this.requestMerchant.MerchantRefId);
            if (requestTerminalMerchant == null)
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
        }

        /// <summary>
        /// The hash and link checks run only while the request is still valid, so a missing field
        /// skips both and a hash mismatch skips the link check. Exceptions from the link check are
        /// not caught here.
        /// </summary>
        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            if (isRequestValid)
            {
                FillInternalRequest(requestParameter);
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                {
                    isRequestValid = ValidateRequestSecureHash(requestParameter);
                }
            }
            if (isRequestValid)
            {
                ValidateTerminalWithMerchant(requestParameter);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // Every validation failure surfaces here under the InvalidRequest message, with
                // the stored cause kept as the inner exception, so the catch block reports the
                // invalid-request text.
                if (!isRequestValid)
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);

                // determine language
                string strLang = ((InvoicePaymentsSearchReq)requestParameter).RequestLanguage;
                // Only an exact, case-sensitive match of the fa name selects fa; an empty, missing
                // or other value falls back to en.
                if (string.IsNullOrWhiteSpace(strLang) || strLang != CUBELang.fa.ToString())
                    this.RequestLanguage = CUBELang.en;
                else
                    this.RequestLanguage = CUBELang.fa;
                // Set before the mapping below, because the '/' separators and the calendar used
                // by the paid-date format follow the thread culture.
                Thread.CurrentThread.CurrentCulture = base.GetCulture(RequestLanguage);

                // A missing merchant here yields the biller merchant error rather than a
                // validation error.
                var merchant = MerchantDBHelper.GetMerchantByMerchantId(Convert.ToDecimal(((InvoicePaymentsSearchReq)requestParameter).CardAcceptorIDcode), false);
                if (merchant == null)
                {
                    throw new SOLRANEXBusinessException(InvoiceCloudCommunicatorErrorsConstants.InvalidFetchBillerMerchantId);
                }

                // Zero becomes one so the page division below has a nonzero divisor; for example
                // DisplayLength 0 gives a page size of 1.
                if (((InvoicePaymentsSearchReq)requestParameter).DisplayLength <= 0)
                {
                    requestParameter.DisplayLength += 1;
                }

                // The page number comes from the row offset: DisplayStart 20 with DisplayLength 10
                // gives CurrentPage 20 / 10 + 1 = 3 and PageSize 10.
                InvoicePaymentsSearchExReq request = new InvoicePaymentsSearchExReq()
                {
                    MerchantId = Convert.ToInt64(((InvoicePaymentsSearchReq)requestParameter).CardAcceptorIDcode),
                    TerminalId = Convert.ToInt64(((InvoicePaymentsSearchReq)requestParameter).CardAcceptorTerminalID),
                    AccountName = ((InvoicePaymentsSearchReq)requestParameter).AccountName,
                    AccountNumber = ((InvoicePaymentsSearchReq)requestParameter).AccountNumber,
                    DateFrom = ((InvoicePaymentsSearchReq)requestParameter).DateFrom,
                    DateTo = ((InvoicePaymentsSearchReq)requestParameter).DateTo,
                    CurrentPage = ((InvoicePaymentsSearchReq)requestParameter).DisplayStart / ((InvoicePaymentsSearchReq)requestParameter).DisplayLength + 1,
                    PageSize = ((InvoicePaymentsSearchReq)requestParameter).DisplayLength
                };

                // Serialized before sending, so the outgoing JSON is recorded even if the call
                // below throws.
                this.ExternalRequest = JsonConvert.SerializeObject(request);
                InvoicePaymentsSearchExRes extRes = InvoiceCloudCommunicator.Instance.SendRequest<InvoicePaymentsSearchExRes>(request, InvoiceCloudCommunicatorServices.InvoicePaymentsSearch, this.RequestLanguage, true);
                this.ExternalResponse = JsonConvert.SerializeObject(extRes);

                // An unsuccessful reply becomes a business exception carrying the service message,
                // which the catch block passes on unchanged. A non-empty list is mapped with null
                // strings turned into empty ones and the payment method shown by its enum name,
                // while a null or empty list gives no transactions and a count of 0.
                if (!extRes.Success)
                {
                    throw new SOLRANEXBusinessException(extRes.Message);
                }
                else if (extRes.InvoicePaymentsSearchList != null && extRes.InvoicePaymentsSearchList.Any())
                {
                    ((InvoicePaymentsSearchRes)responseParameter).Transactions = extRes.InvoicePaymentsSearchList.ConvertAll(i => new InvoicePaymentsSearchModel()
                    {
                        PaidDate = i.PaidDate.ToString("yyyy/MM/dd"),
                        Amount = i.Amount.ToString(),
                        SysRefNum = i.SystemReferenceNumber != null ? i.SystemReferenceNumber : string.Empty,
                        NetRefNum = i.NetworkReferenceNumber != null ? i.NetworkReferenceNumber : string.Empty,
                        PaymentMethod = ((InvoicePaymentMethod)i.PaymentMethod).ToString(),
                        Currency = i.Currency.ToString(),
                        InvoiceNo = i.InvoiceNumber.ToString(),
                        ExtraInfo = i.ExtraInformation != null ? i.ExtraInformation : string.Empty,
                        AccountName = i.AccountName != null ? i.AccountName : string.Empty,
                        AccountNumber = i.AccountNumber != null ? i.AccountNumber : string.Empty
                    });
                    ((InvoicePaymentsSearchRes)responseParameter).TotalCount = extRes.TotalCount.ToString();
                }
                else
                {
                    ((InvoicePaymentsSearchRes)responseParameter).Transactions = new List<InvoicePaymentsSearchModel>();
                    ((InvoicePaymentsSearchRes)responseParameter).TotalCount = (0).ToString();
                }

                // On success, the response is serialized and the log saved only after the mapping
                // is complete.
                this.InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                // The reason depends on the error: the exact InvalidRequest message maps to the
                // invalid-request text and anything else to the internal-error text, and a
                // business exception replaces either with its own message.
                string reason = string.Empty;
                ((InvoicePaymentsSearchRes)responseParameter).MWActionCode = Convert.ToString((int)MwMessageActionCodeEnum.ErrorMessage);

                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    reason = GetErrorMessage(ErrorMessagesEnum.InvalidRequest);
                }
                else
                {
                    reason = GetErrorMessage(ErrorMessagesEnum.InternalError);
                }
                if (ex is SOLRANEXBusinessException)
                {
                    reason = ex.Message;
                }
                ((InvoicePaymentsSearchRes)responseParameter).MWMessage = reason;
                this.InternalResponse = JsonConvert.SerializeObject(responseParameter);
                // The communication log is saved before the exception is logged, so its id can be
                // attached to the exception entry.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

                long ticket = LogManager.LogException(ex, this.currCommunicationLog);
                // Only a non-business error with a positive ticket gets the ticket prefixed to the
                // message. The response is then logged again, encrypted, against the saved
                // communication log when one exists.
                if (ticket > 0 && !(ex is SOLRANEXBusinessException))
                {
                    reason = string.Format(MwServerConstants.ErrorTicketFormat, ticket) + ":" + reason;
                    ((InvoicePaymentsSearchRes)responseParameter).MWMessage = reason;

                    if (currCommunicationLog > 0)
                    {
                        string encryptedResponse = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(
                            null,
                            encryptedResponse,
                            null,
                            null,
                            communicationLogId: currCommunicationLog);
                    }
                }
            }
        }

        /// <summary>
        /// Collects every missing field rather than stopping at the first, and requires the secure
        /// hash only when hashing is enabled. Any failure is stored in validationEx and logged, and
        /// the method returns false instead of letting it propagate.
        /// </summary>
        private bool ValidateRequiredFields(T transaction)
        {
            try
            {
                string missingFields = string.Empty;

                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorIDcode))
                {
                    missingFields += "," + MwServerConstants.CardAcceptorIDcode;
                }

                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorTerminalID))
                {
                    missingFields += "," + MwServerConstants.CardAcceptorTerminalID;
                }

                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(transaction.SecureHash))
                {
                    missingFields += "," + MwServerConstants.SecureHash;
                }

                if (!string.IsNullOrWhiteSpace(missingFields))
                {
                    // Each name is added with a leading comma, so trimming turns ',A,B' into
                    // 'A,B'.
                    missingFields = missingFields.Trim(',');
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, missingFields));
                }

                return true;
            }
            catch (Exception ex)
            {
                this.validationEx = ex;
                LogManager.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the hash from the terminal id, merchant id and local transaction time and
        /// compares it with the one sent. A hashing error or a mismatch is stored in validationEx
        /// and ListExceptionDetails, and the method returns false.
        /// </summary>
        private bool ValidateRequestSecureHash(T transaction)
        {
            try
            {
                Dictionary<string, string> objParameters = new Dictionary<string, string>();
                objParameters.Add(MwServerConstants.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);
                objParameters.Add(MwServerConstants.CardAcceptorIDcode, transaction.CardAcceptorIDcode);
                objParameters.Add(MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);

                string composedData = ComposeData(objParameters);

                string generatedSecureHash = string.Empty;
                try
                {
                    generatedSecureHash = SecureHash.GenerateSecureHash(composedData, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    this.ListExceptionDetails.Add(new ExceptionDetails(ex, null));
                    // The hashing error is replaced by the generic secure-hash error, and the
                    // original is kept in the details list.
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // An exact, case-sensitive string comparison.
                if (transaction.SecureHash != generatedSecureHash)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.validationEx = ex;
                this.ListExceptionDetails.Add(new ExceptionDetails(ex, null));
            }

            return false;
        }

        /// <summary>
        /// Builds key=value pairs joined by '&amp;' in key order and skips null or blank values; a
        /// null dictionary yields an empty string. For example A='1', B='' and C='3' give
        /// 'A=1&amp;C=3'.
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
                return string.Empty;

            string composedData = string.Empty;

            // Sorting by key makes the composed text independent of insertion order, so the same
            // fields always produce the same input to the hash.
            requestParameters = requestParameters.OrderBy(pair => pair.Key).ToDictionary(k => k.Key, v => v.Value);

            foreach (var param in requestParameters)
            {
                if (param.Value != null && !string.IsNullOrWhiteSpace(param.Value))
                {
                    composedData += string.Format("{0}={1}&", param.Key, param.Value);
                }
            }

            // Removes the '&' left after the last pair.
            return composedData.Trim('&');
        }
    }
}
