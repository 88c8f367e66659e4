/*
 * Handles a request for a biller's services and payment methods. ValidateRequest checks required
 * fields. BeforeExecute may then check a secure hash and confirm that the terminal belongs to the
 * merchant. Execute sends a FetchBillerReq through InvoiceCloudCommunicator and maps the reply
 * onto the response. The methods share isRequestValid and validationEx, so ValidateRequest must
 * run before the other two read them. Any exception thrown inside Execute becomes a failure action
 * code and message on the response, and both the communication log and the exception log are
 * written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Core;
using System.Threading;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using Newtonsoft.Json;
using Common.Constants;
using Common.Exceptions;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Common.Message.IntegrationMessages.Invoice;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.CubeManagement.Invoice
{
    public class FetchBillerServices<T, R> : CubeOperationBase<T, R>
        where T : FetchBillerServicesReq, new()
        where R : FetchBillerServicesRes, new()
    {
        /// <summary>
        /// Id set by SaveCommunicationLogsAndExceptionLogs; the catch block uses it to tie the
        /// exception log and the re-logged encrypted response to the same entry, and only when it
        /// is above zero.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// Starts false, so Execute rejects the request unless ValidateRequest has set it to true
        /// and BeforeExecute has not cleared it.
        /// </summary>
        private bool isRequestValid = false;
        private long? bankId;
        /// <summary>
        /// Holds the cause of a failed validation so Execute can attach it as the inner exception
        /// of its InvalidRequest error.
        /// </summary>
        private Exception validationEx;
        /// <summary>
        /// Stays null until ValidateTerminalWithMerchant loads it; FillCommunicationLogObj uses
        /// null-conditional access so a log entry can still be built when validation stopped
        /// earlier.
        /// </summary>
        private Merchant requestMerchant;
        private Terminal requestTerminal;

        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            // Merchant and terminal references are left null when those lookups never ran or
            // failed.
            return new CommunicationLog
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                MerchantRefId = requestMerchant?.MerchantRefId,
                TerminalNodeId = requestTerminal?.NodeId
            };
        }

        #region Validate

        protected override void ValidateRequest(T requestParameter)
        {
            // Only the presence of required fields is checked here; the hash and the database
            // checks wait for BeforeExecute.
            isRequestValid = this.ValidateRequiredFields(requestParameter);
        }

        private void ValidateTerminalWithMerchant(T request)
        {
            // Convert.ToDecimal throws on non-numeric text, and that exception is not caught in
            // this method.
            var requestTerminalId = Convert.ToDecimal(request.CardAcceptorTerminalID);
            var requestMerchantId = Convert.ToDecimal(request.CardAcceptorIDcode);

            // Checks run in a fixed order (merchant, then terminal, then their link), so the first
            // missing item decides which business error is thrown.
            requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(requestMerchantId, false);

            if (requestMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }

            requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(requestTerminalId);

            if (requestTerminal == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
            }

            // Validate that terminal is for requested merchant
            if (TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId) == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
            }
        }

        #endregion

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            // Hashing runs only when the required fields passed, so a missing SecureHash is never
            // compared.
            if (isRequestValid)
            {
                FillInternalRequest(requestParameter);

                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                {
                    isRequestValid = ValidateRequestSecureHash(requestParameter);
                }
            }

            // Checked again because the hash check may have set the flag to false, in which case
            // no database lookups are made.
            if (isRequestValid)
            {
                ValidateTerminalWithMerchant(requestParameter);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                //Check if request is valid
                if (!isRequestValid)
                {
                    // The catch block below recognises this exact message and answers with the
                    // generic invalid-request text.
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }

                var requestLang = requestParameter.RequestLanguage;
                // Only an exact, case-sensitive match of the enum name "AR" selects Arabic; "ar",
                // empty or any other value falls back to English.
                if (!string.IsNullOrWhiteSpace(requestLang) &&
                    requestLang == CUBELang.AR.ToString())
                {
                    RequestLanguage = CUBELang.AR;
                }
                else
                {
                    RequestLanguage = CUBELang.EN;
                }

                // Sets the culture of the current thread, so later culture-dependent formatting on
                // this thread follows the request language.
                Thread.CurrentThread.CurrentCulture = GetCulture(RequestLanguage);

                // Get merchant
                var merchant = MerchantDBHelper.GetMerchantByMerchantId(Convert.ToDecimal(requestParameter.CardAcceptorIDcode), false);
                // The merchant is loaded again by the same id and must also be flagged
                // IsInvoiceCloud before any outbound call is made.
                if (merchant == null)
                {
                    throw new SOLRANEXBusinessException(InvoiceCloudCommunicatorErrorsConstants.InvalidFetchBillerMerchantId);
                }
                if (!merchant.IsInvoiceCloud)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotInvoice);
                }

                FetchBillerReq fetchBillerReq = new FetchBillerReq
                {
                    MerchantId = requestParameter.CardAcceptorIDcode,
                    Version = requestParameter.Version,
                    GetCashOutServices = requestParameter.GetCashOutServices
                };

                ExternalRequest = JsonConvert.SerializeObject(fetchBillerReq);

                // The reply must not be null, because Success is read from it on the next lines
                // without a null check.
                var fetchBillerRes = InvoiceCloudCommunicator.Instance.SendRequest<FetchBillerRes>(fetchBillerReq, InvoiceCloudCommunicatorServices.FetchBiller, RequestLanguage, true);

                ExternalResponse = JsonConvert.SerializeObject(fetchBillerRes);

                if (!fetchBillerRes.Success)
                {
                    // The remote message becomes a business exception, so the catch block passes
                    // its text to MWMessage unchanged.
                    throw new SOLRANEXBusinessException(fetchBillerRes.Message);
                }

                responseParameter.FlowMask = fetchBillerRes.FlowMask;
                ((FetchBillerServicesRes)responseParameter).AccountFieldId = fetchBillerRes.AccountFieldId.ToString();

                responseParameter.Version = fetchBillerRes.Version;
                // Booleans are sent as the strings "1" or "0"; the same applies to Required below.
                responseParameter.IsCashOutServices = fetchBillerRes.IsCashOutServices ? 1.ToString() : 0.ToString();

                if (fetchBillerRes.Services != null && fetchBillerRes.Services.Any())
                {
                    // A service with no ParentId gets SPId "0", and one with a null Fileds list
                    // gets an empty Fields list.
                    responseParameter.Services = fetchBillerRes.Services.ConvertAll(tm => new ServiceData
                    {
                        Id = tm.Id.ToString(),
                        SPId = tm.ParentId.HasValue ? tm.ParentId.ToString() : 0.ToString(),
                        Name = tm.Name,
                        Fields = tm.Fileds != null ? tm.Fileds.ConvertAll(fm =>
                            new FieldData
                            {
                                Id = fm.Id.ToString(),
                                SubType = fm.SubType,
                                PlaceHolder = fm.PlaceHolder,
                                Required = fm.Required ? 1.ToString() : 0.ToString()
                            }) : new List<FieldData>()
                    });
                    // Both names are set to the literal "A", and only when at least one service
                    // came back.
                    responseParameter.BillerName = responseParameter.CategoryName = "A";
                }

                if (fetchBillerRes.Payments != null && fetchBillerRes.Payments.Any())
                {
                    responseParameter.Payments = fetchBillerRes.Payments.Select(payment => new PayemntMethodData
                    {
                        Id = payment.Id.ToString(),
                        Method = payment.Method,
                    }).ToList();
                }

                // These defaults mean the response always carries lists, even when the reply had
                // no payments or services.
                if (responseParameter.Payments == null)
                {
                    responseParameter.Payments = new List<PayemntMethodData>();
                }

                if (responseParameter.Services == null)
                {
                    responseParameter.Services = new List<ServiceData>();
                }

                string internalMwResponse = JsonConvert.SerializeObject(responseParameter);
                InternalResponse = internalMwResponse;
                // On success the log is saved after InternalResponse is set, so it records the
                // final response.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter),
                    out currCommunicationLog);
            }
            catch (Exception ex)
            {
                string errorMessage = string.Empty;
                // Every failure path sets the failure action code before the message is chosen.
                responseParameter.MWActionCode = Convert.ToString((int)ActionCodeEnum.FailureEn);

                // Matched by message text, so a secure-hash mismatch gets the same generic text as
                // a request that failed validation.
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.MwServerInvalidRequestError);
                }
                else if (ex is SOLRANEXBusinessException)
                {
                    errorMessage = ex.Message;
                }
                else
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.SystemError);
                }
                responseParameter.MWMessage = errorMessage;
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter),
                    out currCommunicationLog);

                // A positive ticket is prefixed onto the message, giving "<formatted
                // ticket>:<message>". The response is then encrypted and logged again against the
                // saved entry, because the copy saved above was serialized without the ticket.
                long errorTicket = LogManager.LogException(ex, currCommunicationLog);
                if (errorTicket > 0)
                {
                    errorMessage = string.Concat(string.Format(MwServerConstants.ErrorTicketFormat, errorTicket), ":",
                        errorMessage);
                    responseParameter.MWMessage = errorMessage;
                    if (currCommunicationLog > 0)
                    {
                        string encryptedResponse =
                            RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));

                        LogManager.LogCommunicationMessageAsync(null, encryptedResponse, null, null, 0,
                            null, null, null, null, 0, null, currCommunicationLog);
                    }
                }
            }
        }

        #region Validate Request

        /// <summary>
        /// Collects every missing field name before failing. For example, with both ids missing,
        /// ",X,Y" is trimmed to "X,Y" for the error text. SecureHash is required only when the
        /// configuration enables it. Errors are not rethrown: they are stored in validationEx and
        /// logged, and the method returns false.
        /// </summary>
        private bool ValidateRequiredFields(FetchBillerServicesReq transaction)
        {
            try
            {
                string invalidFieldNames = string.Empty;
                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorIDcode))
                {
                    invalidFieldNames += "," + MwServerConstants.CardAcceptorIDcode;
                }

                if (string.IsNullOrWhiteSpace(transaction.CardAcceptorTerminalID))
                {
                    invalidFieldNames += "," + MwServerConstants.CardAcceptorTerminalID;
                }

                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) &&
                    string.IsNullOrWhiteSpace(transaction.SecureHash))
                {
                    invalidFieldNames += "," + MwServerConstants.SecureHash;
                }

                if (!string.IsNullOrWhiteSpace(invalidFieldNames))
                {
                    invalidFieldNames = invalidFieldNames.Trim(new char[] { ',' });
                    throw new SOLRANEXSystemException(String.Format(MwServerConstants.RequestFieldsRequiredError,
                        invalidFieldNames));
                }

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                LogManager.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Hashes the terminal id, merchant id and local date-time with the terminal secret key,
        /// then compares the result with the supplied SecureHash using exact, case-sensitive string
        /// equality. Any failure is stored in validationEx and added to ListExceptionDetails, and
        /// the method returns false.
        /// </summary>
        private bool ValidateRequestSecureHash(FetchBillerServicesReq transaction)
        {
            try
            {
                Dictionary<string, string> requestParameters = new Dictionary<string, string>();
                requestParameters.Add(MwServerConstants.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);
                requestParameters.Add(MwServerConstants.CardAcceptorIDcode, transaction.CardAcceptorIDcode);
                requestParameters.Add(MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);

                string dataToBeHashed = this.ComposeData(requestParameters);
                string requestSecureHash = string.Empty;
                try
                {
                    requestSecureHash =
                        SecureHash.GenerateSecureHash(dataToBeHashed, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    // The underlying hashing error is recorded here before being replaced by a
                    // generic SecureHashError, so the outer catch records the replacement as a
                    // second entry.
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                if (transaction.SecureHash != requestSecureHash)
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

        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
            {
                return string.Empty;
            }

            string data = string.Empty;
            // Keys are sorted with the default string comparer, so the result does not depend on
            // the order in which parameters were added.
            requestParameters = requestParameters.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value);
            foreach (var pair in requestParameters)
            {
                // A blank value drops its key entirely. For example, pairs b=2, a=1 and c=""
                // compose to "a=1&b=2".
                if (pair.Value != null && !string.IsNullOrWhiteSpace(pair.Value))
                {
                    data += string.Format("{0}={1}&", pair.Key, pair.Value);
                }
            }

            // Removes the trailing separator left by the loop; when no values remain, the result
            // is an empty string.
            return data.Trim(new char[] { '&' });
        }
        #endregion
    }
}
