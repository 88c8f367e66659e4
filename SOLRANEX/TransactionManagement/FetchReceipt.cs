/*
 * Loads the receipt, the detail row and the transaction by the same id, and fails as not found if
 * any of the three is missing. The response gets the receipt and the message format from the
 * details. It also gets the digit count of the transaction's own currency, plus the refund flag
 * and remaining amount from RefundTransaction's static helpers.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/FetchReceipt: a transaction as its receipt prints it, the message format of its host, whether it may be
    /// refunded and (ShowRemainingRefundAmount) what of it is left to refund, in major units.
    /// </summary>
    public class FetchReceipt : FetchReceipt<FetchTransactionReceiptReq, FetchTransactionReceiptRes>
    {
    }

    public class FetchReceipt<T, R> : TransformOperationBase<T, R>
        where T : FetchTransactionReceiptReq, new()
        where R : FetchTransactionReceiptRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var receipt = TransactionDBHelper.GetTransactionReceipt(requestParameter.TransId);
            var details = TransactionDBHelper.GetTransactionDetails(requestParameter.TransId);
            var transaction = TransactionDBHelper.GetTransaction(requestParameter.TransId);
            if (receipt == null || details == null || transaction == null)
            {
                throw new DataNotFoundException(MwServerConstants.TransactionNotFound);
            }

            responseParameter.Receipt = receipt;
            responseParameter.TransactionTypeName = receipt.TransactionType;
            responseParameter.MessageFormat = details.TransactionMessageFormat.ToString();
            // The digits come from the transaction's currency, not the bank's default. They are
            // reused below to turn the remaining minor-unit amount into major units.
            responseParameter.DecimalFraction = CurrencyManagement.GetDecimalFraction((int?)transaction.CurrencyId);
            // Multi-refund is read for the bank of the details' BankId, and the flag sent back is
            // 1 or 0.
            responseParameter.RefundButton = RefundTransaction.CanRefund(transaction, RefundTransaction.IsMultiRefundEnabled(details.BankId)) ? 1 : 0;
            if (requestParameter.ShowRemainingRefundAmount)
            {
                responseParameter.RemainingRefundAmount = AmountConverter.ConvertFromPiaster(RefundTransaction.RemainingAmount(transaction),
                    responseParameter.DecimalFraction);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
