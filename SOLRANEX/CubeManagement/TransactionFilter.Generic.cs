/*
 * Handles a transaction-filter request for a merchant and optional terminal, and answers with one
 * or more matching transactions. Validation runs in stages that share state. ValidateRequest
 * checks the required fields. BeforeExecute then runs a replay check, an optional secure-hash
 * check and the merchant/terminal lookup, which fills requestMerchant and requestTerminal. Execute
 * reads isRequestValid and those lookups, so it relies on the earlier stages having run on the
 * same instance. It fetches by reference number, the last transaction or a paged date search, maps
 * the rows, then serializes the response into InternalResponse and saves a communication log.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.CubeMessages;
using Common.Constants;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using SOLRANEX.Adapters;
using System.Reflection;
using SOLRANEX.Utilities;

#endregion

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// T and R must derive from the filter request and response types and have parameterless
    /// constructors; per-request state lives in the instance fields below.
    /// </summary>
    public class TransactionFilter<T, R> : CubeOperationBase<T, R>
           where T : TransactionFilterReq, new()
            where R : TransactionFilterRes, new()
    {
        /// <summary>
        /// Id of the saved communication log, written through the out parameter of
        /// SaveCommunicationLogsAndExceptionLogs; stays 0 until a save sets it, and the catch block
        /// uses it to attach exception and encrypted-response logs.
        /// </summary>
        private long currCommunicationLog; 
        /// <summary>
        /// False by default, so Execute rejects the request unless ValidateRequest set it true and
        /// no stage in BeforeExecute cleared it.
        /// </summary>
        private bool isRequestValid;
        /// <summary>
        /// Last exception caught by a validation stage; Execute passes it as the inner exception of
        /// the invalid-request error.
        /// </summary>
        private Exception validationEx;
        /// <summary>
        /// Set only by ValidateTerminalWithMerchant; stays null if that method was not reached.
        /// </summary>
        private Merchant requestMerchant;
        /// <summary>
        /// Stays null when the terminal id is not positive, because the terminal lookup is skipped
        /// in that case.
        /// </summary>
        private Terminal requestTerminal;
        
        /// <summary>
        /// Called when logging at every exit of Execute, so merchant and terminal ids are null
        /// whenever validation stopped before the lookups filled them.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog result = new CommunicationLog
            {
                RequestDateTime = request.DateTimeLocalTrxn,
                MerchantRefId = requestMerchant == null ? (int?)null : requestMerchant.MerchantRefId,
                TerminalNodeId = requestTerminal == null ? (int?)null : requestTerminal.NodeId
            };

            return result;
        }

        /// <summary>
        /// Only the per-fetch-type required fields are checked here; replay, hash and database
        /// checks are left to BeforeExecute.
        /// </summary>
        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }

        /// <summary>
        /// Unlike the other validators, this one throws business exceptions instead of recording
        /// them and returning false.
        /// </summary>
        private void ValidateTerminalWithMerchant(T requestParameter) 
        {
            decimal terminalId = Convert.ToDecimal(requestParameter.CardAcceptorTerminalID);
            decimal merchantId = Convert.ToDecimal(requestParameter.CardAcceptorIDcode);

            requestMerchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId);

            if (requestMerchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }

            // A terminal id of 0 means a merchant-wide request, so no terminal lookup or
            // terminal-merchant link check is made.
            if (terminalId > 0)
            {
                requestTerminal = TerminalDBHelper.GetTerminalByTerminalId(terminalId);

                if (requestTerminal == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
                }
                // The terminal must be linked to this merchant, matched by terminal node id and
                // merchant ref id.
                if (TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(requestTerminal.NodeId, requestMerchant.MerchantRefId) == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
                }
            }
        }

        /// <summary>
        /// Each stage runs only if the previous one passed. The order is replay check, then
        /// FillInternalRequest, then the secure hash (only when the configuration flag is on), then
        /// the merchant/terminal lookup.
        /// </summary>
        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            if (isRequestValid)
            {
                // Passes 0 as the communication log id because no log has been saved for this
                // request yet.
                isRequestValid = ValidateRequestReplay(requestParameter.CardAcceptorTerminalID.ToString(), requestParameter.DateTimeLocalTrxn, 0);
                if (isRequestValid)
                {
                    base.FillInternalRequest(requestParameter);

                    if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                    {
                        isRequestValid = ValidateRequestSecureHash(requestParameter);
                    }
                }                

                // Checked again because the replay or hash stage may just have cleared the flag.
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
                // The thrown message equals MwServerConstants.InvalidRequest, which the catch
                // block below matches to pick the invalid-parameter message.
                if (!isRequestValid)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }

                List<TransactionData> transactions = new List<TransactionData>();
                List<CubeTransactionData> resTrnx = new List<CubeTransactionData>();

                // Stays null when the terminal id is 0 or less, so the database lookups are not
                // narrowed to a terminal.
                decimal? terminalId = null;

                if (requestParameter.CardAcceptorTerminalID > 0)
                {
                    terminalId = requestParameter.CardAcceptorTerminalID;
                }

                // Looks up by RRN first and falls back to the external receipt number. The
                // fallback hit is kept only when its host is found and that host's message format
                // is not QR.
                if (requestParameter.FetchType == FetchCubeTransactionType.QRNumber)
                {
                    TransactionData txn = TransactionDBHelper.GetTransactionByRRN(requestParameter.RetrievalRefNr, terminalId, null);
                    if (txn != null)
                    {
                        transactions.Add(txn);
                    }
                    else
                    {
                        txn = TransactionDBHelper.GetTransactionByExternalReceiptNumberAndTerminal(requestParameter.RetrievalRefNr, terminalId);
                        
                        if (txn != null)
                        {
                            HostsCommunicatorEngine.HostsCommunicator requiredHost = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == txn.HostRefId);
                            if (requiredHost != null && requiredHost.MessageFormat != Common.Constants.MessageFormat.QR)
                            {
                                transactions.Add(txn);
                            }                            
                        }

                        // Each no-result exit saves the log itself, because returning skips the
                        // save at the end of the try block.
                        if (!transactions.Any())
                        {
                            responseParameter.Message = GetErrorMessage(ErrorMessagesEnum.NoResultFoundForTransactionFilter);
                            responseParameter.RespCode = Convert.ToString((int)ResponseCode.Faild);
                            InternalResponse = JsonConvert.SerializeObject(responseParameter);
                            base.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                            return;
                        }
                    }
                }
                else if (requestParameter.FetchType == FetchCubeTransactionType.LastTransaction)
                {
                    TransactionData transaction = null;
                    // A non-null terminalId means the terminal lookup ran, so requestTerminal is
                    // loaded and the node-based query can be used. Otherwise the query goes by
                    // merchant id with no terminal filter.
                    if (terminalId != null && requestTerminal != null)
                    {
                        transaction = TransactionDBHelper.GetLastTransactionIncludeQR(requestMerchant.MerchantRefId, requestTerminal.NodeId);
                    }
                    else
                    {
                        transaction = TransactionDBHelper.GetLastTransactionByMerchId(requestParameter.CardAcceptorIDcode, terminalId);
                    }
                    if (transaction != null)
                    {
                        transactions.Add(transaction);
                    }
                    else
                    {
                        responseParameter.Message = GetErrorMessage(ErrorMessagesEnum.NoResultFoundForTransactionFilter);
                        responseParameter.RespCode = Convert.ToString((int)ResponseCode.Faild);
                        InternalResponse = JsonConvert.SerializeObject(responseParameter);
                        base.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                        return;
                    }
                }
                else
                {
                    // The paged date search fills resTrnx directly. The totals are read from the
                    // first returned row, and that row's currency sets the decimal fraction for
                    // every total amount.
                    SearchTransactionByDateReq req = ComposeSearchTxnRequest(requestParameter);
                    List<SearchTransactionByDate> txnResult = TransactionDBHelper.SearchTransactionsByDate(req);
                    // Falls back to a fraction of 0 when nothing came back; the totals branch
                    // below uses the fraction only when rows exist.
                    int decimalFraction = txnResult != null && txnResult.Any() ? CurrencyManagement.GetDecimalFraction(txnResult.First().CurrencyId) : 0;
                    if (txnResult != null && txnResult.Any())
                    {
                        responseParameter.TotalCount = Convert.ToString(txnResult.First().TotalCount.ToString());
                        responseParameter.TotalCountApprovedSale = txnResult.First().TotalCountApprovedSale.ToString();
                        responseParameter.TotalAmntApprovedSale = Convert.ToString(AmountConverter.ConvertFromPiaster(txnResult.First().TotalAmntApprovedSale, decimalFraction));
                        responseParameter.TotalCountApprovedVoid = txnResult.First().TotalCountApprovedVoid.ToString();
                        responseParameter.TotalAmntApprovedVoid = Convert.ToString(AmountConverter.ConvertFromPiaster(txnResult.First().TotalAmntApprovedVoid, decimalFraction));
                        responseParameter.TotalCountApprovedRefund = txnResult.First().TotalCountApprovedRefund.ToString();
                        responseParameter.TotalAmntApprovedRefund = Convert.ToString(AmountConverter.ConvertFromPiaster(txnResult.First().TotalAmntApprovedRefund, decimalFraction));
                    }
                    else
                    {
                        // Zero totals are set even though this path then returns a failure, so the
                        // failed response still serializes them as "0".
                        responseParameter.TotalCount = Convert.ToString(0);
                        responseParameter.TotalCountApprovedSale = Convert.ToString(0);
                        responseParameter.TotalAmntApprovedSale = Convert.ToString(0);
                        responseParameter.TotalCountApprovedVoid = Convert.ToString(0);
                        responseParameter.TotalAmntApprovedVoid = Convert.ToString(0);
                        responseParameter.TotalCountApprovedRefund = Convert.ToString(0);
                        responseParameter.TotalAmntApprovedRefund = Convert.ToString(0);
                    }                  

                    // An empty or null result ends the request with a failed code and the
                    // no-result message.
                    if (txnResult != null && txnResult.Any())
                    {
                        resTrnx = MapSearchTransactions(txnResult);
                    }
                    else
                    {
                        responseParameter.Message = GetErrorMessage(ErrorMessagesEnum.NoResultFoundForTransactionFilter);
                        responseParameter.RespCode = Convert.ToString((int)ResponseCode.Faild);
                        InternalResponse = JsonConvert.SerializeObject(responseParameter);
                        base.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                        return;
                    }
                }

                // The transactions list is filled only by the QR-number and last-transaction
                // branches; after a date search it is empty and resTrnx is kept as mapped.
                if (transactions.Any())
                {
                    resTrnx = MapTransaction(transactions);
                    responseParameter.RespCode = Convert.ToString((int)ResponseCode.Done);
                }

                responseParameter.Transactions = resTrnx;
                // Reached only when at least one transaction or search row was found, since every
                // empty case returned earlier.
                responseParameter.RespCode = Convert.ToString((int)ResponseCode.Done);

                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                base.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }
            catch (Exception ex)
            {
                string message = String.Empty;
                responseParameter.RespCode = Convert.ToString((int)ResponseCode.Faild);

                // Only an exception whose message equals the invalid-request constant gets the
                // invalid-parameter text. Other failures, such as a bad date format or an unknown
                // merchant, get the internal-problem text.
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    message = GetErrorMessage(ErrorMessagesEnum.InvalidRequestParam);
                }
                else
                {
                    message = GetErrorMessage(ErrorMessagesEnum.InternalProblem);
                }

                responseParameter.Message = message;
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                // The log is saved before the exception is logged, so currCommunicationLog holds
                // the id that LogException links to.
                base.SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);

                long errTicket = LogManager.LogException(ex, currCommunicationLog);

                // With a ticket, the message becomes the formatted ticket, a colon and the
                // original text. InternalResponse was serialized earlier and keeps the message
                // without the ticket.
                if (errTicket > 0)
                {
                    message = string.Format(MwServerConstants.ErrorTicketFormat, errTicket) + ":" + message;
                    responseParameter.Message = message;

                    if (currCommunicationLog > 0)
                    {
                        // The response with the ticket is serialized again, encrypted with
                        // RC5DataEncryption and attached asynchronously to the saved log; this
                        // happens only when a log id exists.
                        string encResponse = RC5DataEncryption.EncryptData(Newtonsoft.Json.JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(null, encResponse, communicationLogId: currCommunicationLog);
                    }
                }
            }
        }

        /// <summary>
        /// Maps date-search rows. Each row uses its own currency's decimal fraction, and the amount
        /// string has no currency code or formatting. A null list gives an empty list.
        /// </summary>
        private List<CubeTransactionData> MapSearchTransactions(List<SearchTransactionByDate> searchTransactions)
        {
            List<CubeTransactionData> transactions = new List<CubeTransactionData>();

            if (searchTransactions != null)
            {
                foreach (SearchTransactionByDate transactionData in searchTransactions)
                {
                    int decimalFraction = CurrencyManagement.GetDecimalFraction(transactionData.CurrencyId);

                    CubeTransactionData resTxn = new CubeTransactionData();
                    decimal transactionAmount = 0;
                    // A null amount stays 0; otherwise the value is reparsed through its string
                    // form into a decimal.
                    if (transactionData.Amount.HasValue)
                        decimal.TryParse(transactionData.Amount.ToString(), out transactionAmount);

                    resTxn.Amnt = Convert.ToString(AmountConverter.ConvertFromPiaster(transactionAmount, decimalFraction)); //For Client.
                    resTxn.CardNo = transactionData.CardNo == null ? string.Empty : transactionData.CardNo;
                    // Any response code other than Done is reported as declined.
                    resTxn.Status = transactionData.ResponseCode == (int)ResponseCode.Done ? "Approved" : "Declined";
                    resTxn.Currency = transactionData.Currency;
                    var hostComm = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == transactionData.HostRefId);
                    if (hostComm != null)
                    {
                        string message = hostComm.MessageFormat.ToString();
                    }
                    // Turns the transaction type id into a name in the request's language.
                    resTxn.TransType = CacheManager.Instance.WrapTransactionTypeName(transactionData.TxnTypeId, base.RequestLanguage);
                    // The card brand comes from the first digit: 4 gives VISA, 5 gives MASTERCARD,
                    // and any other or empty card number leaves CardType unset.
                    if (!string.IsNullOrEmpty(transactionData.CardNo) && transactionData.CardNo.StartsWith("4"))
                    {
                        resTxn.CardType = "VISA";
                    }
                    else if (!string.IsNullOrEmpty(transactionData.CardNo) && transactionData.CardNo.StartsWith("5"))
                    {
                        resTxn.CardType = "MASTERCARD";
                    }

                    // When an RRN exists, the receipt number comes from the external receipt and
                    // the STAN is copied. Otherwise the STAN becomes the receipt number and STAN
                    // itself is left unset.
                    if (transactionData.RRN != null)
                    {
                        resTxn.ReceiptNo = transactionData.ExternalReceiptNo;
                        resTxn.STAN = transactionData.STAN;
                        resTxn.RRN = transactionData.RRN.ToString();
                    }
                    else
                    {

                        resTxn.ReceiptNo = transactionData.STAN;

                        // For an unknown host or a Thales-format host, a 36-character external
                        // receipt is shortened to its last 6 characters, taken from index 30, and
                        // used as the RRN. Any other length is used whole.
                        if (hostComm == null || hostComm != null && hostComm.MessageFormat == Common.Constants.MessageFormat.Thales)
                        {
                            string externalReceipt = transactionData.ExternalReceiptNo;
                            if (!string.IsNullOrWhiteSpace(externalReceipt) && externalReceipt.Length == 36)
                            {
                                resTxn.RRN = externalReceipt.Substring(externalReceipt.Length - 6);
                            }
                            else
                            {
                                resTxn.RRN = transactionData.ExternalReceiptNo;
                            }
                        }
                        else
                        {
                            resTxn.RRN = transactionData.ExternalReceiptNo;
                        }
                    }

                    transactions.Add(resTxn);
                }
            }

            return transactions;
        }

        /// <summary>
        /// Maps full transaction records. The amount shown is amount plus fee plus tip, with nulls
        /// counted as 0, formatted with the currency's decimal places and followed by the currency
        /// code.
        /// </summary>
        private List<CubeTransactionData> MapTransaction(List<TransactionData> transactions)
        {
            List<CubeTransactionData> resTransactions = new List<CubeTransactionData>();

            foreach (TransactionData transactionData in transactions)
            {
                // Null entries in the list are skipped.
                if (transactionData != null)
                {
                    int decimalFraction = CurrencyManagement.GetDecimalFraction(transactionData.CurrencyId);
                    // A fraction of 2 gives the format "N2". A converted amount of 1234.5 with
                    // currency code "XYZ" then becomes "1,234.50 XYZ" under a culture that uses a
                    // comma group separator and a dot decimal separator.
                    string precision = "N" + decimalFraction.ToString();

                    CubeTransactionData resTxn = new CubeTransactionData();
                    decimal amount = (transactionData.Amount ?? 0) + (transactionData.FeeAmount ?? 0) + (transactionData.TipAmount ?? 0);
                    resTxn.Amnt = string.Format("{0:" + precision + "} {1}", AmountConverter.ConvertFromPiaster(amount, decimalFraction), transactionData.Currency);
                    resTxn.CardNo = transactionData.CardNo == null ? string.Empty : transactionData.CardNo;
                    resTxn.Status = transactionData.ResponseCode == (int)ResponseCode.Done ? "Approved" : "Decliend";
                    resTxn.Currency = transactionData.Currency;
                    var hostComm = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == transactionData.HostRefId);
                    if (hostComm != null)
                    {
                        string message = hostComm.MessageFormat.ToString();
                    }
                    resTxn.TransType = CacheManager.Instance.WrapTransactionTypeName(transactionData.TxnTypeId, base.RequestLanguage);
                    // Blank or whitespace card numbers get no card type; otherwise the first digit
                    // selects VISA or MASTERCARD.
                    if (!string.IsNullOrWhiteSpace(transactionData.CardNo))
                    {
                        if (transactionData.CardNo.StartsWith("4"))
                        {
                            resTxn.CardType = "VISA";
                        }
                        else if (transactionData.CardNo.StartsWith("5"))
                        {
                            resTxn.CardType = "MASTERCARD";
                        }
                    }

                    // The same receipt, STAN and RRN rules as the search mapping: use the stored
                    // RRN when present, else derive the RRN from the external receipt.
                    if (transactionData.RRN != null)
                    {
                        resTxn.ReceiptNo = transactionData.ExternalReceiptNo;
                        resTxn.STAN = transactionData.STAN;
                        resTxn.RRN = transactionData.RRN.ToString();
                    }
                    else
                    {
                        resTxn.ReceiptNo = transactionData.STAN;


                        // A 36-character external receipt yields its last 6 characters as the RRN
                        // when the host is unknown or uses the Thales format.
                        if (hostComm == null || hostComm != null && hostComm.MessageFormat == Common.Constants.MessageFormat.Thales)
                        {
                            string externalReceipt = transactionData.ExternalReceiptNo;
                            if (!string.IsNullOrWhiteSpace(externalReceipt) && externalReceipt.Length == 36)
                            {
                                resTxn.RRN = externalReceipt.Substring(externalReceipt.Length - 6);
                            }
                            else
                            {
                                resTxn.RRN = transactionData.ExternalReceiptNo;
                            }
                        }
                        else
                        {
                            resTxn.RRN = transactionData.ExternalReceiptNo;
                        }
                    }

                    resTransactions.Add(resTxn);
                }
            }
            return resTransactions;
        }

        /// <summary>
        /// Both dates must match "yyyyMMddHHmm" exactly: twelve digits for year, month, day, hour
        /// and minute. A mismatch throws FormatException, which Execute reports as an internal
        /// problem.
        /// </summary>
        private SearchTransactionByDateReq ComposeSearchTxnRequest(T requestParameter)
        {
            SearchTransactionByDateReq req = new SearchTransactionByDateReq();
            DateTime dtFrom = DateTime.ParseExact(requestParameter.DateFrom, "yyyyMMddHHmm", null);
            req.startDate = dtFrom;
            DateTime dtTo = DateTime.ParseExact(requestParameter.DateTo, "yyyyMMddHHmm", null);
            req.endDate = dtTo;

            decimal merchantId;
            // A merchant id that fails to parse stays 0, so no merchant or bank filter is added.
            decimal.TryParse(requestParameter.CardAcceptorIDcode.ToString(), out merchantId);
            if (merchantId > 0)
            {
                Merchant merchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId);
                // An unknown merchant throws a plain Exception, which Execute maps to the
                // internal-problem message.
                if (merchant == null)
                {
                    throw new Exception(MwServerConstants.InvalidMerchantBank);
                }
                req.MerchantRefID = merchant.MerchantRefId;
                req.BankId = merchant.BankId;
            }
            // The terminal filter is added only for a positive terminal id.
            if (requestParameter.CardAcceptorTerminalID > 0)
            {
                req.TerminalID = requestParameter.CardAcceptorTerminalID;
            }
            // Paging and sorting values are copied unchanged for the database search to apply.
            req.DisplayLength = requestParameter.DisplayLength;
            req.DisplayStart = requestParameter.DisplayStart;
            req.SortCol = requestParameter.SortCol;
            req.SortDir = requestParameter.SortDir;

            return req;
        }

        /// <summary>
        /// The checks depend on the fetch type. A QR-number fetch needs a reference number and a
        /// positive terminal id, a last-transaction fetch needs a positive merchant id, and a date
        /// search needs a merchant id plus both date strings. Date formats are not checked here.
        /// </summary>
        private bool ValidateRequiredFields(TransactionFilterReq requestParameter)
        {
            string missFields = string.Empty;
            try
            {
                if (requestParameter.FetchType == FetchCubeTransactionType.QRNumber)
                {
                    if (string.IsNullOrEmpty(requestParameter.RetrievalRefNr) || requestParameter.CardAcceptorTerminalID <= 0)
                    {
                        missFields += "," + MwServerConstants.TxnRefNumberError;
                    }
                }
                else if (requestParameter.FetchType == FetchCubeTransactionType.LastTransaction)
                {
                    if (requestParameter.CardAcceptorIDcode <= 0)
                    {
                        missFields = "," + MwServerConstants.TxnRefNumberError;
                    }
                }
                else
                {
                    if (requestParameter.CardAcceptorIDcode <= 0)
                    {
                        missFields = "," + MwServerConstants.MerchRefNumberError;
                    }
                    if (string.IsNullOrEmpty(requestParameter.DateFrom) || string.IsNullOrEmpty(requestParameter.DateTo))
                    {
                        missFields += "," + MwServerConstants.DateIntervalNumberError;
                    }
                }
                //Check Missing Fields
                if (!string.IsNullOrWhiteSpace(missFields))
                {
                    // Strips the leading comma from the joined names, so ",A,B" becomes "A,B"
                    // before it is put into the error text.
                    missFields = missFields.Trim(',');
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, missFields));
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is recorded for Execute and logged, and the method returns false
                // instead of throwing.
                validationEx = ex;
                LogManager.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// A terminal id that does not parse becomes 0 before the replay lookup.
        /// </summary>
        private bool ValidateRequestReplay(string terminalId, string requestDateTime, long communicationLogId)
        {
            try
            {
                decimal termId;
                decimal.TryParse(terminalId, out termId);
                // A true result means the database reports this terminal and local request time as
                // already seen, so the request is rejected as a replay.
                if (CommunicationLogDBHelper.CheckRequestReplay(termId, requestDateTime))
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.RequestAlreadyExecuted);
                }

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                LogManager.LogException(ex, communicationLogId);
            }

            return false;
        }

        /// <summary>
        /// Builds the hash input from only the local transaction time and the fetch type, hashes it
        /// with the terminal secret key, and requires an exact match with the supplied hash.
        /// </summary>
        private bool ValidateRequestSecureHash(TransactionFilterReq transaction)
        {
            try
            {
                Dictionary<string, string> infoDict = new Dictionary<string, string>();
                infoDict.Add(MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);
                // The fetch type goes in as its integer value, so the hashed text holds the number
                // and not the enum name.
                infoDict.Add(MwServerConstants.FetchType, Convert.ToInt32(transaction.FetchType).ToString());
                string infoData = this.ComposeData(infoDict);

                string secureHash = string.Empty;
                try
                {
                    secureHash = SecureHash.GenerateSecureHash(infoData, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    // When generation fails, both the original error and, through the outer catch,
                    // the SecureHashError replacement are added to ListExceptionDetails.
                    this.ListExceptionDetails.Add(new ExceptionDetails(exception: ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // String inequality here is an ordinal, case-sensitive comparison, so a hash in
                // different letter case is rejected.
                if (transaction.SecureHash != secureHash)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }

                return true;
            }
            catch (Exception e)
            {
                validationEx = e;
                this.ListExceptionDetails.Add(new ExceptionDetails(exception: e));
            }

            return false;
        }

        /// <summary>
        /// Builds "key=value" pairs sorted by key, drops null or whitespace values, joins the pairs
        /// with '&amp;' and trims the trailing '&amp;'. For example, {b:"2", a:"1", c:" "} gives
        /// "a=1&amp;b=2", and a null dictionary gives an empty string.
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
            {
                return string.Empty;
            }
            string resParameters = string.Empty;
            // Sorting gives the same string for the same content whatever order the entries were
            // added in, which keeps the hash stable.
            requestParameters = requestParameters.OrderBy(pair => pair.Key).ToDictionary(pair => pair.Key, pair => pair.Value);
            foreach (KeyValuePair<string, string> pair in requestParameters)
            {
                if (pair.Value != null && !string.IsNullOrWhiteSpace(pair.Value))
                {
                    resParameters += string.Format("{0}={1}&", pair.Key, pair.Value);
                }
            }
            resParameters = resParameters.Trim('&');
            return resParameters;
        }
    }
}
