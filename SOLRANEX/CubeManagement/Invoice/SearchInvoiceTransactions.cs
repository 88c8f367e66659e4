/*
 * Searches invoice-cloud invoices for a merchant terminal by date range, invoice number or mobile,
 * and returns them as a page of transaction records with paging details. ValidateRequest records
 * the required-field result in isRequestValid. Execute then adds secure-hash and pagination
 * checks, confirms the terminal belongs to the merchant, and only then queries the host. Each
 * returned invoice is mapped to a TransactionDom, and the host's paging figures are copied into
 * the response. Any exception becomes a Failure action code with a message, and the communication
 * log is saved on both outcomes.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Common.Message.IntegrationMessages.Invoice;
using Common.Message.IntegrationMessages.PWMS;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SOLRANEX.CubeManagement.Invoice
{
    /// <summary>
    /// Concrete form bound to the standard search request and response message types.
    /// </summary>
    public class SearchInvoiceTransactions : SearchInvoiceTransactions<SearchInvoiceTransactionsReq, SearchInvoiceTransactionsRes>
    {
    }

    public partial class SearchInvoiceTransactions<T, R> : CubeOperationBase<T, R>
        where T : SearchInvoiceTransactionsReq, new()
        where R : SearchInvoiceTransactionsRes, new()
    {
        /// <summary>
        /// Filled by SaveCommunicationLogsAndExceptionLogs through its out parameter; the error
        /// path re-sends the ticketed response only when this id is greater than 0.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// Defaults to false, so Execute rejects the request unless ValidateRequest set it to true.
        /// </summary>
        private bool isRequestValid;
        private long? bankId;
        /// <summary>
        /// Cause left by the failing validator, attached by Execute as the inner exception of the
        /// InvalidRequest error.
        /// </summary>
        private Exception validationEx;

        /// <summary>
        /// Only the request time is logged; the merchant and terminal are looked up into locals, so
        /// they are not available to the log.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog commLogObj = new CommunicationLog
            {
                RequestDateTime = request.DateTimeLocalTrxn
            };

            return commLogObj;
        }

        protected override void ValidateRequest(T requestParameter)
        {
            // validate required request fields
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Throws business exceptions instead of returning a flag, so the specific reason is sent
        /// back as the response message.
        /// </summary>
        private void ValidateTerminalWithMerchant(T request)
        {
            // Blank ids were rejected earlier, but non-numeric text still throws a FormatException
            // here and ends in the generic error message.
            decimal requestedTerminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            decimal requestedMerchantId = Convert.ToDecimal(request.CardAcceptorIDcode);

            //check merchant exists
            Merchant requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(requestedMerchantId, false);
            if (requestMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }

            Terminal requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(requestedTerminalId);
            if (requestTerminal == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
            }

            //check terminal-merchant exists
            if (TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId) == null)
            {
                //terminal doesn't belong to merchant
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
            }
        }

        /// <summary>
        /// Gates run in order: required fields, then the secure hash when enabled, then
        /// ValidatePagination, combined with &amp;&amp; so pagination is not checked once an
        /// earlier step failed, and finally the merchant and terminal lookup.
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                if (isRequestValid)
                {
                    //fill common request fields
                    FillInternalRequest(requestParameter);

                    //validate secure hashvalue
                    if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                    {
                        // Overwrites the required-field result; on a mismatch or hashing error it
                        // returns false with the cause stored in validationEx.
                        isRequestValid = ValidateRequestSecureHash(requestParameter);
                    }

                    //validate pagination
                    isRequestValid = isRequestValid && ValidatePagination();
                }

                //validate terminal with merchant
                if (isRequestValid)
                {
                    ValidateTerminalWithMerchant(requestParameter);
                }

                if (!isRequestValid)
                {
                    // The InvalidRequest message is what the catch block matches to return the
                    // localized invalid-request text.
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }

                // Only an exact, case-sensitive "AR" selects Arabic; any other or blank value
                // selects English.
                if (!string.IsNullOrWhiteSpace(requestParameter.RequestLanguage) && requestParameter.RequestLanguage == CUBELang.AR.ToString())
                {
                    RequestLanguage = CUBELang.AR;
                }
                else
                {
                    RequestLanguage = CUBELang.EN;
                }
                // Set before the host call so culture-sensitive formatting on this thread follows
                // the request language.
                Thread.CurrentThread.CurrentCulture = GetCulture(RequestLanguage);

                #region create request

                // Request strings are converted for the host. Convert.ToDateTime and
                // Convert.ToInt32 turn a null value into DateTime.MinValue or 0, and they throw
                // FormatException on unparsable text, which ends in the generic error message.
                SearchInvoiceReq searchInvoiceReq = new SearchInvoiceReq
                {
                    MerchantId = requestParameter.CardAcceptorIDcode,
                    TerminalId = requestParameter.CardAcceptorTerminalID,
                    FromDate = Convert.ToDateTime(requestParameter.FromDate),
                    ToDate = Convert.ToDateTime(requestParameter.ToDate),
                    NumberOfDays = 60,
                    InvoiceNo = requestParameter.InvoiceNo,
                    Status = null,
                    Page = Convert.ToInt32(requestParameter.Page),
                    PageSize = Convert.ToInt32(requestParameter.PageSize),
                    UseMobile = requestParameter.UseMobile,
                    Mobile = requestParameter.MobileNumber
                };

                #region communication-log

                // JSON of the outgoing search request, kept for the communication log.
                ExternalRequest = JsonConvert.SerializeObject(searchInvoiceReq);

                #endregion communication-log

                // The host reply is used directly; unlike GetLastInvoice, no Success flag is
                // checked before the invoices are read.
                SearchInvoiceRes searchInvoiceRes = InvoiceCloudCommunicator.Instance.SendRequest<SearchInvoiceRes>(searchInvoiceReq, InvoiceCloudCommunicatorServices.SearchInvoice, RequestLanguage, true);

                #region communication-log

                ExternalResponse = JsonConvert.SerializeObject(searchInvoiceRes);

                #endregion communication-log

                // Starts empty so the response always carries a list, even when nothing is mapped
                // below.
                List<TransactionDom> transactionList = new List<TransactionDom>();
                TransactionDom transaction;
                if (searchInvoiceReq.UseMobile)
                { }
                else {
                    // Each invoice becomes one transaction; a null Invoices list throws here and
                    // is reported with the generic error text.
                    foreach (var item in searchInvoiceRes.Invoices)
                    {
                        // Merchant and terminal ids are echoed from the request into both id
                        // pairs, and the host txnid fills both trace fields. Amount is multiplied
                        // by 100 and truncated to long minor units, e.g. 25.507 becomes 2550.7 and
                        // then "2550".
                        transaction = new TransactionDom
                        {
                            CarPlateNumber = "--",
                            CardAcceptorIDcode = requestParameter.CardAcceptorIDcode,
                            CardAcceptorTerminalID = requestParameter.CardAcceptorTerminalID,
                            DateTimeLocalTrxn = Convert.ToDateTime(item.InsertDate),
                            MerchantId = requestParameter.CardAcceptorIDcode,
                            TerminalId = requestParameter.CardAcceptorTerminalID,
                            Amount = ((long)(item.Amount * 100)).ToString(),
                            InvoiceNo = item.InvoiceNo,
                            SystemTraceNo = item.txnid.ToString(),
                            DirectTrxref = item.txnid.ToString()
                        };
                        transactionList.Add(transaction);
                    }

                    #region Pagination

                    // Paging figures come from the host response, not from the requested Page and
                    // PageSize; total pages and total rows are converted to int.
                    Pagination pagination = new Pagination
                    {
                        Page = searchInvoiceRes.CurrentPage,
                        PageSize = searchInvoiceRes.PageSize,
                        TotalPages = Convert.ToInt32(searchInvoiceRes.TotalPagesNum),
                        TotalRecords = Convert.ToInt32(searchInvoiceRes.TotalRows),
                        HasPreviousPage = searchInvoiceRes.HasPreviousPage,
                        HasNextPage = searchInvoiceRes.HasNextPage
                    };

                    responseParameter.Pagination = pagination;

                    #endregion Pagination

                }
                

                responseParameter.Transactions = transactionList;

                // Serialized before the log save so the log records the final response.
                InternalResponse = JsonConvert.SerializeObject(responseParameter);

                #endregion create request.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                string responseMessage = string.Empty;
                // Set before the message is chosen so every error path reports failure.
                responseParameter.MWActionCode = Convert.ToString(ActionCodes.Failure);

                // Matching by message text catches the post-validation InvalidRequest error.
                // Business exceptions pass their own message through, and all others get the
                // generic text.
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    responseMessage = GetErrorMessage(ErrorMessagesEnum.INVALIDREQUEST);
                }
                else if (ex is SOLRANEXBusinessException)
                {
                    responseMessage = ex.Message;
                }
                else
                {
                    responseMessage = GetErrorMessage(ErrorMessagesEnum.EXCEPTIONERROR);
                }

                responseParameter.MWMessage = responseMessage;
                InternalResponse = JsonConvert.SerializeObject(responseParameter);

                // Saving logs
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

                // Log the exception and revert to class level string
                long errorTicketId = LogManager.LogException(ex, currCommunicationLog);
                // A positive ticket id is prefixed to the message with ":". Because the log was
                // already saved without it, the ticketed response is sent again, encrypted, when a
                // log id exists.
                if (errorTicketId > 0)
                {
                    responseMessage = string.Format(MwServerConstants.ErrorTicketFormat, errorTicketId) + ":" + responseMessage;
                    responseParameter.MWMessage = responseMessage;

                    if (currCommunicationLog > 0)
                    {
                        LogManager.LogCommunicationMessageAsync(null, RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter)), null, null, 0, null, null, null, null, 0, null, currCommunicationLog);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers every blank required field: with A and B missing it builds ",A,B", trimmed to
        /// "A,B" for the error format.
        /// </summary>
        private bool ValidateRequiredFields(T request)
        {
            try
            {
                string missingFields = string.Empty;
                if (string.IsNullOrWhiteSpace(request.CardAcceptorIDcode))
                {
                    missingFields += "," + MwServerConstants.CardAcceptorIDcode;
                }
                if (string.IsNullOrWhiteSpace(request.CardAcceptorTerminalID))
                {
                    missingFields += "," + MwServerConstants.CardAcceptorTerminalID;
                }

                // SecureHash is demanded only when hash checking is enabled, the same switch
                // Execute uses.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(request.SecureHash))
                {
                    missingFields += "," + MwServerConstants.SecureHash;
                }

                //validation error
                if (!string.IsNullOrWhiteSpace(missingFields))
                {
                    missingFields = missingFields.Trim(',');

                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, missingFields));
                }

                //request is valid
                return true;
            }
            catch (Exception ex)
            {
                // Logged with log id 0 because no communication log exists yet; the method returns
                // false and Execute raises the error.
                validationEx = ex;
                LogManager.LogException(ex, 0);
            }

            return false;
        }

        /// <summary>
        /// Signs only the merchant and terminal ids, whereas GetLastInvoice also signs the
        /// transaction date-time; blank ids are dropped from the signed string.
        /// </summary>
        private bool ValidateRequestSecureHash(T request)
        {
            try
            {
                Dictionary<string, string> requestDictionary = new Dictionary<string, string>();
                requestDictionary.Add(MwServerConstants.CardAcceptorIDcode, request.CardAcceptorIDcode);
                requestDictionary.Add(MwServerConstants.CardAcceptorTerminalID, request.CardAcceptorTerminalID);

                string data = ComposeData(requestDictionary);
                string receivedSignature = request.SecureHash;

                // Regenerate Secured Signature
                string generatedHash = string.Empty;
                try
                {
                    // A hashing failure is recorded and rethrown as SecureHashError, which the
                    // outer catch turns into a false result.
                    generatedHash = SecureHash.GenerateSecureHash(data, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // Exact, case-sensitive comparison against the received SecureHash.
                if (request.SecureHash != generatedHash)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Keeps the cause for Execute and records it in ListExceptionDetails together with
                // the result of ComposeData(request); returns false rather than throwing.
                validationEx = ex;
                ListExceptionDetails.Add(new ExceptionDetails(ex, ComposeData(request)));
            }

            return false;
        }

        /// <summary>
        /// Joins non-blank entries as key=value pairs with '&amp;' in the dictionary's enumeration
        /// order, without the key sort GetLastInvoice applies, so a client computing the hash has
        /// to follow that same order. Example: {K1="10", K2=""} gives "K1=10".
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
            {
                return string.Empty;
            }

            string dataConcatenated = string.Empty;

            foreach (var item in requestParameters)
            {
                if (item.Value != null && !string.IsNullOrWhiteSpace(item.Value))
                {
                    dataConcatenated += string.Format("{0}={1}&", item.Key, item.Value);
                }
            }

            // Removes the trailing '&'; a null dictionary or one with only blank values gives an
            // empty string.
            return dataConcatenated.Trim('&');
        }
    }
}
