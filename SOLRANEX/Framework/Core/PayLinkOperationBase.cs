using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Common.Message.Framework.core;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace Framework.Core
{
    /// <summary>
    /// Base of the Cube's operations for PayInterface (pay-by-link, 3-D Secure): unless AllowAnonymous, refuses a
    /// replayed request or (when SecureHashEnabled) one whose SecureHash is not the hash of its DateTimeLocalTrxn,
    /// MerchantId and TerminalId ("key=value" pairs sorted by key, joined by '&amp;') with the terminal secret key; then finds the
    /// request's merchant and terminal and the merchant's payment channels, opens the communication log, runs
    /// ExecuteInternal and closes the log.
    /// </summary>
    public abstract class PayLinkOperationBase<T, R> : CubeOperationBase<T, R>
        where T : PayLinkRequestBase, new()
        where R : new()
    {
        protected Merchant requestMerchant;

        protected Terminal requestTerminal;

        /// <summary>The merchant's payment channels (MPGS, CyberSource accounts).</summary>
        protected FetchMerchantChannelRes merchantChannel;

        /// <summary>Id of the communication log opened for this run.</summary>
        protected long CurrCommunicationLog
        {
            get { return CommunicationLogId; }
        }

        /// <summary>The request as written to the log (card data masked by operations that carry it).</summary>
        protected virtual string GetRequestForLog(T requestParameter)
        {
            return JsonConvert.SerializeObject(requestParameter);
        }

        protected abstract void ExecuteInternal(T requestParameter, R responseParameter);

        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            return new CommunicationLog
            {
                MerchantRefId = requestMerchant == null ? null : (int?)requestMerchant.MerchantRefId,
                TerminalNodeId = requestTerminal == null ? null : (int?)requestTerminal.NodeId
            };
        }

        protected override void FillInternalRequest(T requestParameter)
        {
            InternalRequest = GetRequestForLog(requestParameter);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            long communicationLogId;
            // The request is recorded before anything can fail, so a refused request still appears
            // in the log.
            FillInternalRequest(requestParameter);
            try
            {
                // Merchant and terminal are loaded first because the replay check needs the
                // terminal and the log needs both ids.
                LoadMerchantAndTerminal(requestParameter);
                if (!AllowAnonymous)
                {
                    ValidateRequestSecurity(requestParameter);
                }
                // This write comes before the operation runs, so CommunicationLogId is set while
                // it executes. The log is written again with the response at the end.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out communicationLogId);
                ExecuteInternal(requestParameter, responseParameter);
            }
            catch (Exception ex)
            {
                // Failures become the response instead of propagating out of the operation.
                OperationResult.SetFailure(responseParameter, ex, null, CommunicationLogId);
            }
            InternalResponse = JsonConvert.SerializeObject(responseParameter);
            // This runs after failures too, so every request ends with its response in the log.
            // Merchant or terminal is null there when it was not found.
            SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out communicationLogId);
        }

        private void LoadMerchantAndTerminal(T requestParameter)
        {
            decimal merchantId, terminalId;
            // An id that does not parse becomes 0 and is looked up as 0.
            decimal.TryParse(requestParameter.MerchantId, out merchantId);
            decimal.TryParse(requestParameter.TerminalId, out terminalId);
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
            merchantChannel = new FetchMerchantChannel().ExecuteOperation(new FetchMerchantChannelReq { Merchant = requestMerchant });
        }

        private void ValidateRequestSecurity(T requestParameter)
        {
            // Replay is keyed on the terminal and DateTimeLocalTrxn, so a request without
            // DateTimeLocalTrxn is never checked for replay.
            if (!string.IsNullOrWhiteSpace(requestParameter.DateTimeLocalTrxn)
                && CommunicationLogDBHelper.CheckRequestReplay(requestTerminal.TerminalId, requestParameter.DateTimeLocalTrxn))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.RequestAlreadyExecuted);
            }
            // A hash mismatch is a system exception, so it is logged with a ticket, while a replay
            // answers as a business error.
            if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && !IsSecureHashValid(requestParameter))
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        /// <summary>Whether SecureHash is the hash of the request's DateTimeLocalTrxn, MerchantId and TerminalId (empty ones too).</summary>
        protected static bool IsSecureHashValid(PayLinkRequestBase request)
        {
            // The ordinal sort fixes the order DateTimeLocalTrxn, MerchantId, TerminalId, and a
            // null value is written as empty. For example, no date with merchant 12 and terminal
            // 34 gives "DateTimeLocalTrxn=&MerchantId=12&TerminalId=34".
            var pairs = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "DateTimeLocalTrxn", request.DateTimeLocalTrxn },
                { "MerchantId", request.MerchantId },
                { "TerminalId", request.TerminalId }
            };
            var data = string.Join("&", pairs.Select(p => string.Format("{0}={1}", p.Key, p.Value)));
            // The comparison is exact, so the sent hash must also match in letter case.
            return request.SecureHash == SecureHash.GenerateSecureHash(data, MwServerConstants.TerminalSecretKey);
        }
    }
}
