/*
 * Serves a fetch-invoices request by checking the caller's fields, optional secure hash and
 * terminal-merchant link, then querying Invoice Cloud for one customer's invoices and mapping them
 * into the response. State passes between the overrides through fields: ValidateRequest sets
 * isRequestValid, BeforeExecute may clear it and loads requestMerchant and requestTerminal, and
 * Execute reads the flag before doing any work. Execute turns every failure into a response
 * carrying a refresh action code and a user-facing message, and logs the communication on both
 * success and failure. Its last class binds FetchBillerServices to its concrete request and
 * response types.
 */
using System;
using System.Linq;
using Framework.Core;
using Framework.Manager;
using System.Threading;
using Common.Constants;
using System.Collections.Generic;

using Common;
using Common.Message;
using Common.Exceptions;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.Invoice;
using Common.Message.CubeMessages.InvoiceCloudMessages;

using SOLRANEX.Security;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.CubeManagement.Invoice
{
    /// <summary>
    /// Generic over request and response types so derived message types can reuse the flow; both
    /// need parameterless constructors.
    /// </summary>
    public class FetchInvoice<T, R> : CubeOperationBase<T, R>
        where R : FetchInvoiceRes, new()
        where T : FetchInvoiceReq, new()
    {
        #region Member(s)

        /// <summary>
        /// Set through the out parameter of SaveCommunicationLogsAndExceptionLogs; a value above
        /// zero lets the failure path attach the encrypted response to that log entry.
        /// </summary>
        long currCommunicationLog;
        /// <summary>
        /// Starts from ValidateRequiredFields and can only be switched to false later, by the
        /// secure hash check.
        /// </summary>
        bool isRequestValid;
        long? bankId = null;
        /// <summary>
        /// Holds the first validation failure so Execute can wrap it as the inner exception of its
        /// InvalidRequest error.
        /// </summary>
        Exception validationEx;
        Merchant requestMerchant;
        Terminal requestTerminal;
        
        #endregion

        #region Public Method(s)

        /// <summary>
        /// Uses null-conditional access because the merchant and terminal are still null when
        /// validation failed before ValidateTerminalWithMerchant ran, so the log then gets null
        /// ids.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request) => new CommunicationLog
        {
            RequestDateTime = request.DateTimeLocalTrxn,
            MerchantRefId = requestMerchant?.MerchantRefId,
            TerminalNodeId = requestTerminal?.NodeId
        };

        #endregion

        #region Protected Method(s)

        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Convert.ToDecimal throws FormatException on non-numeric ids; since this runs from
        /// BeforeExecute, its exceptions are not caught by Execute's handler.
        /// </summary>
        void ValidateTerminalWithMerchant(T request)
        {
            decimal terminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            decimal merchantId = Convert.ToDecimal(request.CardAcceptorIDcode);

            requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId);
            if (requestMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }

            requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(terminalId);
            if (requestTerminal == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
            }

            // Both entities can exist on their own yet be unrelated, so the pairing of terminal
            // node and merchant is checked separately.
            var terminalMerchant = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId);
            if (terminalMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
            }
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            if (isRequestValid)
            {
                FillInternalRequest(requestParameter);

                // The hash is checked only when the configuration flag is on;
                // ValidateRequiredFields reads the same flag to decide whether SecureHash is
                // required.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                {
                    isRequestValid = ValidateRequestSecureHash(requestParameter);
                }

                if (isRequestValid)
                {
                    ValidateTerminalWithMerchant(requestParameter);
                }
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // Any earlier validation failure surfaces here with the InvalidRequest message,
                // which the catch block maps to the check-request-parameters text.
                if (isRequestValid == false)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }

                string requestLanguage = requestParameter.RequestLanguage;
                // Only an exact match to the Persian enum name selects Persian; null, blank or any
                // other value falls back to English.
                if (!string.IsNullOrWhiteSpace(requestLanguage) && requestLanguage == CUBELang.Persian.ToString())
                {
                    RequestLanguage = CUBELang.Persian;
                }
                else
                {
                    RequestLanguage = CUBELang.English;
                }

                // The later Amount and DueDate ToString calls format with this culture, including
                // its decimal and date separators.
                Thread.CurrentThread.CurrentCulture = GetCulture(RequestLanguage);

				// The merchant is read again here so a missing one yields the Invoice Cloud
				// specific business error, and a merchant without IsInvoiceCloud is rejected.
				Merchant merchant = MerchantDBHelper.GetMerchantByMerchantId(Convert.ToDecimal(requestParameter.CardAcceptorIDcode));
				if (merchant == null)
				{
					throw new SOLRANEXBusinessException(InvoiceCloudCommunicatorErrorsConstants.InvalidFetchBillerMerchantId);
				}

				if (merchant.IsInvoiceCloud == false)
				{
					throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotInvoice);
				}

				// A missing or non-positive page size becomes 5, which also keeps the page
				// calculation below from dividing by zero. For example, DisplayStart 10 with
				// DisplayLength 5 gives CurrentPage 3.
				if (requestParameter.DisplayLength <= 0)
				{
					requestParameter.DisplayLength = 5;
				}

				// Prepare FetchInvoice request for INVOICE CLOUD ,mandatory to call Invoice Cloud
				FetchInvoiceExReq fetchInvoice = new FetchInvoiceExReq
				{
					MerchantId = requestParameter.CardAcceptorIDcode,
					TerminalId = requestParameter.CardAcceptorTerminalID,

					ServiceId = requestParameter.ServiceId,

					CurrentPage = (requestParameter.DisplayStart / requestParameter.DisplayLength) + 1,
					PageSize = requestParameter.DisplayLength
				};

				if (requestParameter.Fields != null)
				{
					// Convert.ToInt64 throws on a non-numeric field id, which ends in the generic
					// technical-problem message.
					fetchInvoice.Fields = requestParameter.Fields.ConvertAll(new Converter<FieldData, FieldExData>(f =>
																				{
																					return new FieldExData { Id = Convert.ToInt64(f.Id), Value = f.Value };
																				}));
				}

                // Both the outgoing request and the raw reply are serialized for logging, and the
                // reply before Success is checked so failed replies are still recorded.
                ExternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(fetchInvoice);
				FetchInvoiceExRes fetchInvoiceResponse = InvoiceCloudCommunicator.Instance.SendRequest<FetchInvoiceExRes>(fetchInvoice, InvoiceCloudCommunicatorServices.FetchInvoicesForSingleCustomer, RequestLanguage);
				ExternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(fetchInvoiceResponse);

				if (fetchInvoiceResponse.Success == false)
				{
					// The remote service's message is passed to the caller unchanged because
					// business exceptions keep their own text in the catch block.
					throw new SOLRANEXBusinessException(fetchInvoiceResponse.Message);
				}

				responseParameter.AccountName = fetchInvoiceResponse.AccountName;
				// AccountName is never left null in the response.
				if (responseParameter.AccountName == null)
				{
					responseParameter.AccountName = String.Empty;
				}

				if (fetchInvoiceResponse.Invoices != null && fetchInvoiceResponse.Invoices.Any())
				{
					responseParameter.Invoices = fetchInvoiceResponse.Invoices.ConvertAll(new Converter<InvoiceExData, InvoiceData>(i =>
																									{
																										// Amount 12.5 becomes "12.50" and AmountTrxn "1250",
																										// the amount in hundredths; null text fields become
																										// empty strings.
																										return new InvoiceData
																										{
																											Amount = i.Amount.ToString("0.00"),
																											AmountTrxn = (i.Amount * 100).ToString("0"),
																											Currency = i.Currency ?? String.Empty,
																											InvoiceNo = i.InvoiceNo ?? String.Empty,
																											DueDate = i.DueDate.ToString("yyyy/MM/dd"),
																											AllowPartialPayment = i.AllowPartialPayment.ToString(),
																											DisplayData = i.DisplayData ?? String.Empty,
																											Title = i.Title ?? String.Empty,
																											ValidationMsg = i.ValidationMsg ?? String.Empty
																										};
																									}));

					responseParameter.TotalCount = fetchInvoiceResponse.TotalCount.ToString();
				}
				else
				{
					// A null or empty result still returns an empty list and "0" rather than
					// nulls.
					responseParameter.Invoices = new List<InvoiceData>();
					responseParameter.TotalCount = 0.ToString();
				}

                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog, null);
            }
            catch (Exception ex)
            {
                string message = string.Empty;

                // Every failure, whatever its type, asks the client to refresh the transaction.
                responseParameter.MWActionCode = Convert.ToString((int)MWActionCodes.RefreshTransaction);
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    message = GetErrorMessage(ErrorMessagesEnum.CheckRequestParameters);
                }
                else if (ex is SOLRANEXBusinessException)
                {
                    message = ex.Message;
                }
                else
                {
                    message = GetErrorMessage(ErrorMessagesEnum.TransactionCannotBeCompletedDueTechnicalProblem);
                }

                responseParameter.MWMessage = message;
                InternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog, null);
                long logId = LogManager.LogException(ex, currCommunicationLog);

                // Non-business errors that were logged get the formatted log id prefixed to the
                // message; business messages stay as they are.
                if (logId > 0 && !(ex is SOLRANEXBusinessException))
                {
                    message = string.Concat(string.Format(MwServerConstants.ErrorTicketFormat, logId), ":", message);
                    responseParameter.MWMessage = message;

                    if (currCommunicationLog > 0)
                    {
                        // InternalResponse was saved before the prefix was added, so the updated
                        // response is encrypted and logged again against the same communication
                        // log.
                        string jsonResponse = RC5DataEncryption.EncryptData(Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(null, jsonResponse, null, null, 0, communicationLogId: currCommunicationLog);
                    }
                }
            }
        }

        #endregion

        #region Private Method(s)

        bool ValidateRequiredFields(T transaction)
        {

            try
            {
                // Each missing field adds a leading comma that is trimmed later, so missing both
                // ids gives ",A,B" and then "A,B".
                string nullOrEmptyField = string.Empty;
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorIDcode))
                {
                    nullOrEmptyField = nullOrEmptyField + "," + MwServerConstants.CardAcceptorIDcode;
                }
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorTerminalID))
                {
                    nullOrEmptyField = nullOrEmptyField + "," + MwServerConstants.CardAcceptorTerminalID;
                }
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && string.IsNullOrWhiteSpace(transaction.SecureHash))
                {
                    nullOrEmptyField = nullOrEmptyField + "," + MwServerConstants.SecureHash;
                }

                if (!string.IsNullOrWhiteSpace(nullOrEmptyField))
                {
                    nullOrEmptyField = nullOrEmptyField.Trim(',');
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, nullOrEmptyField));
                }

                return true;
            }
            catch (Exception ex)
            {
                // Failures are returned as false instead of thrown; the stored exception is raised
                // later by Execute.
                this.validationEx = ex;
                LogManager.LogException(ex);
            }
            return false;
        }

        bool ValidateRequestSecureHash(T transaction)
        {
            try
            {
                Dictionary<string, string> requestKeysValues = new Dictionary<string, string>();
                requestKeysValues.Add(MwServerConstants.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);
                requestKeysValues.Add(MwServerConstants.CardAcceptorIDcode, transaction.CardAcceptorIDcode);
                // DateTimeLocalTrxn is part of the hashed data but is not required; if blank,
                // ComposeData leaves it out.
                requestKeysValues.Add(MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);

                string requestData = ComposeData(requestKeysValues);

                string generatedSecureHash = string.Empty;
                try
                {
                    generatedSecureHash = SecureHash.GenerateSecureHash(requestData, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    // Any hashing error is replaced by a SecureHashError exception, and the
                    // original is kept in ListExceptionDetails.
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // The comparison is an exact, case-sensitive string match.
                if (transaction.SecureHash != generatedSecureHash)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.validationEx = ex;
                // This path records the exception in ListExceptionDetails, while
                // ValidateRequiredFields sends it to LogManager.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
            }

            return false;
        }

        string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
            {
                return string.Empty;
            }

            string data = string.Empty;
            // Sorting by key makes the string independent of insertion order, so the caller's hash
            // input has a fixed layout.
            requestParameters = requestParameters.OrderBy(pair => pair.Key)
                                                .ToDictionary(pair => pair.Key, pair => pair.Value);
            foreach (var item in requestParameters)
            {
                // Null or whitespace values are skipped with their keys, so {B="2", A="1", C=" "}
                // gives "A=1&B=2".
                if (item.Value != null && !string.IsNullOrWhiteSpace(item.Value))
                {
                    data += string.Format("{0}={1}&", item.Key, item.Value);
                }
            }

            return data.Trim('&');
        }

        #endregion
    }

    /// <summary>
    /// Lets the FetchBillerServices operation be used without type arguments, fixed to
    /// FetchBillerServicesReq and FetchBillerServicesRes.
    /// </summary>
    public class FetchBillerServices : FetchBillerServices<FetchBillerServicesReq, FetchBillerServicesRes>
    { }
}
