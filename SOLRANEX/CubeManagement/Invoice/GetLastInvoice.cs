/*
 * Fetches the most recent invoice for a merchant terminal from the invoice cloud host and returns
 * its amount, invoice number, mobile reference and service id. ValidateRequest checks the required
 * fields and stores the result in isRequestValid. Execute then optionally verifies the secure
 * hash, looks up the merchant and terminal and confirms they are linked, and only then calls the
 * host. The merchant and terminal found by that lookup are kept in fields so
 * FillCommunicationLogObj can stamp them onto the communication log. Any failure becomes a Failure
 * action code plus a message, and the communication log is saved on both the success and failure
 * paths.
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
    /// <summary>
    /// Concrete form bound to the standard request and response message types; it adds no behavior
    /// of its own.
    /// </summary>
    public class GetLastInvoice : GetLastInvoice<GetLastInvoiceReq, GetLastInvoiceRes>
    {
    }

    public class GetLastInvoice<T, R> : CubeOperationBase<T, R>
        where T : GetLastInvoiceReq, new()
        where R : GetLastInvoiceRes, new()
    {
        /// <summary>
        /// Set by SaveCommunicationLogsAndExceptionLogs through its out parameter; the error path
        /// re-sends the ticketed response only when this id is greater than 0.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// Outcome of the validation chain; it defaults to false, so Execute rejects the request if
        /// ValidateRequest never set it to true.
        /// </summary>
        private bool isRequestValid;
        private long? bankId;
        /// <summary>
        /// Exception captured by whichever validation step failed; Execute attaches it as the inner
        /// exception of the InvalidRequest error.
        /// </summary>
        private Exception validationEx;
        /// <summary>
        /// Set by ValidateTerminalWithMerchant and read by Execute for the IsInvoiceCloud check and
        /// by FillCommunicationLogObj; it stays null when validation stopped before the lookup.
        /// </summary>
        private Merchant requestMerchant;
        private Terminal requestTerminal;

        /// <summary>
        /// Can run on the error path before any lookup has happened, hence the null-conditional
        /// reads: the merchant ref id and terminal node id are then logged as null.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog commLogObj = new CommunicationLog
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                MerchantRefId = requestMerchant?.MerchantRefId,
                TerminalNodeId = requestTerminal?.NodeId
            };

            return commLogObj;
        }

        protected override void ValidateRequest(T requestParameter)
        {
            // validate required request fields
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Throws business exceptions instead of returning false, so the specific reason (merchant
        /// missing, terminal missing, terminal not linked) reaches the client unchanged through
        /// Execute's catch block.
        /// </summary>
        private void ValidateTerminalWithMerchant(T request)
        {
            // Both ids were checked as non-blank, but a non-numeric value still makes
            // Convert.ToDecimal throw a FormatException, which Execute reports with the generic
            // exception message.
            decimal requestedTerminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            decimal requestedMerchantId = Convert.ToDecimal(request.CardAcceptorIDcode);

            //check merchant exists
            requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(requestedMerchantId, false);
            if (requestMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }

            // Reached only when the merchant exists, so requestTerminal stays null if the merchant
            // check failed.
            requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(requestedTerminalId);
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
        /// Each gate runs only if every earlier one passed: required fields, then the secure hash
        /// when enabled, then the database lookups. Ids that failed the earlier checks therefore
        /// never reach the merchant and terminal queries.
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
                        // Replaces the required-field result; on a mismatch or a hashing error it
                        // returns false and leaves the cause in validationEx.
                        isRequestValid = ValidateRequestSecureHash(requestParameter);
                    }
                }

                //validate terminal with merchant
                if (isRequestValid)
                {
                    ValidateTerminalWithMerchant(requestParameter);
                }

                if (!isRequestValid)
                {
                    // Carries the InvalidRequest message, which the catch block maps to the
                    // localized INVALIDREQUEST text; the real cause rides along as the inner
                    // exception.
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }

                // Only an exact, case-sensitive match with the AR enum name selects Arabic; a
                // blank value, lowercase "ar" or any other value falls back to English.
                if (!string.IsNullOrWhiteSpace(requestParameter.RequestLanguage) && requestParameter.RequestLanguage == CUBELang.AR.ToString())
                {
                    RequestLanguage = CUBELang.AR;
                }
                else
                {
                    RequestLanguage = CUBELang.EN;
                }
                // Switched before the host call so culture-sensitive formatting on this thread
                // follows the selected language from here on.
                Thread.CurrentThread.CurrentCulture = GetCulture(RequestLanguage);

                // Validation has passed by this point, so requestMerchant is non-null; a merchant
                // not flagged for invoice cloud gets the MerchantNotInvoice business message.
                if (!requestMerchant.IsInvoiceCloud)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotInvoice);
                }

                #region create request

                // Merchant and terminal ids are forwarded as the raw request strings, not as the
                // decimal values used for the lookup.
                FetchInvoiceExReq invoiceRequest = new FetchInvoiceExReq

                {
                    MerchantId = requestParameter.CardAcceptorIDcode,
                    TerminalId = requestParameter.CardAcceptorTerminalID,
                    GetFirstService = true
                };

                #region communication-log

                // ExternalRequest and ExternalResponse hold the JSON of the host exchange for the
                // communication log saved later.
                ExternalRequest = JsonConvert.SerializeObject(invoiceRequest);

                #endregion communication-log

                FetchInvoiceExRes invoiceResponse = InvoiceCloudCommunicator.Instance.SendRequest<FetchInvoiceExRes>(invoiceRequest, InvoiceCloudCommunicatorServices.FetchInvoice, RequestLanguage, true);

                #region communication-log

                ExternalResponse = JsonConvert.SerializeObject(invoiceResponse);

                #endregion communication-log

                // A host-reported failure is raised as a business exception so that the host's own
                // message goes back to the client unchanged.
                if (!invoiceResponse.Success)
                {
                    throw new SOLRANEXBusinessException(invoiceResponse.Message);
                }

                // Only the first invoice in the list is used. Amount becomes minor units by
                // multiplying by 100 and truncating: 12.345 gives 1234.5, cast to 1234, sent as
                // "1234". With no invoices, Amount and InvoiceNo keep their defaults, while
                // MobileNo and ServiceId are still filled.
                if (invoiceResponse.Invoices != null && invoiceResponse.Invoices.Any())
                {
                    responseParameter.Amount = ((int)(invoiceResponse.Invoices[0].Amount * 100)).ToString();
                    responseParameter.InvoiceNo = invoiceResponse.Invoices[0].InvoiceNo.ToString();
                }

                responseParameter.MobileNo = invoiceResponse.Reference1;

                responseParameter.ServiceId = invoiceResponse.ServiceId.ToString();

                InternalResponse = JsonConvert.SerializeObject(responseParameter);

                #endregion create request.
                // Saved last on the success path, so InternalResponse already holds the final
                // serialized response.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                string responseMessage = string.Empty;
                // Set first so every catch path returns a failure code, whichever message is
                // chosen below.
                responseParameter.MWActionCode = Convert.ToString(ActionCodes.Failure);

                // Matches by message text, so any exception whose message equals InvalidRequest,
                // including the one thrown after failed validation, gets the localized
                // invalid-request text. Business exceptions expose their own message, and anything
                // else gets the generic error text.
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
                // A positive ticket id prefixes the message, e.g. the ticket format applied to id
                // 57, then ":", then the original message. The log saved above still holds the
                // unticketed response, so when a log id exists the updated response is sent again,
                // encrypted, against that same id.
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
        /// Collects every blank required field instead of stopping at the first. With fields A and
        /// B missing it builds ",A,B", and Trim(',') leaves "A,B" for the error format.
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

                // SecureHash is required only when hash checking is enabled in configuration, the
                // same condition Execute checks before verifying the hash.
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
                // Logged with communication log id 0 because no log row exists yet, and kept for
                // Execute to wrap; the method then returns false instead of throwing.
                validationEx = ex;
                LogManager.LogException(ex, 0);
            }

            return false;
        }

        /// <summary>
        /// Signs the transaction date-time, merchant id and terminal id. ComposeData drops blank
        /// values, so a blank field is left out of the signed string rather than signed as empty.
        /// </summary>
        private bool ValidateRequestSecureHash(T request)
        {
            try
            {
                Dictionary<string, string> requestDictionary = new Dictionary<string, string>();
                requestDictionary.Add(MwServerConstants.DateTimeLocalTrxn, request.DateTimeLocalTrxn);
                requestDictionary.Add(MwServerConstants.CardAcceptorIDcode, request.CardAcceptorIDcode);
                requestDictionary.Add(MwServerConstants.CardAcceptorTerminalID, request.CardAcceptorTerminalID);

                string data = ComposeData(requestDictionary);

                // Regenerate Secured Signature
                string generatedHash = string.Empty;
                try
                {
                    // A hashing failure is recorded and turned into SecureHashError; the outer
                    // catch stores it and returns false, so the client sees only the
                    // invalid-request message.
                    generatedHash = SecureHash.GenerateSecureHash(data, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // Uses an exact, case-sensitive string comparison, so any difference, including
                // the same hash in a different letter case, fails the check.
                if (request.SecureHash != generatedHash)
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
        /// Sorts entries by key, skips null or whitespace values and joins the rest as key=value
        /// pairs separated by '&amp;'. Example: {B="2", A="1", C=" "} gives "A=1&amp;B=2". Because
        /// of the sort, a client computing the hash has to order keys the same way.
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
            {
                return string.Empty;
            }

            string dataConcatenated = string.Empty;

            requestParameters = requestParameters.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value);
            foreach (var item in requestParameters)
            {
                if (item.Value != null && !string.IsNullOrWhiteSpace(item.Value))
                {
                    dataConcatenated += string.Format("{0}={1}&", item.Key, item.Value);
                }
            }

            // Trim removes the '&' left after the last pair; a null dictionary or one with only
            // blank values yields an empty string.
            return dataConcatenated.Trim('&');
        }
    }
}
