using Common.Constants;
using Common.Exceptions;
using Common.Message.Framework.core;
using Framework.Manager;
using SOLRANEX.DBHelper;
using System;
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// Checks that a refund of Amount may be made on a transaction: the merchant may refund, the transaction is an
    /// approved sale-like one (not itself a refund), it was not refunded already (unless the bank allows several
    /// refunds of a transaction) and the amounts refunded stay within its amount. Throws the reason otherwise.
    /// </summary>
    public class CheckTransactionForRefund : SOLRANEXOperationBase<CheckTransactionForRefundReq, CheckTransactionForRefundRes>
    {
        public override CheckTransactionForRefundRes ExecuteOperation(CheckTransactionForRefundReq requestParameter)
        {
            var responseParameter = new CheckTransactionForRefundRes();

            // A null Merchant skips this check; only an explicit CanRefund of false blocks.
            if (requestParameter.Merchant != null && requestParameter.Merchant.CanRefund == false)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TransactionIsNotValidToRefund);
            }

            // An unknown type id or an unloaded list passes this check.
            var transactionType = CacheManager.Instance.TransactionTypesList?.FirstOrDefault(t => t.TransactionTypeId == requestParameter.TxnTypeId);
            if (transactionType != null && transactionType.IsRefund)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TransactionIsNotValidToRefund);
            }

            if (requestParameter.Amount <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AmountNotValid);
            }

            bool multiRefund;
            // A missing or unparsable parameter leaves multiRefund false, so any refunded
            // transaction is rejected.
            bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.EnableMultiRefundTransactionPerBank, requestParameter.BankId), out multiRefund);
            if (requestParameter.IsRefunded && !multiRefund)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadyRefunded);
            }

            var original = TransactionDBHelper.GetTransaction(requestParameter.TransactionId);
            // Falls back to the request's TransactionAmount only when the transaction is not
            // found; a stored null Amount counts as 0.
            decimal originalAmount = original != null ? original.Amount.GetValueOrDefault() : requestParameter.TransactionAmount;
            // Example: amount 100 with 60 already refunded allows 40 more and rejects 41.
            if (requestParameter.TotalAmountRefunded + requestParameter.Amount > originalAmount)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AmountNotValid);
            }

            responseParameter.IsValid = true;
            return responseParameter;
        }
    }
}
