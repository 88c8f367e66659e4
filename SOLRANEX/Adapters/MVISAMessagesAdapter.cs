/*
 * Builds an mVisa ISO request from a Cube transaction and maps the host's ISO answer back into the
 * Cube response. The request takes card, amount and trace data from the transaction, the
 * merchant's mVisa account for field 103, and the acquirer ids held by the base adapter when
 * present. Fields are set through Set, which leaves out null or blank values. The answer is read
 * through Text, and its action code is looked up in the cached response list to fill the message.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.ISOEngine;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter of the mVisa host (ISO 8583:1987 in ASCII): the card pays the merchant's mVisa account (the account of
    /// the merchant on the terminal, field 103), and refunds, voids and reversals of such payments, written and read as
    /// the other ISO adapters do.
    /// </summary>
    public class MVISAMessagesAdapter : ISOMessagesAdapter
    {
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq transaction, MessageFormat format)
        {
            // MessageTypeID is padded to four digits and read as hex, e.g. "200" becomes "0200",
            // which is 0x200 (512).
            var message = MessageFactory.Instance.NewMessage(MessageFormat.MVISA, Convert.ToInt32(transaction.MessageTypeID.PadLeft(4, '0'), 16), true);
            var now = DateTime.Now;
            // PAN is used when set, or when there is no Track2 to fall back on; otherwise the card
            // number is the Track2 text before '=', e.g. "1234=5678" gives "1234".
            var pan = !string.IsNullOrWhiteSpace(transaction.PAN) || string.IsNullOrWhiteSpace(transaction.Track2Data)
                ? transaction.PAN : transaction.Track2Data.Split('=')[0];
            // The account is looked up from the merchant and terminal held by the base adapter;
            // without a match field 103 stays out of the message.
            var account = mVisaAccountDBHelper.GetmVisaAccountByMerchantRefIdAndTerminalNodeId(TransactionMerchant.MerchantRefId, TransactionTerminal.NodeId);

            Set(message, ISOFields.PAN, pan);
            Set(message, ISOFields.ProcessingCode, transaction.ProcessingCode);
            Set(message, ISOFields.AmountTransaction, transaction.AmountTrxn);
            Set(message, ISOFields.STAN, transaction.SystemTraceNr);
            // Local time and date come from the adapter's own clock, as HHmmss and MMdd, and not
            // from the transaction.
            Set(message, ISOFields.TimeLocalTransaction, now.ToString("HHmmss"));
            Set(message, ISOFields.DateLocalTransaction, now.ToString("MMdd"));
            Set(message, ISOFields.DateExpiration, transaction.DateExpiration);
            Set(message, ISOFields.POSEntryMode, transaction.POSEntryMode);
            Set(message, ISOFields.POSCondCode, transaction.POSCondCode);
            Set(message, ISOFields.Track2Data, transaction.Track2Data);
            Set(message, ISOFields.RetrievalReferenceNumber, transaction.RetrievalRefNr);
            // The acquirer-side ids take precedence; the transaction's own ids are used only when
            // those are null.
            Set(message, ISOFields.CardAcceptorTerminalID, TerminalAcquirerID ?? transaction.CardAcceptorTerminalID);
            Set(message, ISOFields.CardAcceptorID, MerchantAcquirerID ?? transaction.CardAcceptorIDcode);
            Set(message, ISOFields.CurrencyCode, transaction.CurrencyCodeTrxn);
            Set(message, ISOFields.PINData, transaction.PinBlock);
            Set(message, 103, account == null ? null : account.AccountId);
            message.CleanUpFields();
            // The message goes out both as text and as its byte buffer.
            return new IsoMessageReq { ISO = message.ToString(), MessageBuffer = message.GetBytes() };
        }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            var response = (IsoMessage)externalResponse;
            internalResponse.MessageTypeID = response.TypeStr;
            internalResponse.ProcessingCode = Text(response, ISOFields.ProcessingCode);
            internalResponse.AmountTrxn = Text(response, ISOFields.AmountTransaction);
            internalResponse.SystemTraceNr = Text(response, ISOFields.STAN);
            // Only the time field is taken here; the local date field goes to DateEffective below.
            internalResponse.DateTimeLocalTrxn = Text(response, ISOFields.TimeLocalTransaction);
            internalResponse.DateEffective = Text(response, ISOFields.DateLocalTransaction);
            // The retrieval reference doubles as the transaction number.
            internalResponse.RetrievalRefNr = internalResponse.TransactionNo = Text(response, ISOFields.RetrievalReferenceNumber);
            internalResponse.ApprovalCode = Text(response, ISOFields.ApprovalCode);
            internalResponse.ActionCode = internalResponse.TxnResponseCode = Text(response, ISOFields.ActionCode);
            internalResponse.AvailableBalance = Text(response, ISOFields.AdditionalAmounts);
            // Only a numeric action code is looked up, e.g. "05" finds the entry with Code 5; a
            // non-numeric or unknown code leaves Message empty.
            int code;
            var description = int.TryParse(internalResponse.ActionCode, out code)
                ? CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == code) : null;
            internalResponse.Message = description == null ? string.Empty : description.Description;
        }

        /// <summary>
        /// Always passes, so no terminal-to-merchant check is made for this host.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        /// <summary>
        /// No SMS is sent for mVisa transactions.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return new SMSModel { IsSendSMS = false };
        }

        /// <summary>
        /// Lets named ISO fields and plain numbers such as 103 share one path.
        /// </summary>
        private static void Set(IsoMessage message, ISOFields field, object value)
        {
            Set(message, (int)field, value);
        }

        /// <summary>
        /// A null value, or one whose text is blank, leaves the field unset instead of sending it
        /// empty; a zero amount still goes out as "0".
        /// </summary>
        private static void Set(IsoMessage message, int field, object value)
        {
            if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, field, value);
            }
        }

        /// <summary>
        /// An absent field gives null; a present one is trimmed of its padding.
        /// </summary>
        private static string Text(IsoMessage message, ISOFields field)
        {
            var value = message.GetObjectValue(field);
            return value == null ? null : value.ToString().Trim();
        }
    }
}
