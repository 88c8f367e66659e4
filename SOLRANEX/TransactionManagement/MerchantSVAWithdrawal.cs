/*
 * Withdraws from a merchant's balance in two steps on its shadow balance. ValidateRequest loads
 * and checks the merchant and the amount, keeping the merchant in a field that Execute reads.
 * Execute then books the debit, which the shadow balance can refuse. Only after a successful
 * booking does the static Record save the withdrawal transaction, commit the same booking request
 * and save a negative balance movement. The amount is converted once into minor units with the
 * bank's default currency digits and carried unchanged into all three records.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.Framework.core;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using TransactionType = Common.Constants.TransactionType;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/MerchantSVAWithdrawal: a withdrawal of an amount (major units) from a merchant's balance: booked on
    /// its shadow balance, which refuses more than the balance holds (its limit aside), then recorded as a manual
    /// withdrawal transaction and its debit balance movement.
    /// </summary>
    public class MerchantSVAWithdrawal : MerchantSVAWithdrawal<MerchantWithdrawalAMSReq, MerchantWithdrawalAMSRes>
    {
        /// <summary>
        /// Records a withdrawal booked on the merchant's shadow balance: its manual withdrawal transaction, the booking's
        /// commit and its debit balance movement, whose id it returns.
        /// </summary>
        internal static long Record(Merchant merchant, ShadowBalanceReq booked, DateTime date, short? currencyId)
        {
            // The transaction stores the positive minor-unit amount, with response code 0 and the
            // withdrawal type. Its id links the movement saved below.
            var transactionId = TransactionDBHelper.SaveTransaction(new Transaction
            {
                Date = date,
                HostDate = date,
                Amount = booked.TrxnAmount,
                CurrencyId = currencyId,
                MerchantRefId = merchant.MerchantRefId,
                MerchantId = merchant.MerchantId,
                MerchantName = merchant.MerchantName,
                ResponseCode = 0,
                TxnTypeId = (int)TransactionType.Withdrawal,
                IsRefund = true
            });
            // The commit reuses the booked request with only its action changed, so it names the
            // same merchant and amount that were booked.
            booked.TrxnAction = ValidateShadowBalance.CommitAction;
            ShadowBalanceDBHelper.UpdateShadowBalance(booked);
            // The movement carries the amount negated as a debit: a booked 1250 is saved as -1250
            // for both Amount and NetAmount. The value returned is the movement's id.
            return AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
            {
                TxnId = transactionId,
                TransactionTypeId = (int)TransactionType.Withdrawal,
                Amount = -booked.TrxnAmount,
                NetAmount = -booked.TrxnAmount,
                CRDRType = ValidateShadowBalance.DebitMethod,
                MerchantRefID = merchant.MerchantRefId,
                IsWithdrawal = true,
                CreateDateTime = DateTime.Now,
                UpdateDateTime = DateTime.Now
            });
        }
    }

    public class MerchantSVAWithdrawal<T, R> : TransformOperationBase<T, R>
        where T : MerchantWithdrawalAMSReq, new()
        where R : MerchantWithdrawalAMSRes, new()
    {
        /// <summary>The withdrawal is more than the merchant's balance holds.</summary>
        public const string BalanceNotEnough = "The amount is more than the merchant's available balance";

        /// <summary>
        /// Set by ValidateRequest and read by Execute, which expects it to be non-null.
        /// </summary>
        private Merchant merchant;

        protected override void ValidateRequest(T requestParameter)
        {
            merchant = requestParameter.Merchant == null ? null : MerchantDBHelper.GetMerchant(requestParameter.Merchant.MerchantRefId, false);
            // A user tied to a bank may only withdraw for that bank's merchants; a user with no
            // BankId may use any merchant.
            if (merchant == null || (profile.BankId.HasValue && merchant.BankId != profile.BankId))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidMerchant);
            }
            // Zero and negative amounts are refused before any balance is touched.
            if (requestParameter.AMSTransactionAmount <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AmountNotValid);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var currency = SysConfigurationManager.GetDefaultCurrency(merchant.BankId.GetValueOrDefault());
            var fraction = CurrencyManagement.GetDecimalFraction(currency?.ParamValue);
            var amount = AmountConverter.ConvertToPiaster(requestParameter.AMSTransactionAmount, fraction);
            var balanceRequest = new ShadowBalanceReq
            {
                MerchantRefId = merchant.MerchantRefId,
                TrxnAmount = amount,
                TrxnNetAmount = amount,
                TrxnAction = ValidateShadowBalance.BookAction,
                MethodId = ValidateShadowBalance.DebitMethod,
                CheckBalanceWithWithdrawal = true,
                ExcludeBalanceLimit = true,
                TransactionType = (int)TransactionType.Withdrawal,
                OriginalTrxnAmount = amount,
                DecimalPlace = fraction,
                BankId = merchant.BankId
            };
            // A null result from booking means the shadow balance refused the debit, reported as
            // BalanceNotEnough, and nothing is recorded.
            if (ShadowBalanceDBHelper.UpdateShadowBalance(balanceRequest) == null)
            {
                throw new SOLRANEXBusinessException(BalanceNotEnough);
            }

            // An unset settlement date (DateTime.MinValue) falls back to the current time.
            var date = requestParameter.SettlementDate == DateTime.MinValue ? DateTime.Now : requestParameter.SettlementDate;
            // The currency id is that of the cached currency whose Describtion matches the bank's
            // default currency value. With no match or no cached list, the transaction gets a null
            // CurrencyId.
            MerchantSVAWithdrawal.Record(merchant, balanceRequest, date, (short?)CacheManager.Instance.CurrencyList?.FirstOrDefault(c => c.Describtion == currency?.ParamValue)?.Id);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
