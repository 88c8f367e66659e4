/*
 * Gathers a transaction for its details page from the transaction and its detail row; both are
 * required, or the request fails as not found. It adds the names the details carry, the currency
 * digits and the MDR of the transaction's balance movement. It also adds the refund record with
 * its creator's user name, and the refund and void flags. Both flags come from
 * RefundTransaction.CanRefund and the bank's multi-refund setting.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/Fetch: a transaction for its details page, with the names of its bank, merchant, host, terminal type,
    /// response and type, its MDR, why and by whom it was refunded, and whether it may still be refunded or voided.
    /// </summary>
    public class FetchTransaction : FetchTransaction<FetchTransactionReq, FetchTransactionRes>
    {
    }

    public class FetchTransaction<T, R> : TransformOperationBase<T, R>
        where T : FetchTransactionReq, new()
        where R : FetchTransactionRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var transaction = TransactionDBHelper.GetTransaction(requestParameter.TransactionId);
            var details = TransactionDBHelper.GetTransactionDetails(requestParameter.TransactionId);
            if (transaction == null || details == null)
            {
                throw new DataNotFoundException(MwServerConstants.TransactionNotFound);
            }

            responseParameter.Transaction = transaction;
            responseParameter.BankId = details.BankId;
            responseParameter.BankName = details.BankName;
            responseParameter.MerchantName = details.MerchantName;
            responseParameter.MerchantBranchId = details.MerchantBranchId;
            responseParameter.BranchName = details.BranchName;
            responseParameter.HostName = details.HostName;
            responseParameter.TransactionMessageFormat = details.TransactionMessageFormat;
            responseParameter.TerminalTypeName = details.TerminalTypeName;
            responseParameter.TransactionResponseCode = details.TransactionResponseCode;
            responseParameter.TransactionTypeName = details.TransactionTypeName;
            responseParameter.DecimalFraction = CurrencyManagement.GetDecimalFraction((int?)transaction.CurrencyId);
            // MDRCalcValue stays null when the transaction has no balance movement.
            responseParameter.MDRCalcValue = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(transaction.ID)?.MDRCalcValue;

            var refund = RefundTransactionDetailsDBHelper.GetRefundTransactionDetailsByTransactionId(transaction.ID);
            // Without a refund record, the three refund fields stay unset.
            if (refund != null)
            {
                responseParameter.RefundReason = refund.RefundReason;
                responseParameter.RefundSource = ((TransactionRefundSourceLookup)refund.RefundSource).ToString();
                // The creator's user name is null when no creator id was stored or no profile is
                // found for it.
                responseParameter.RefundUserCreator = refund.RefundUserCreatorId.HasValue
                    ? UserProfileDBHelper.GetUserProfile(refund.RefundUserCreatorId.Value, true)?.UserName
                    : null;
            }

            // EnableMultiRefund is both returned and passed to CanRefund. With it off, a
            // transaction that was refunded once gets RefundButton 0.
            responseParameter.EnableMultiRefund = RefundTransaction.IsMultiRefundEnabled(details.BankId);
            responseParameter.RefundButton = RefundTransaction.CanRefund(transaction, responseParameter.EnableMultiRefund) ? 1 : 0;
            // Void is offered only for a transaction that was never refunded. CanRefund with
            // multi-refund true skips the IsRefunded test, and !IsRefunded puts it back. For
            // example, a transaction of 10000 with 2500 already refunded can show a refund button
            // under multi-refund, but never IsVoidEnabled.
            responseParameter.IsVoidEnabled = RefundTransaction.CanRefund(transaction, true) && !transaction.IsRefunded;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
