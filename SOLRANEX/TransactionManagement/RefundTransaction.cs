/*
 * Static helpers decide whether a transaction can be refunded: the bank's multi-refund parameter,
 * the unrefunded remainder and the refund conditions. Both the fetch operations and Execute use
 * them. Execute loads the original transaction, checks the user's bank against the merchant's and
 * requires that the original was approved. It then works out the minor-unit amount, runs
 * CheckTransactionForRefund, finds the host, and sends a refund or void request built from the
 * original's card, merchant, terminal and reference data. Only when the host answers with the
 * success action code are the refund's reason, source and user saved and the new reference
 * returned.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.Framework.core;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/RefundTransaction: a refund of part of an approved transaction, or a void of what is left of it, made
    /// from the Portal's transaction details: checked as a refund (CheckTransactionForRefund), sent as a web request of
    /// the transaction's merchant and terminal through ExecuteTransaction to the transaction's host, and recorded with
    /// its reason and user. A host's refusal answers the description of its response code.
    /// </summary>
    public class RefundTransaction : RefundTransaction<RefundTransactionReq, RefundTransactionRes>
    {
        /// <summary>The bank lets a transaction be refunded more than once (until its amount is spent).</summary>
        public static bool IsMultiRefundEnabled(long? bankId)
        {
            // The value is read per bank. A missing or unparsable value gives false, and
            // bool.TryParse accepts "true" in any letter case.
            return bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.EnableMultiRefundTransactionPerBank, bankId), out var multiRefund)
                && multiRefund;
        }

        /// <summary>What of the transaction's amount is not yet refunded (minor units).</summary>
        public static decimal RemainingAmount(Transaction transaction)
        {
            // The result is clamped at zero. An amount of 10000 with 2500 refunded leaves 7500;
            // with 12000 refunded it leaves 0 rather than -2000.
            return Math.Max(0, transaction.Amount.GetValueOrDefault() - transaction.TotalAmountRefunded);
        }

        /// <summary>An approved transaction of a host, of a type that credits the merchant, with something left to refund.</summary>
        public static bool CanRefund(Transaction transaction, bool multiRefund)
        {
            // A type missing from the cached list makes the transaction unrefundable.
            var type = CacheManager.Instance.TransactionTypesList?.FirstOrDefault(t => t.TransactionTypeId == transaction.TxnTypeId);
            // Every condition must hold: approved (code 0), sent to a host, of a type that is not
            // itself a refund, something left to refund, and either never refunded or multi-refund
            // allowed.
            return transaction.ResponseCode == 0 && transaction.HostRefId.HasValue && type != null && !type.IsRefund
                   && RemainingAmount(transaction) > 0 && (!transaction.IsRefunded || multiRefund);
        }
    }

    public class RefundTransaction<T, R> : TransformOperationBase<T, R>
        where T : RefundTransactionReq, new()
        where R : RefundTransactionRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var original = TransactionDBHelper.GetTransaction(requestParameter.TransactionId);
            if (original == null)
            {
                throw new DataNotFoundException(MwServerConstants.TransactionNotFound);
            }

            var merchant = MerchantDBHelper.GetMerchant(original.MerchantRefId.GetValueOrDefault(), true);
            if (merchant == null || (profile.BankId.HasValue && merchant.BankId != profile.BankId))
            {
                throw new SOLRANEXNotAuthorizedException();
            }

            if (original.ResponseCode != 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TransactionIsNotValidToRefund);
            }

            responseParameter.DecimalFraction = CurrencyManagement.GetDecimalFraction((int?)original.CurrencyId);
            // A void takes the whole remainder. A refund converts the requested major-unit amount
            // with the transaction's currency digits.
            var amount = requestParameter.IsVoid
                ? RefundTransaction.RemainingAmount(original)
                : AmountConverter.ConvertToPiaster(requestParameter.Amount, responseParameter.DecimalFraction);
            // Its result is not read, so the refund goes on unless this call throws. The amount is
            // passed truncated to a whole minor unit.
            new CheckTransactionForRefund().ExecuteOperation(new CheckTransactionForRefundReq
            {
                TransactionId = original.ID,
                TxnTypeId = original.TxnTypeId,
                IsRefunded = original.IsRefunded,
                Amount = (long)amount,
                TransactionAmount = original.Amount.GetValueOrDefault(),
                TotalAmountRefunded = original.TotalAmountRefunded,
                BankId = merchant.BankId,
                Merchant = merchant,
                HostRefId = original.HostRefId,
                TxnDate = original.Date
            });

            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostRefId == original.HostRefId);
            if (host == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.HostNotExist);
            }

            // Stored track 2 is decrypted when present, and the PAN is then the text before the
            // first '=' or 'D', so "1234=5678" gives "1234". Without track 2, the stored card
            // number is sent.
            var track2 = string.IsNullOrWhiteSpace(original.EncryptedTrach2) ? null : RC4DataEncryption.DecryptData(original.EncryptedTrach2);
            // The request goes out as a 0200 message with manual entry. The trace number is a
            // random value from 1 to 999998 padded to six digits, so 42 becomes "000042". For an
            // MPGS host, the original's MPGS transaction id is also sent.
            var result = new ExecuteTransaction { AllowAnonymous = true }.ExecuteOperation(new ExecuteTransactionReq
            {
                MessageTypeID = MessageTypeConstants.MT0200,
                ProcessingCode = requestParameter.IsVoid ? ProcessingCodeConstants.Void : ProcessingCodeConstants.Refund,
                AmountTrxn = amount.ToString("0"),
                CurrencyCodeTrxn = original.CurrencyId.GetValueOrDefault().ToString(),
                PAN = track2 == null ? original.CardNo : track2.Split('=', 'D')[0],
                Track2Data = track2,
                POSEntryMode = MwServerConstants.ManualEntryMode,
                CardAcceptorIDcode = original.MerchantId.GetValueOrDefault().ToString("0"),
                CardAcceptorTerminalID = original.TerminalId.ToString("0"),
                DateTimeLocalTrxn = DateTime.Now.ToString("yyMMddHHmmss"),
                SystemTraceNr = new Random().Next(1, 999999).ToString("D6"),
                HostID = host.HostID,
                OriginalTransactionId = original.ID,
                RetrievalRefNr = original.RRN.HasValue ? original.RRN.Value.ToString("0") : null,
                TransactionNo = original.ExternalReceiptNo,
                TargetTransactionId = host.MessageFormat == MessageFormat.MPGS ? MPGSTransactionDBHelper.GetMPGSTransactionByOriginalTrxn(original.ID)?.MPGSTxnId : null,
                CardHolderName = original.CardHolderName,
                IsWebRequest = true,
                RefundReason = requestParameter.RefundReason,
                RefundSource = (int)TransactionRefundSourceLookup.TransactionDetails,
                RefundUserCreatorId = profile.UserId
            });

            // Any action code other than success fails the refund. The message is the cached
            // description of a numeric code, or else the host's MWMessage, or else a generic
            // response code error.
            if (result.ActionCode != MiGSConstants.SuccessActionCode)
            {
                int code;
                var description = int.TryParse(result.ActionCode, out code)
                    ? CacheManager.Instance.TransactionResponseList?.FirstOrDefault(c => c.Code == code)?.Description
                    : null;
                throw new SOLRANEXBusinessException(description ?? result.MWMessage ?? MwServerConstants.ResponseCodeError);
            }

            // The refund record is written only after the host approved, linking the reason,
            // source and user to the original transaction.
            RefundTransactionDetailsDBHelper.SaveRefundTransactionDetails(new RefundTransactionDetails
            {
                RefundReason = requestParameter.RefundReason,
                RefundSource = (int)TransactionRefundSourceLookup.TransactionDetails,
                RefundUserCreatorId = profile.UserId,
                OriginalTxnId = original.ID
            });
            responseParameter.TransactionId = result.SystemReference;
            responseParameter.RefundedAmount = amount;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
