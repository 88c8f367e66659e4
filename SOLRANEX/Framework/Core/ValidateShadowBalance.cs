/*
 * Books, commits or releases a transaction's amount on a merchant's shadow balance through one
 * stored procedure, with the action set by the method called. ShadowBalanceCheckLimit books the
 * amount. ShadowBalanceSuccess commits it and also records the movement in AMSTransactions.
 * ShadowBalanceFail releases it. All three build the procedure's request in ToShadowBalanceReq. A
 * transaction type marked as a refund in the cached type list is a debit; any other type is a
 * credit.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BalanceManagement;
using Common.Message.Framework.core;
using Framework.Manager;
using SOLRANEX.DBHelper;
using System;
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// Moves a merchant's shadow balance for a transaction in two steps: ShadowBalanceCheckLimit books the amount
    /// (the balance procedure refuses it when the merchant's limit or balance does not allow it), then
    /// ShadowBalanceSuccess commits it and records the movement (AMSTransactions), or ShadowBalanceFail releases it.
    /// A refund type of transaction debits the balance, any other credits it.
    /// </summary>
    public class ValidateShadowBalance
    {
        /// <summary>TrxnAction of solranex_UpdateShadowBalance.</summary>
        public const int BookAction = 1;
        public const int CommitAction = 2;
        public const int ReleaseAction = 3;

        /// <summary>MethodId of solranex_UpdateShadowBalance.</summary>
        public const int CreditMethod = 1;
        public const int DebitMethod = 2;

        /// <summary>
        /// A null result from the procedure means the booking was refused, and it becomes an
        /// AmountNotValid business error. Only this action can pass checkBalanceWithWithdrawal; the
        /// others send false.
        /// </summary>
        public UpdateShadowBalance ShadowBalanceCheckLimit(ValidateShadowBalanceReq request, bool isSetNetAmount = false, bool checkBalanceWithWithdrawal = false)
        {
            var result = ShadowBalanceDBHelper.UpdateShadowBalance(ToShadowBalanceReq(request, BookAction, isSetNetAmount, checkBalanceWithWithdrawal));
            if (result == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AmountNotValid);
            }

            return result;
        }

        public UpdateShadowBalance ShadowBalanceSuccess(ValidateShadowBalanceReq request, bool isUpdateTransaction = false)
        {
            // Commit takes the net-amount choice from the request itself rather than from a
            // parameter.
            var result = ShadowBalanceDBHelper.UpdateShadowBalance(ToShadowBalanceReq(request, CommitAction, request.IsSetNetAmount, false));

            bool isDebit = IsDebit(request.TxnTypeId);
            decimal amount = Amount(request);
            decimal netAmount = NetAmount(request, request.IsSetNetAmount);
            // Amounts are stored signed: a refund of 100 with an MDR of 2 is recorded as Amount
            // -100, NetAmount -98 and CRDRType 2. The record is saved whatever the procedure
            // returned.
            AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
            {
                TxnId = request.TrxnId,
                TransactionTypeId = request.TxnTypeId,
                Amount = isDebit ? -amount : amount,
                CRDRType = isDebit ? DebitMethod : CreditMethod,
                MDRCalcValue = request.MDRValue,
                NetAmount = isDebit ? -netAmount : netAmount,
                MerchantRefID = request.CurrentMerchant.MerchantRefId,
                CreateDateTime = DateTime.Now,
                UpdateDateTime = DateTime.Now
            });

            // The transaction is saved only when the caller asks for it and the request carries
            // one.
            if (isUpdateTransaction && request.Transaction != null)
            {
                TransactionDBHelper.SaveTransaction(request.Transaction);
            }

            return result;
        }

        public UpdateShadowBalance ShadowBalanceFail(ValidateShadowBalanceReq request)
        {
            return ShadowBalanceDBHelper.UpdateShadowBalance(ToShadowBalanceReq(request, ReleaseAction, request.IsSetNetAmount, false));
        }

        private static ShadowBalanceReq ToShadowBalanceReq(ValidateShadowBalanceReq request, int action, bool isSetNetAmount, bool checkBalanceWithWithdrawal)
        {
            // Every action goes through here, so a request without CurrentMerchant fails with
            // InvalidRequest before the procedure runs.
            if (request == null || request.CurrentMerchant == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }

            decimal amount = Amount(request);
            // OriginalTrxnAmount is the stored transaction's amount (0 when it has none), or this
            // amount when there is no transaction. DecimalPlace comes from the request's currency.
            return new ShadowBalanceReq
            {
                MerchantRefId = request.CurrentMerchant.MerchantRefId,
                TrxnAmount = amount,
                TrxnAction = action,
                MethodId = IsDebit(request.TxnTypeId) ? DebitMethod : CreditMethod,
                TrxnNetAmount = NetAmount(request, isSetNetAmount),
                CheckBalanceWithWithdrawal = checkBalanceWithWithdrawal,
                TransactionType = request.TxnTypeId,
                OriginalTrxnAmount = request.Transaction != null ? request.Transaction.Amount.GetValueOrDefault() : amount,
                DecimalPlace = CurrencyManagement.GetDecimalFraction(request.CurrencyId),
                BankId = request.CurrentMerchant.BankId
            };
        }

        private static decimal Amount(ValidateShadowBalanceReq request)
        {
            decimal amount;
            // A missing or unparsable TxnAmount counts as 0.
            return decimal.TryParse(request.TxnAmount, out amount) ? amount : 0;
        }

        /// <summary>The net amount given, or the amount less the MDR.</summary>
        private static decimal NetAmount(ValidateShadowBalanceReq request, bool isSetNetAmount)
        {
            // E.g. TxnAmount "100.50" with MDRValue 1.50 gives 99.00 when no net amount is set.
            return isSetNetAmount ? request.NetAmount : Amount(request) - request.MDRValue;
        }

        private static bool IsDebit(int txnTypeId)
        {
            // An unknown type id or a missing type list makes the transaction a credit.
            var transactionType = CacheManager.Instance.TransactionTypesList?.FirstOrDefault(t => t.TransactionTypeId == txnTypeId);
            return transactionType != null && transactionType.IsRefund;
        }
    }
}
