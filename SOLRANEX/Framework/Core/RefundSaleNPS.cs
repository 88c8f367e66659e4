/*
 * Sends a refund for a stored transaction to an NPS-format host and records the result. Execute
 * picks the original's host, builds an ExecuteTransactionReq from the request's card data and the
 * original's merchant, terminal, currency and reference numbers, and lets a MessagesAdapter turn
 * it into the host's message and turn the answer back. The refund is saved as a new transaction
 * linked to the original whatever the answer. The external and internal messages are kept in the
 * base class's properties for the communication log.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.NPSMessages;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Utilities;
using System;
using System.Linq;
using TransactionType = Common.Constants.TransactionType;

namespace Framework.Core
{
    /// <summary>
    /// Refunds an NPS (Meeza) transaction: sends a refund (MTI 0200, processing code 200000) for the original
    /// transaction to the NPS host and stores the refund transaction with the switch's answer; the original is marked
    /// refunded by the amount when the switch approves.
    /// </summary>
    public class RefundSaleNPS : SOLRANEXOperationBase<RefundSaleNPSReq, RefundSaleNPSRes>
    {
        /// <summary>
        /// Runs inside the base class's ExecuteOperation, which turns any exception thrown here
        /// into a failure response.
        /// </summary>
        protected override void Execute(RefundSaleNPSReq requestParameter, RefundSaleNPSRes responseParameter)
        {
            Transaction original = requestParameter.Transaction;
            if (original == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TransactionIsNotValidToRefund);
            }

            // Uses the host the original went through; if that host is no longer in the list,
            // falls back to the first host with the NPS format.
            HostsCommunicator host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostRefId == original.HostRefId)
                ?? MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.MessageFormat == MessageFormat.NPS);
            if (host == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.HostNotExist);
            }

            // A missing merchant or terminal reference becomes 0, so merchant or terminal can be
            // null; the ?. accesses and the AcquirerTerminalId fallback below allow for that.
            Merchant merchant = MerchantDBHelper.GetMerchant(original.MerchantRefId.GetValueOrDefault(), false);
            Terminal terminal = TerminalDBHelper.GetTerminal(original.TerminalNodeId.GetValueOrDefault());
            // The requested amount is converted with the currency's decimal fraction. The result
            // is sent as a whole number ("0" format) and is the same amount stored on the refund
            // and added to the original's refunded total.
            int decimalFraction = CurrencyManagement.GetDecimalFraction((int?)original.CurrencyId);
            decimal amount = AmountConverter.ConvertToPiaster(requestParameter.Amount, decimalFraction);

            // RRN falls back to the original's ExternalReceiptNo when it has none. The STAN is
            // random in 1..999998 and padded to six digits, so 42 becomes "000042". The local time
            // uses the server clock in MMddHHmmss.
            var refund = new ExecuteTransactionReq
            {
                MessageTypeID = MessageTypeConstants.MT0200,
                ProcessingCode = ProcessingCodeConstants.PC200000,
                PAN = requestParameter.PAN,
                Track2Data = requestParameter.Track2Data,
                cvv2 = requestParameter.CVV,
                DateExpiration = requestParameter.DateExpiration,
                PinBlock = requestParameter.PinBlock,
                ICCardSystemRelatedData = requestParameter.ICCardSystemRelatedData,
                AmountTrxn = amount.ToString("0"),
                CurrencyCodeTrxn = original.CurrencyId.GetValueOrDefault().ToString(),
                CardAcceptorIDcode = original.MerchantId.GetValueOrDefault().ToString("0"),
                CardAcceptorTerminalID = original.TerminalId.ToString("0"),
                AcquirerTerminalId = terminal != null && !string.IsNullOrWhiteSpace(terminal.AcquirerTerminalId) ? terminal.AcquirerTerminalId : original.TerminalId.ToString("0"),
                AcquiringInstID = merchant?.AcquirerId,
                MerchantName = merchant?.MerchantName,
                RetrievalRefNr = original.RRN.HasValue ? original.RRN.Value.ToString("0") : original.ExternalReceiptNo,
                OriginalTransactionId = original.ID,
                SystemTraceNr = new Random().Next(1, 999999).ToString("D6"),
                DateTimeLocalTrxn = DateTime.Now.ToString("MMddHHmmss"),
                RefundReason = requestParameter.RefundTransactionDetails?.RefundReason,
                RefundSource = requestParameter.RefundTransactionDetails != null ? requestParameter.RefundTransactionDetails.RefundSource : 0,
                HostID = host.HostID
            };

            // The adapter gets its host, merchant, terminal, log id and REFUND type before
            // ConvertToExternalRequest runs.
            MessagesAdapter adapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
            adapter.Host = host;
            adapter.TransactionMerchant = merchant;
            adapter.TransactionTerminal = terminal;
            adapter.CommunicationLogId = requestParameter.CurrentCommunicationLog;
            adapter.TransactionTypeId = (int)TransactionType.REFUND;

            ExternalRequestBase externalRequest = adapter.ConvertToExternalRequest(refund, host.MessageFormat);
            // Stored before sending, so the outgoing message is kept even when no answer comes
            // back.
            ExternalRequest = JsonConvert.SerializeObject(externalRequest);
            ExternalResponseBase externalResponse = host.SendMessage(externalRequest);
            // With no answer, nothing is saved and the error becomes the response.
            if (externalResponse == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.ServerConnectionError);
            }

            ExternalResponse = JsonConvert.SerializeObject(externalResponse);
            var hostResponse = new ExecuteTransactionRes();
            adapter.ConvertFromExternalResponse(externalResponse, hostResponse);

            // A non-numeric ActionCode is stored as response code 100, and a non-numeric RRN as
            // null. The STAN falls back to the one sent, and the receipt number and token fall
            // back to the host's RRN.
            int responseCode;
            decimal rrn;
            var transaction = new Transaction
            {
                Date = DateTime.Now,
                Amount = amount,
                CurrencyId = original.CurrencyId,
                MerchantId = original.MerchantId,
                MerchantRefId = original.MerchantRefId,
                MerchantName = original.MerchantName,
                AggregatorId = original.AggregatorId,
                TerminalId = original.TerminalId,
                TerminalNodeId = original.TerminalNodeId,
                CardNo = original.CardNo,
                CardHolderName = original.CardHolderName,
                ResponseCode = int.TryParse(hostResponse.ActionCode, out responseCode) ? responseCode : 100,
                AuthCode = hostResponse.ApprovalCode,
                RRN = decimal.TryParse(hostResponse.RetrievalRefNr, out rrn) ? rrn : (decimal?)null,
                STAN = hostResponse.SystemTraceNr ?? refund.SystemTraceNr,
                ExternalReceiptNo = hostResponse.TransactionNo ?? hostResponse.RetrievalRefNr,
                ReceiptToken = hostResponse.ExternalReceiptToken ?? hostResponse.RetrievalRefNr,
                HostRefId = host.HostRefId,
                TxnTypeId = (int)TransactionType.REFUND,
                IsRefund = true,
                OriginalTxnId = original.ID,
                URN = original.URN
            };
            // Saved before the approval check, so declined refunds are recorded too; the returned
            // id is put on the object sent back.
            transaction.ID = TransactionDBHelper.SaveTransaction(transaction);

            responseParameter.ActionCode = hostResponse.ActionCode;
            responseParameter.Transaction = transaction;
            // Only the host's success action code flags the original as refunded, adds the amount
            // to its total and saves it again.
            if (hostResponse.ActionCode == MiGSConstants.SuccessActionCode)
            {
                original.IsRefunded = true;
                original.TotalAmountRefunded += amount;
                TransactionDBHelper.SaveTransaction(original);
                responseParameter.Success = SuccessEnum.Success;
            }
            else
            {
                responseParameter.Success = SuccessEnum.Failure;
                // Uses the host's message, or the generic response-code error when that message is
                // blank.
                responseParameter.Errors.Add(string.IsNullOrWhiteSpace(hostResponse.Message) ? MwServerConstants.ResponseCodeError : hostResponse.Message);
            }

            // The response is serialized here, after Success and Errors are set, so the logged
            // copy includes them.
            InternalResponse = JsonConvert.SerializeObject(responseParameter);
        }
    }
}
