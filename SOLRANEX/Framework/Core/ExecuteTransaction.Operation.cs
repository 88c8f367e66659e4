/*
 * Holds the state of one transaction request and the steps around its host call. ExecuteOperation
 * logs the request with its card data masked and validates it. Validation fills fields with the
 * merchant, the terminal, the channel, the original transaction, the currency's digits, the card
 * forms and any duplicate. ExecuteOperation then books the shadow balance and calls Execute, and
 * the routing, storing, batch, notification and tokenization helpers below read and update those
 * fields. A failure in validation or booking is not thrown at once; it is kept in isRequestValid
 * and validationEx. The fields are never reset, so an instance carries the state of a single
 * request.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.InvoiceCloudMessages;
using Common.Message.Framework.core;
using Common.Message.IntegrationMessages;
using Common.Message.BalanceManagement;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.Adapters;
using SOLRANEX.CubeManagement.Invoice;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TransactionType = Common.Constants.TransactionType;

namespace Framework.Core
{
    /// <summary>
    /// The transaction operation's state and steps that Execute (ExecuteTransaction.cs) and the host helpers
    /// (ExecuteTranscationBase.cs) use: the validation of the request (merchant, terminal, secure hash, duplicate),
    /// the call of the host through its message adapter, the stored transaction, the shadow balance, the terminal
    /// batch and the notifications.
    /// </summary>
    public partial class ExecuteTransaction<T, R>
    {
        #region State

        /// <summary>
        /// Left true only when validation passed and the shadow booking did not throw.
        /// </summary>
        private bool isRequestValid;
        /// <summary>
        /// The failure behind an invalid request; ThrowExceptionForInvalidRequest turns it into the
        /// exception raised.
        /// </summary>
        private Exception validationEx;
        /// <summary>
        /// Id of the request's communication log. Helpers log their exceptions against it, and the
        /// second save in ExecuteOperation overwrites it.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// The merchant's bank, set during validation; per-bank configuration lookups (AutoBatch,
        /// multi-refund, local time zone) take it.
        /// </summary>
        private long? bankId;
        private Merchant transactionMerchant;
        private Terminal transactionTerminal;
        /// <summary>
        /// Starts empty so helpers can read it even when validation stopped before the channel was
        /// fetched.
        /// </summary>
        private FetchMerchantChannelRes merchantChannel = new FetchMerchantChannelRes();
        /// <summary>
        /// The duplicate found during validation or the row StoreTransactionInDB saved. While it is
        /// set, BookShadowBalance books nothing and IsLogTransaction answers false.
        /// </summary>
        private Transaction currentTransaction;
        /// <summary>
        /// Loaded only when the request names OriginalTransactionId. It routes voids and refunds,
        /// feeds refund totals and the shadow request, and gives the CyberSource original number.
        /// </summary>
        private Transaction originalTrxn;
        private TerminalMerchantBatch transactionBatch;
        /// <summary>
        /// Kept from the booking so ShadowBalanceSuccess or ShadowBalanceFail can settle the same
        /// request.
        /// </summary>
        private ValidateShadowBalanceReq shadowBalanceReq;
        private bool isAutoBatch;
        /// <summary>
        /// True between a successful booking and its settlement; both settling methods clear it, so
        /// a second call does nothing.
        /// </summary>
        private bool isShadowUpdated;
        /// <summary>
        /// Digits after the point of the request's currency; 2 until validation reads it, the same
        /// default CurrencyManagement uses for unknown currencies.
        /// </summary>
        private int decimalFraction = 2;
        private string maskedCardNo;
        private string encryptedCardNo;
        private string invoiceReference1;
        private string invoiceReference3;

        protected int TxnTypeId { get; set; }

        /// <summary>
        /// Set to the stored transaction's id just before user notifications; tokenization saves it
        /// as the token's original transaction.
        /// </summary>
        protected long braroNiaRefNo { get; set; }

        protected string ExtraInformation { get; set; }

        protected string MPGSOrderId { get; set; }

        protected string MPGSTrxnId { get; set; }

        protected string MPGSAuthCode { get; set; }

        /// <summary>The merchant's tokenization account, when the card is to be saved.</summary>
        public TokenizationAccount TokenizationAccount { get; set; }

        /// <summary>The transaction type is a refund (it debits the merchant).</summary>
        protected bool IsRefund
        {
            // Looked up in the cached types on every read. A TxnTypeId not in the list (0 before
            // BookShadowBalance sets it) reads as not a refund.
            get
            {
                var transactionType = CacheManager.Instance.TransactionTypesList?.FirstOrDefault(x => x.TransactionTypeId == TxnTypeId);
                return transactionType != null && transactionType.IsRefund;
            }
        }

        #endregion

        #region Request

        public override R ExecuteOperation(T requestParameter)
        {
            R responseParameter = new R();
            // A null request is answered at once, with ActionCode "30" and no communication log.
            if (requestParameter == null)
            {
                isRequestValid = false;
                validationEx = new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                responseParameter.ActionCode = "30";
                responseParameter.MWMessage = MwServerConstants.InvalidRequest;
                return responseParameter;
            }

            // Logged before validation, so a refused request still leaves a log row. On a fresh
            // instance the merchant, terminal and transaction ids of that row are still empty.
            LogInternalRequest(requestParameter, out currCommunicationLog);
            isRequestValid = ValidateTransactionRequest(requestParameter);
            if (isRequestValid)
            {
                try
                {
                    // Booked only after validation passed. A throw here (such as a limit check)
                    // turns the request invalid, and Execute receives it that way.
                    BookShadowBalance(requestParameter);
                }
                catch (Exception ex)
                {
                    isRequestValid = false;
                    validationEx = ex;
                }
            }

            // Runs for valid and invalid requests alike; it decides the answer of a refused
            // request.
            Execute(requestParameter, responseParameter);
            // A null InternalResponse means Execute did not record the answer itself, so it is
            // logged here.
            if (InternalResponse == null)
            {
                // the answer to the terminal joins its request in the communication log (the card number masked)
                var pan = responseParameter.PAN;
                responseParameter.PAN = pan.MaskCard();
                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                // The clear PAN goes back after serializing so the caller gets the answer
                // unchanged.
                responseParameter.PAN = pan;
                // Saved again now that the merchant, terminal and transaction may be known; the id
                // it answers replaces currCommunicationLog.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
            }

            return responseParameter;
        }

        /// <summary>
        /// Loads the merchant, terminal, channel and original transaction of the request and checks them, its
        /// required fields and its secure hash. A failure is kept in validationEx.
        /// </summary>
        private bool ValidateTransactionRequest(T requestParameter)
        {
            // Every check sits inside one try, so any exception, database errors included, becomes
            // a refusal instead of escaping ExecuteOperation.
            try
            {
                // All missing fields are gathered and reported together in one message, joined by
                // commas.
                var missing = new List<string>();
                if (string.IsNullOrWhiteSpace(requestParameter.CardAcceptorIDcode)) missing.Add(MwServerConstants.CardAcceptorIDcode);
                if (string.IsNullOrWhiteSpace(requestParameter.CardAcceptorTerminalID)) missing.Add(MwServerConstants.CardAcceptorTerminalID);
                if (string.IsNullOrWhiteSpace(requestParameter.MessageTypeID)) missing.Add(MwServerConstants.MessageTypeID);
                if (string.IsNullOrWhiteSpace(requestParameter.ProcessingCode)) missing.Add(MwServerConstants.ProcessingCode);
                // The hash is required only when the operation is not anonymous.
                if (!AllowAnonymous && string.IsNullOrWhiteSpace(requestParameter.SecureHash)) missing.Add(MwServerConstants.SecureHash);
                if (missing.Any())
                {
                    throw new SOLRANEXSystemException(MwServerConstants.RequestFieldsRequiredError + ": " + string.Join(",", missing));
                }

                decimal merchantId;
                decimal terminalId;
                // Both ids must parse as numbers; they are looked up as decimals.
                if (!decimal.TryParse(requestParameter.CardAcceptorIDcode, out merchantId) || !decimal.TryParse(requestParameter.CardAcceptorTerminalID, out terminalId))
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }

                transactionMerchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId, false);
                if (transactionMerchant == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
                }

                transactionTerminal = TerminalDBHelper.GetTerminalByTerminalId(terminalId);
                if (transactionTerminal == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
                }

                // The terminal must be linked to this merchant, not just exist.
                if (TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(transactionTerminal.NodeId, transactionMerchant.MerchantRefId) == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
                }

                // TerminalLogin opens the merchant's batch on the terminal; settling closes it until the next sign-in.
                var batch = TerminalMerchantBatchDBHelper.GetTerminalMerchantBatch(transactionMerchant.MerchantRefId, transactionTerminal.NodeId);
                // POS requests need the merchant's batch on the terminal to be open; web requests
                // skip this check.
                if (!requestParameter.IsWebRequest && (batch == null || batch.Status != (int)BatchStatus.Open))
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotSignedIn);
                }

                // Any request, web requests included, joins the batch the database holds when it
                // names none. A BatchID the terminal sent is kept. Example: batch 12 gives "12".
                if (batch != null && string.IsNullOrWhiteSpace(requestParameter.BatchID))
                {
                    requestParameter.BatchID = batch.BatchId.ToString("0"); // the transaction joins the open batch
                }

                bankId = transactionMerchant.BankId;

                // Checked only after the merchant is loaded, because the key comes from the
                // merchant record.
                if (!AllowAnonymous && !IsSecureHashValid(requestParameter))
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.SecureHashError);
                }

                // Fetched anonymously with the loaded merchant; a null result is replaced by an
                // empty channel.
                merchantChannel = new FetchMerchantChannel { AllowAnonymous = true }.ExecuteOperation(new FetchMerchantChannelReq { Merchant = transactionMerchant }) ?? new FetchMerchantChannelRes();

                if (requestParameter.OriginalTransactionId.HasValue)
                {
                    originalTrxn = TransactionDBHelper.GetTransaction(requestParameter.OriginalTransactionId.Value);
                }

                // An unknown or non-numeric currency code gives 2 digits.
                decimalFraction = CurrencyManagement.GetDecimalFraction(requestParameter.CurrencyCodeTrxn);
                maskedCardNo = requestParameter.PAN.MaskCard();
                encryptedCardNo = string.IsNullOrWhiteSpace(requestParameter.PAN) ? null : RC4DataEncryption.EncryptData(requestParameter.PAN);

                bool autoBatch;
                // Auto batch needs the bank's parameter to parse as a bool and be true, and the
                // request must not be a web request. "True" passes; "1" fails to parse and means
                // false.
                isAutoBatch = bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.AutoBatch, bankId), out autoBatch) && autoBatch && !requestParameter.IsWebRequest;

                // Run last, after every check. Its result, null or a stored transaction, is kept
                // and validation still succeeds either way.
                currentTransaction = FindDuplicateTransaction(requestParameter);
                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex; // Execute logs it (once) when it refuses the request
                return false;
            }
        }

        /// <summary>The secure hash of the terminal/merchant ids and local time, with the terminal's (or the Cube's) secret key.</summary>
        private bool IsSecureHashValid(T requestParameter)
        {
            // The merchant's stored key is decrypted; a merchant without one is checked against
            // the Cube's fixed terminal key.
            var secretKey = !string.IsNullOrWhiteSpace(transactionMerchant.MerchantSecureKey)
                ? RC4DataEncryption.DecryptData(transactionMerchant.MerchantSecureKey)
                : MwServerConstants.TerminalSecretKey;
            // Only these five fields are hashed, so the amount and the card are not covered by the
            // hash.
            var data = new Dictionary<string, string>
            {
                { MwServerConstants.CardAcceptorIDcode, requestParameter.CardAcceptorIDcode },
                { MwServerConstants.CardAcceptorTerminalID, requestParameter.CardAcceptorTerminalID },
                { MwServerConstants.DateTimeLocalTrxn, requestParameter.DateTimeLocalTrxn },
                { MwServerConstants.MessageTypeID, requestParameter.MessageTypeID },
                { MwServerConstants.ProcessingCode, requestParameter.ProcessingCode }
            };
            // Letter case of the hash sent does not matter.
            return string.Equals(SecureHash.GenerateSecureHash(SecureHash.ComposeData(data), secretKey), requestParameter.SecureHash, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A transaction already stored for the same terminal, STAN and local time (a repeated request).</summary>
        private Transaction FindDuplicateTransaction(T requestParameter)
        {
            // A request without a STAN, or a web request, is never treated as a repeat.
            if (string.IsNullOrWhiteSpace(requestParameter.SystemTraceNr) || requestParameter.IsWebRequest)
            {
                return null;
            }

            // Only the latest transaction of this merchant and terminal is compared, so a repeat
            // of an older one is not found.
            var last = TransactionDBHelper.GetLastTransactionByMerchId(transactionMerchant.MerchantId, transactionTerminal.TerminalId);
            // Example: the last row has STAN "000123" and amount 50 and was stored 10 minutes ago.
            // A request with "000123" and "50" matches, while STAN "123" does not, because the
            // STANs are compared as exact strings. The time is measured against the server's
            // current time, and after 30 minutes nothing matches.
            if (last != null && last.STAN == requestParameter.SystemTraceNr && last.Amount == ParseAmount(requestParameter.AmountTrxn)
                && (last.Date.HasValue && (DateTime.Now - last.Date.Value).TotalMinutes < 30))
            {
                return last;
            }

            return null;
        }

        private void ThrowExceptionForInvalidRequest()
        {
            // A business exception is rethrown as it is, so FillErrorMessage shows its own text;
            // any other failure is wrapped as InvalidRequest with the cause inside.
            if (validationEx is SOLRANEXBusinessException)
            {
                throw validationEx;
            }

            throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
        }

        /// <summary>A financial request must carry a positive amount that the terminal's channel accepts.</summary>
        private void ValidateTransactionAmount(T requestParameter)
        {
            // 0800 and 0500 messages and balance inquiries carry no amount to check.
            if (requestParameter.MessageTypeID == MessageTypeConstants.MT0800 || requestParameter.MessageTypeID == MessageTypeConstants.MT0500
                || (requestParameter.ProcessingCode ?? string.Empty).StartsWith(ProcessingCodeConstants.BalanceInquiry))
            {
                return;
            }

            // Unparsable or non-positive amounts fail: "abc" parses to 0 and "-5" to -5.
            if (ParseAmount(requestParameter.AmountTrxn) <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AmountNotValid);
            }
        }

        private void CheckStatusForOrderOrInvoiceStatus(T requestParameter)
        {
            // An Invoice Cloud notify request must name its invoice.
            if (requestParameter.IsICNotify && string.IsNullOrWhiteSpace(requestParameter.InvoiceNo))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvoiceId);
            }
        }

        private void SetTokenizationAccount()
        {
            // Null when the merchant has no tokenization account.
            TokenizationAccount = transactionMerchant != null && transactionMerchant.TokenizationAccountId.HasValue
                ? TokenizationAccountDBHelper.GetTokenizationAccount(transactionMerchant.TokenizationAccountId.Value)
                : null;
        }

        #endregion

        #region Routing

        /// <summary>
        /// Sends the transaction to its host (requestParameter.HostID) through the host's message adapter and puts the
        /// host's answer in responseParameter; RoutingResult.Failure when the host did not answer. Answers the receipt token.
        /// </summary>
        private string HostCallExecute(T requestParameter, R responseParameter, long communicationLogId, long? bankId)
        {
            string receiptToken = null;
            // HostID must already be chosen (by the routing helpers or by the request); an unknown
            // id is refused as a business error.
            HostsCommunicator host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostID == requestParameter.HostID);
            if (host == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.HostNotExist);
            }

            CheckMotoFlag(requestParameter);
            CheckMerchantForMPGS(requestParameter, host);

            // NPS requests check the connection and fill their data first. A refund whose original
            // is known returns from the NPS refund path without using an adapter, with the
            // response's HostID set beforehand.
            if (host.MessageFormat == MessageFormat.NPS)
            {
                CheckNPSConnectionStatus();
                FillDataForNPS(requestParameter, bankId);
                if (TxnTypeId == (int)TransactionType.REFUND && originalTrxn != null)
                {
                    responseParameter.HostID = requestParameter.HostID;
                    return CallRefundSaleForNPS(requestParameter, receiptToken);
                }
            }

            // The adapter gets the whole request context, because its checks and conversions read
            // the merchant, terminal, channel and flags.
            MessagesAdapter adapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
            adapter.Host = host;
            adapter.TransactionMerchant = transactionMerchant;
            adapter.TransactionTerminal = transactionTerminal;
            adapter.MerchantChannel = merchantChannel;
            adapter.IsWebRequest = requestParameter.IsWebRequest;
            adapter.IsAutoBatch = isAutoBatch;
            adapter.CommunicationLogId = communicationLogId;
            adapter.RequestLanguage = RequestLanguage;
            adapter.TransactionTypeId = TxnTypeId;

            AdditionalConfigurations configurations = null;
            // Authorization requests are adjusted before the configuration is composed from the
            // merchant, bank and host.
            if (adapter is MPGSMessagesAdapter) // MPGS and the gateways spoken through its API (MiGS, Apple Pay)
            {
                if (TxnTypeId == (int)TransactionType.AUTHORIZATION)
                {
                    UpdateReqIfTxnAuthrizationForMPGS(requestParameter);
                }

                configurations = ComposeMPGSConfg(requestParameter, transactionMerchant.MerchantRefId, bankId, host.HostRefId);
            }
            else if (host.MessageFormat == MessageFormat.CyberSource)
            {
                // REFUND maps to Refund, VOID_SALE to VoidSale, and every other type to Sale.
                adapter.CyberSourceTxnTypeId = TxnTypeId == (int)TransactionType.REFUND ? CyberSourceConstants.TrasnactionType.Refund
                    : TxnTypeId == (int)TransactionType.VOID_SALE ? CyberSourceConstants.TrasnactionType.VoidSale : CyberSourceConstants.TrasnactionType.Sale;
                configurations = ComposeCyberSourceConfg(host.HostRefId, adapter.CyberSourceTxnTypeId);
            }

            // The adapter's own terminal and merchant check runs before anything is sent.
            if (!adapter.CheckTerminalWithMerchant(requestParameter))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotMerchant);
            }

            ExternalRequestBase externalRequest = adapter.ConvertToExternalRequest(requestParameter, host.MessageFormat);
            // The request is serialized for the log before sending, so it is kept even if sending
            // throws.
            ExternalRequest = JsonConvert.SerializeObject(externalRequest);
            // The overload with configurations is used only when the gateway branch above built
            // one.
            ExternalResponseBase externalResponse = configurations != null ? host.SendMessage(externalRequest, configurations) : host.SendMessage(externalRequest);
            // Exceptions the adapter met are collected whether or not the host answered.
            ListExceptionDetails.AddRange(adapter.ListExceptionLogs.Select(e => new ExceptionDetails(e)));
            // No answer means RoutingResult.Failure and a null token; the rest of the response is
            // left as it was.
            if (externalResponse == null)
            {
                responseParameter.RoutingResult = RoutingResult.Failure;
                return null;
            }

            ExternalResponse = JsonConvert.SerializeObject(externalResponse);
            adapter.ConvertFromExternalResponse(externalResponse, responseParameter);
            // The adapter may set a result itself; only one left at None becomes Success.
            if (responseParameter.RoutingResult == RoutingResult.None)
            {
                responseParameter.RoutingResult = RoutingResult.Success;
            }

            responseParameter.HostID = requestParameter.HostID;
            if (host.MessageFormat == MessageFormat.MPGS)
            {
                // For MPGS the AuthCode wins over ApprovalCode.
                MPGSAuthCode = responseParameter.AuthCode ?? responseParameter.ApprovalCode;
            }

            // The external receipt token is preferred; without it the retrieval reference number
            // serves.
            receiptToken = !string.IsNullOrWhiteSpace(responseParameter.ExternalReceiptToken) ? responseParameter.ExternalReceiptToken : responseParameter.RetrievalRefNr;
            return receiptToken;
        }

        /// <summary>The merchant's CyberSource account on the host (decrypted) and the call to make; a refund or void names the
        /// CyberSource id of its original payment.</summary>
        private CybersourceConfigurations ComposeCyberSourceConfg(int hostRefId, CyberSourceConstants.TrasnactionType txnType)
        {
            // The account is the channel's one for this host reference; a merchant without one is
            // refused.
            var account = merchantChannel.CyberSourceAccountId.FirstOrDefault(a => a.HostRefId == hostRefId);
            if (account == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.CyberSourceNotExist);
            }
            // The credentials stored encrypted are decrypted here. TranactionNo is null when there
            // is no original transaction, as for a sale.
            return new CybersourceConfigurations
            {
                CyberMerchantId = RC4DataEncryption.DecryptData(account.MerchantId),
                CyberSourceKeyId = RC4DataEncryption.DecryptData(account.KeyId),
                CyberSourceSecretKey = RC4DataEncryption.DecryptData(account.SecretKey),
                IsWebRequest = true,
                TxnTypeId = txnType,
                TranactionNo = originalTrxn == null ? null : originalTrxn.ExternalReceiptNo
            };
        }

        /// <summary>A void or refund goes to the host of its original transaction.</summary>
        private void UpdateHostIdByOriginalTrxn(T requestParameter, BankConfiguration bankConfiguration)
        {
            // Applies only when no host is chosen yet (HostID 0 or less) and the original recorded
            // its host. An original host missing from the list leaves HostID unchanged.
            if (requestParameter.HostID > 0 || originalTrxn == null || !originalTrxn.HostRefId.HasValue)
            {
                return;
            }

            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostRefId == originalTrxn.HostRefId.Value);
            if (host != null)
            {
                requestParameter.HostID = host.HostID;
            }
        }

        /// <summary>The host of the card's BIN from the bank's transaction routes (the merchant's own routes first).</summary>
        private void CheckTransactionRoutsWithUpdateHostId(T requestParameter, int merchantRefIdForSupportServices)
        {
            var pan = requestParameter.PAN;
            if (string.IsNullOrWhiteSpace(pan) && !string.IsNullOrWhiteSpace(requestParameter.Track2Data))
            {
                // Without a PAN the part of Track2 before its separator serves:
                // "4111111111111111=2512…" gives "4111111111111111".
                pan = requestParameter.Track2Data.Split('=', 'D', 'd').FirstOrDefault();
            }

            // Fewer than six digits means no routing, and HostID stays as it was.
            if (string.IsNullOrWhiteSpace(pan) || pan.Length < 6)
            {
                return;
            }

            // The first six digits are the BIN ("411111"). Only the first route returned is used.
            var routes = TransactionRouteDBHelper.GetTransactionRoutes(pan.Substring(0, 6), bankId, merchantRefIdForSupportServices);
            var route = routes?.FirstOrDefault();
            if (route == null)
            {
                return;
            }

            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostRefId == route.HostRefId);
            if (host != null)
            {
                requestParameter.HostID = host.HostID;
            }
        }

        /// <summary>The host exists, is enabled for the bank and (checkMerchant) the merchant is enabled for its gateway.</summary>
        private bool ValidateHostWithBankConfg(int hostId, bool isWebRequest, BankConfiguration bankConfiguration, Merchant merchant, bool checkMerchant = true)
        {
            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostID == hostId);
            // An unknown host or a missing bank configuration is refused.
            if (host == null || bankConfiguration == null)
            {
                return false;
            }

            var bankHosts = BankHostsDBHelper.GetBankHostByBankId(bankConfiguration.BankId);
            // The host must be one of the bank's hosts, matched by host reference id.
            if (bankHosts == null || !bankHosts.Any(b => b.HostRefId == host.HostRefId))
            {
                return false;
            }

            // Without the merchant check, or without a merchant, bank membership is enough.
            if (!checkMerchant || merchant == null)
            {
                return true;
            }

            // Gateway formats need the merchant's flag for that gateway; any other format passes.
            switch (host.MessageFormat)
            {
                case MessageFormat.MPGS:
                    return merchant.IsMPGS;
                case MessageFormat.MiGS:
                    return merchant.IsMIGS;
                case MessageFormat.CyberSource:
                    return merchant.IsCyberSource;
                case MessageFormat.EPG:
                    return merchant.IsEPG;
                case MessageFormat.NPS:
                    return merchant.IsMeeza;
                default:
                    return true;
            }
        }

        #endregion

        #region Transaction

        /// <summary>A new transaction, not the upload of one already stored (batch upload, 0320).</summary>
        private bool IsLogTransaction(T requestParameter, HostsCommunicator host)
        {
            // A request found as a duplicate is not stored again.
            return currentTransaction == null && requestParameter.MessageTypeID != MessageTypeConstants.MT0320;
        }

        /// <summary>Stores the transaction with the host's answer; answers its id.</summary>
        private long StoreTransactionInDB(T requestParameter, R responseParameter, string receiptToken, int notificationStatus, out DateTime? transactionDateTime, out decimal? trxAmount, out string trxCurrencyCode)
        {
            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostID == requestParameter.HostID);
            int responseCode;
            // ActionCode is tried first, then TxnResponseCode, and 100 when neither parses.
            // Example: ActionCode "05" gives 5; a null ActionCode with TxnResponseCode "0" gives
            // 0.
            if (!int.TryParse(responseParameter.ActionCode, out responseCode) && !int.TryParse(responseParameter.TxnResponseCode, out responseCode))
            {
                responseCode = 100;
            }

            decimal rrn;
            short currencyId;
            int batchNo;
            // Dates use the bank's time zone. Numeric fields that fail to parse (currency, RRN,
            // batch, fee, tip) are stored as null, and the amount as 0.
            var transaction = new Transaction
            {
                Date = GetDateTimeZone(null, bankId),
                Amount = ParseAmount(requestParameter.AmountTrxn),
                CurrencyId = short.TryParse(requestParameter.CurrencyCodeTrxn, out currencyId) ? currencyId : (short?)null,
                MerchantId = transactionMerchant?.MerchantId,
                MerchantRefId = transactionMerchant?.MerchantRefId,
                MerchantName = transactionMerchant?.MerchantName,
                AggregatorId = transactionMerchant?.AggregatorId,
                TerminalId = transactionTerminal != null ? transactionTerminal.TerminalId : 0,
                TerminalNodeId = transactionTerminal?.NodeId,
                CardNo = maskedCardNo,
                CardHolderName = requestParameter.CardHolderName,
                Mobile = requestParameter.MobileNo,
                Email = requestParameter.email,
                ResponseCode = responseCode,
                AuthCode = responseParameter.ApprovalCode ?? responseParameter.AuthCode,
                RRN = decimal.TryParse(responseParameter.RetrievalRefNr, out rrn) ? rrn : (decimal?)null,
                HostDate = responseParameter.DateTime,
                STAN = responseParameter.SystemTraceNr ?? requestParameter.SystemTraceNr,
                URN = requestParameter.MerchantReference,
                ExternalReceiptNo = responseParameter.TransactionNo ?? responseParameter.RetrievalRefNr,
                ReceiptToken = receiptToken,
                BatchNo = int.TryParse(requestParameter.BatchID, out batchNo) ? batchNo : (int?)null,
                HostRefId = host?.HostRefId,
                TxnTypeId = TxnTypeId,
                IsRefund = IsRefund,
                OriginalTxnId = requestParameter.OriginalTransactionId,
                FeeAmount = ParseNullableAmount(requestParameter.FeeAmount),
                TipAmount = ParseNullableAmount(requestParameter.TipAmount),
                Reported = notificationStatus,
                InvoiceNumber = requestParameter.InvoiceNo,
                InvoiceReference1 = invoiceReference1,
                InvoiceReference3 = invoiceReference3,
                ExtraInformation = ExtraInformation,
                OrderId = requestParameter.OrderId ?? MPGSOrderId,
                ApplicationId = requestParameter.ApplicationID,
                ApplicationLabel = requestParameter.ApplicationLabel,
                ApplicationName = requestParameter.ApplicationName,
                PosConditionCode = requestParameter.POSCondCode,
                EncryptedTrach2 = string.IsNullOrWhiteSpace(requestParameter.Track2Data) ? null : RC4DataEncryption.EncryptData(requestParameter.Track2Data),
                IsOfflinePinValid = requestParameter.isOfflinePinValid
            };

            // currentTransaction is set to the saved row so later communication logs carry its id.
            transaction.ID = TransactionDBHelper.SaveTransaction(transaction);
            currentTransaction = transaction;
            // Approved only when ActionCode equals the success code exactly; TxnResponseCode is
            // not considered here.
            bool approved = responseParameter.ActionCode == MiGSConstants.SuccessActionCode;

            // An approved refund adds its amount to the original's refunded total, which
            // CheckTransactionForRefund compares with the original amount. Example: original 100,
            // refunded 30 so far, this refund 20 gives 50.
            if (approved && IsRefund && originalTrxn != null)
            {
                originalTrxn.IsRefunded = true;
                originalTrxn.TotalAmountRefunded += transaction.Amount.GetValueOrDefault();
                TransactionDBHelper.SaveTransaction(originalTrxn);
            }

            if (approved && host != null && host.MessageFormat == MessageFormat.NPS)
            {
                SaveNPSTransactionDetails(requestParameter, responseParameter, transaction.ID, merchantChannel.Enforce3DSecure);
            }

            // the users are told of a transaction of a lookup type (a balance inquiry has none and moves no money)
            if (approved && transactionMerchant != null && transactionTerminal != null
                && CacheManager.Instance.TransactionTypesList.Any(t => t.TransactionTypeId == TxnTypeId))
            {
                // Set before notifying, so notifications and a later token save refer to this row.
                braroNiaRefNo = transaction.ID;
                try
                {
                    // A failed notification is logged and does not undo the stored transaction.
                    AddNotificationAndPushNotificationForUser(requestParameter, maskedCardNo);
                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex, currCommunicationLog);
                }
            }

            // The outs hand the stored date, amount and currency to the caller for later
            // notifications.
            transactionDateTime = transaction.Date;
            trxAmount = transaction.Amount;
            trxCurrencyCode = requestParameter.CurrencyCodeTrxn;
            return transaction.ID;
        }

        /// <summary>The STAN of the answer as six digits.</summary>
        private void UpdateStanFormatForResponse(T requestParameter, R responseParameter)
        {
            // The host's STAN is preferred over the request's.
            var stan = string.IsNullOrWhiteSpace(responseParameter.SystemTraceNr) ? requestParameter.SystemTraceNr : responseParameter.SystemTraceNr;
            // "42" becomes "000042". Longer values are not cut, and blank ones stay as they are.
            responseParameter.SystemTraceNr = string.IsNullOrWhiteSpace(stan) ? stan : stan.Trim().PadLeft(6, '0');
        }

        #endregion

        #region Shadow balance

        /// <summary>Books the amount of a financial transaction on the merchant's shadow balance before the host is called.</summary>
        private void BookShadowBalance(T requestParameter)
        {
            // Reversals, 0800 and 0500 messages and duplicates are not booked, so a repeated
            // request never books twice.
            if (requestParameter.MessageTypeID == MessageTypeConstants.MT0400 || requestParameter.MessageTypeID == MessageTypeConstants.MT0800 || requestParameter.MessageTypeID == MessageTypeConstants.MT0500 || currentTransaction != null)
            {
                return;
            }

            // The type comes from the numeric message type and processing code ("0200" gives 200).
            // Non-numeric codes throw here, which ExecuteOperation turns into an invalid request.
            TxnTypeId = CacheManager.Instance.WrapTransactionLookup(int.Parse(requestParameter.MessageTypeID), int.Parse(requestParameter.ProcessingCode), requestParameter.isOfflinePinValid ?? false, null);
            if (TxnTypeId == 0)
            {
                return; // no financial type (a balance inquiry): the merchant's balance does not move
            }

            // The amount is sent as invariant text such as "150.5", with no MDR.
            shadowBalanceReq = new ValidateShadowBalanceReq
            {
                CurrencyId = CurrencyId(requestParameter),
                CurrentMerchant = transactionMerchant,
                TerminalId = transactionTerminal.TerminalId.ToString("0"),
                TxnTypeId = TxnTypeId,
                TxnAmount = ParseAmount(requestParameter.AmountTrxn).ToString(CultureInfo.InvariantCulture),
                MDRValue = 0,
                Transaction = originalTrxn
            };
            // The flag is set only after the limit check returns, so a failing check leaves
            // nothing to release.
            new ValidateShadowBalance().ShadowBalanceCheckLimit(shadowBalanceReq);
            isShadowUpdated = true;
        }

        private void ShadowBalanceSuccess(T requestParameter, R responseParameter, long transactionId, int merchantRefId)
        {
            // Nothing booked means nothing to confirm.
            if (!isShadowUpdated || shadowBalanceReq == null)
            {
                return;
            }

            shadowBalanceReq.TrxnId = transactionId;
            // With a delivery part the net amount excludes it: 120 with delivery 20 confirms a net
            // of 100.
            if (requestParameter.MomoPayOrderTotalDeliveryAmount > 0)
            {
                shadowBalanceReq.NetAmount = ParseAmount(requestParameter.AmountTrxn) - requestParameter.MomoPayOrderTotalDeliveryAmount;
                shadowBalanceReq.IsSetNetAmount = true;
            }

            new ValidateShadowBalance().ShadowBalanceSuccess(shadowBalanceReq, false);
            // Cleared so a second confirmation or a later ShadowBalanceFail does nothing.
            isShadowUpdated = false;
        }

        private void ShadowBalanceFail(T requestParameter, int merchantRefId)
        {
            if (!isShadowUpdated || shadowBalanceReq == null)
            {
                return;
            }

            // Releases the booking of a request that did not go through; cleared in the same way
            // so the release runs once.
            new ValidateShadowBalance().ShadowBalanceFail(shadowBalanceReq);
            isShadowUpdated = false;
        }

        #endregion

        #region Batch

        /// <summary>The open batch of the terminal for the merchant (a new one when none is open); the request is put in it.</summary>
        private void CheckTransactionBatch(T requestParameter, R responseParameter)
        {
            // A closed batch is followed by the next number; with none at all, numbering starts at
            // 1. Example: closed batch 7 gives a new open batch 8.
            transactionBatch = TerminalMerchantBatchDBHelper.GetTerminalMerchantBatch(transactionMerchant.MerchantRefId, transactionTerminal.NodeId);
            if (transactionBatch == null || transactionBatch.Status != (int)BatchStatus.Open)
            {
                var batchId = transactionBatch != null ? transactionBatch.BatchId + 1 : 1;
                transactionBatch = new TerminalMerchantBatch
                {
                    MerchantRefId = transactionMerchant.MerchantRefId,
                    NodeId = transactionTerminal.NodeId,
                    BatchId = batchId,
                    Status = (int)BatchStatus.Open,
                    OpenDate = DateTime.Now
                };
                TerminalMerchantBatchDBHelper.SaveTerminalMerchantBatch(transactionBatch);
            }

            // BatchID is filled only when the request names none.
            if (string.IsNullOrWhiteSpace(requestParameter.BatchID))
            {
                requestParameter.BatchID = transactionBatch.BatchId.ToString("0");
            }
        }

        private void CloseTerminalBatch(R responseParameter)
        {
            // Must follow CheckTransactionBatch, which loads transactionBatch.
            transactionBatch.Status = (int)BatchStatus.Closed;
            transactionBatch.CloseDate = DateTime.Now;
            TerminalMerchantBatchDBHelper.SaveTerminalMerchantBatch(transactionBatch);
        }

        /// <summary>The host did not accept the settlement totals: the terminal is told to reconcile (action code 95).</summary>
        private void FillResponseIfSettlementNotSucess(R responseParameter)
        {
            responseParameter.ActionCode = "95";
            responseParameter.Message = MwServerConstants.InvalidBatch;
        }

        /// <summary>Uploads the batch to the host (batch upload after an unbalanced settlement), in the background.</summary>
        private void UploadBatchAutomaticWithSettlementAsync(T requestParameter, R responseParameter)
        {
            // An unknown host means no upload.
            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostID == requestParameter.HostID);
            if (host == null)
            {
                return;
            }

            // Runs in the background without waiting, so the settlement answer does not depend on
            // the upload; its failures are only logged.
            Task.Run(() =>
            {
                try
                {
                    // Only ISO adapters send a batch; for other formats nothing is sent.
                    var adapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat) as ISOMessagesAdapter;
                    if (adapter != null)
                    {
                        adapter.Host = host;
                        adapter.TransactionMerchant = transactionMerchant;
                        adapter.TransactionTerminal = transactionTerminal;
                        adapter.SendBatch(requestParameter, host.MessageFormat);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex, currCommunicationLog);
                }
            });
        }

        /// <summary>Records the settlement of the terminal's batch (a background job).</summary>
        public void StoreSettlementInDB(T requestParameter, Merchant merchant, Terminal terminal)
        {
            var batch = TerminalMerchantBatchDBHelper.GetTerminalMerchantBatch(merchant.MerchantRefId, terminal.NodeId);
            // Only an open batch becomes Settled; a closed or missing one is left alone.
            if (batch != null && batch.Status == (int)BatchStatus.Open)
            {
                batch.Status = (int)BatchStatus.Settled;
                batch.CloseDate = DateTime.Now;
                TerminalMerchantBatchDBHelper.SaveTerminalMerchantBatch(batch);
            }
        }

        #endregion

        #region Notifications

        /// <summary>Notifies the merchant (and aggregator) of the transaction and stores the result in Transaction.Reported (a background job).</summary>
        public void Notify(T requestParameter, R responseParameter, long transactionId, DateTime? transactionDateTime, int txnTypeId, string maskedCardNo, Merchant merchant, Terminal terminal, string notifyURL, string notifySecretKey, string aggNotifyURL, string aggNotifySecretKey, string notificationLanguage)
        {
            // The result of CheckNotification is written to the stored transaction, which is read
            // again from the database first.
            var status = CheckNotification(requestParameter, responseParameter, transactionId, transactionDateTime, txnTypeId, maskedCardNo, merchant, terminal, notifyURL, notifySecretKey, aggNotifyURL, aggNotifySecretKey);
            var transaction = TransactionDBHelper.GetTransaction(transactionId);
            if (transaction != null)
            {
                transaction.Reported = (int)status;
                TransactionDBHelper.SaveTransaction(transaction);
            }
        }

        /// <summary>Tells Invoice Cloud the invoice was paid by this transaction.</summary>
        private void NotifyInvoicePayment(R responseParameter, T requestParameter, long transactionId)
        {
            try
            {
                long amount;
                // The amount is taken as a whole number; text that does not parse leaves 0.
                long.TryParse(requestParameter.AmountTrxn, out amount);
                // Failures are logged and not thrown, so the payment's answer is unaffected.
                new NotifyInvoice { AllowAnonymous = true }.ExecuteOperation(new NotifyInvoiceReq
                {
                    CardAcceptorIDcode = requestParameter.CardAcceptorIDcode,
                    CardAcceptorTerminalID = requestParameter.CardAcceptorTerminalID,
                    DateTimeLocalTrxn = requestParameter.DateTimeLocalTrxn,
                    AmountTrxn = amount,
                    Amount = AmountConverter.ConvertFromPiaster(amount, decimalFraction),
                    Currency = requestParameter.CurrencyCodeTrxn,
                    PaymentMethod = InvoicePaymentMethod.Card,
                    ReferneceNumber = transactionId.ToString(),
                    InvoiceNo = requestParameter.InvoiceNo,
                    SystemTraceNr = requestParameter.SystemTraceNr,
                    MobileNo = requestParameter.MobileNo
                });
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, currCommunicationLog);
            }
        }

        private static string MapTransactionTypeToChannel(int messageTypeId)
        {
            // Message types 100 and 200 map to POS; every other type maps to MW.
            return messageTypeId == 100 || messageTypeId == 200 ? TransactionChannel.POS.ToString() : TransactionChannel.MW.ToString();
        }

        /// <summary>Text of a transaction notification: {0} is the amount with its currency, {1} the other party.</summary>
        private static string GetNotificationMessage(NotificationMessagesEnum type, CUBELang language)
        {
            // Only Arabic gets Arabic text; Farsi gets English. Unlisted types get the
            // received-money text.
            bool arabic = language == CUBELang.AR;
            switch (type)
            {
                case NotificationMessagesEnum.From:
                    return arabic ? "تم رد مبلغ {0} إلى {1}" : "A refund of {0} was made to {1}";
                case NotificationMessagesEnum.MoneyTransfer:
                    return arabic ? "تم تحويل مبلغ {0} من {1}" : "A transfer of {0} was received from {1}";
                case NotificationMessagesEnum.OnlineSaleAndVerify:
                    return arabic ? "تم إلغاء أو رد مبلغ {0} إلى {1}" : "{0} was voided or refunded to {1}";
                default:
                    return arabic ? "تم استلام مبلغ {0} من {1}" : "You have received {0} from {1}";
            }
        }

        private static string FormatAmount(string amount, string currency)
        {
            return string.Format("{0} {1}", amount, currency);
        }

        private static string FormatAmountForArabic(string amount, string currency)
        {
            // The order is swapped for Arabic: "150 USD" in English becomes "USD 150".
            return string.Format("{1} {0}", amount, currency);
        }

        /// <summary>The message after the error ticket, in the request's language.</summary>
        private string FillErrorMessage(T requestParameter, R responseParameter, Exception ex, long exceptionId)
        {
            // A business exception shows its own message; any other failure shows the response's
            // message or the generic request error, after the ticket of the logged exception.
            string message = ex is SOLRANEXBusinessException ? ex.Message : (responseParameter.Message ?? MwServerConstants.RequestError);
            return string.Format(MwServerConstants.ErrorTicketFormat, exceptionId) + ":" + message;
        }

        #endregion

        #region Tokenization

        /// <summary>Creates the customer's token with the card (MiGS tokenization) after an approved payment.</summary>
        private void CallBraroNiaTokenCreateCustomerWithCard(T requestParameter, R responseParameter)
        {
            // A new customer id of 32 hex characters without dashes.
            requestParameter.TokenCustomerId = Guid.NewGuid().ToString("N");
            CallBraroNiaTokenCreateCard(requestParameter, responseParameter);
        }

        /// <summary>Keeps the card of an approved payment as a token of the customer.</summary>
        private void CallBraroNiaTokenCreateCard(T requestParameter, R responseParameter)
        {
            // The token is saved with braroNiaRefNo as its transaction, so it must run after
            // StoreTransactionInDB set that id.
            TransactionsTokenDBHelper.SaveTransactionsToken(new TransactionsToken
            {
                OriginalTrxnId = braroNiaRefNo,
                Token = new SavedCard
                {
                    CustomerId = requestParameter.TokenCustomerId,
                    PAN = requestParameter.PAN,
                    DateExpiration = requestParameter.DateExpiration,
                    AccountId = TokenizationAccount.Id,
                    AliasName = requestParameter.TokenCardAliasName
                }.Write(),
                CreateDate = DateTime.Now
            });
        }

        #endregion

        #region Logging

        private void LogInternalRequest(T requestParameter, out long communicationLogId)
        {
            var card = requestParameter.PAN;
            var track2 = requestParameter.Track2Data;
            var cvv = requestParameter.cvv2;
            var pinBlock = requestParameter.PinBlock;
            // PAN, Track2, CVV2 and PIN block are hidden only while the request is serialized.
            // Blank values stay as they are, so the log still shows that a field was absent.
            requestParameter.PAN = card.MaskCard();
            requestParameter.Track2Data = string.IsNullOrWhiteSpace(track2) ? track2 : "***";
            requestParameter.cvv2 = string.IsNullOrWhiteSpace(cvv) ? cvv : "***";
            requestParameter.PinBlock = string.IsNullOrWhiteSpace(pinBlock) ? pinBlock : "***";
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
            // The real values go back so validation and the host call see the actual card data.
            requestParameter.PAN = card;
            requestParameter.Track2Data = track2;
            requestParameter.cvv2 = cvv;
            requestParameter.PinBlock = pinBlock;
            SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out communicationLogId);
        }

        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            // The merchant, terminal and transaction ids fill in only once validation or storing
            // has set them. The time is local server time, written as text in the current culture.
            return new CommunicationLog
            {
                RequestDateTime = DateTime.Now.ToString(),
                ServiceName = "ExecuteTransaction",
                MerchantRefId = transactionMerchant?.MerchantRefId,
                TerminalNodeId = transactionTerminal?.NodeId,
                TransactionLogId = currentTransaction != null ? currentTransaction.ID : (long?)null
            };
        }

        #endregion

        #region Helpers

        private static decimal ParseAmount(string amount)
        {
            decimal value;
            // Invariant parsing with thousands separators: "1,250.50" gives 1250.50 and "abc"
            // gives 0.
            return decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static decimal? ParseNullableAmount(string amount)
        {
            decimal value;
            // A blank or unparsable fee or tip is stored as null, not 0.
            return decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : (decimal?)null;
        }

        private static int? CurrencyId(T requestParameter)
        {
            int currency;
            // The ISO numeric code becomes the currency id ("818" gives 818); anything else gives
            // null.
            return int.TryParse(requestParameter.CurrencyCodeTrxn, out currency) ? currency : (int?)null;
        }

        #endregion
    }
}
