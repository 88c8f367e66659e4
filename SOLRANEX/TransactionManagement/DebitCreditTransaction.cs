/*
 * Posts a manual dispute credit or debit to a merchant. ValidateRequest loads and checks the
 * merchant into a field, and Execute converts the amount to minor units, saves the transaction,
 * then its balance movement with that transaction's ID, then commits the change to the shadow
 * balance. The audit entries reuse the same field when validation has filled it.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.Constants.Resources;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.Framework.core;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Debits or credits a merchant's balance by a manual (dispute) transaction of an amount in major units: the transaction
    /// and its balance movement (in minor units, a debit negative), committed to the merchant's shadow balance.
    /// </summary>
    public class DebitCreditTransaction : DebitCreditTransaction<DebitCreditTransactionReq, DebitCreditTransactionRes>
    {
    }

    public class DebitCreditTransaction<T, R> : TransformOperationBase<T, R>
        where T : DebitCreditTransactionReq, new()
        where R : DebitCreditTransactionRes, new()
    {
        /// <summary>
        /// Set by ValidateRequest and read by Execute, which assumes it is not null.
        /// </summary>
        private Merchant merchant;

        public override List<DataAudit> GetChangingForAudit(T requestParameter, bool notAllowLocalization, long? bankId = null)
        {
            // When this is called before validation the field is null, so the merchant is loaded
            // here.
            var target = merchant ?? MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId, true);
            // Five entries, all with empty old values since nothing is changed in place; an
            // unknown merchant is shown by its reference, a known one as MerchantId-MerchantName.
            return new List<DataAudit>
            {
                new DataAudit { FieldName = DataAuditFields.BankId, FieldOldValue = string.Empty, FieldNewValue = requestParameter.BankId.ToString() },
                new DataAudit { FieldName = "Merchant", FieldOldValue = string.Empty, FieldNewValue = target == null ? requestParameter.MerchantRefId.ToString() : $"{target.MerchantId}-{target.MerchantName}" },
                new DataAudit { FieldName = "TransactionAction", FieldOldValue = string.Empty, FieldNewValue = requestParameter.TransactionAction.ToString() },
                new DataAudit { FieldName = "Amount", FieldOldValue = string.Empty, FieldNewValue = requestParameter.AmountTxn.ToString() },
                new DataAudit { FieldName = "Reason", FieldOldValue = string.Empty, FieldNewValue = requestParameter.Reason ?? string.Empty }
            };
        }

        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.AmountTxn <= 0 || requestParameter.MerchantRefId <= 0)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
            merchant = MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId, false);
            // The bank is checked only when the request gives a positive BankId.
            if (merchant == null || (requestParameter.BankId > 0 && merchant.BankId != requestParameter.BankId))
            {
                throw new DataNotFoundException("Merchant not found");
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var now = DateTime.Now;
            // Any action other than Credit is handled as a debit.
            var isCredit = requestParameter.TransactionAction == TransactionAction.Credit;
            // Digits of the currency of the merchant's bank, not the request's; a merchant without
            // a bank is looked up as bank 0.
            var fraction = CurrencyManagement.GetDecimalFraction(SysConfigurationManager.GetDefaultCurrency(merchant.BankId.GetValueOrDefault())?.ParamValue);
            // Converts major to minor units: 12.5 at 2 digits becomes 1250.
            var amount = AmountConverter.ConvertToPiaster(requestParameter.AmountTxn, fraction);
            var transaction = new Transaction
            {
                Date = now,
                HostDate = now,
                Amount = amount,
                ResponseCode = 0,
                MerchantRefId = merchant.MerchantRefId,
                MerchantId = merchant.MerchantId,
                MerchantName = merchant.MerchantName,
                TxnTypeId = (int)(isCredit ? TransactionTypeEnum.DisputeCredit : TransactionTypeEnum.DisputeDebit),
                ExtraInformation = requestParameter.Reason
            };
            // Saved first, since the balance movement needs its ID.
            var transactionId = TransactionDBHelper.SaveTransaction(transaction);

            // The movement's amounts are signed, so a debit of 1250 is stored as -1250, while
            // ConsumerAmount stays positive and CRDRType is the action's value.
            AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
            {
                TxnId = transactionId,
                TransactionTypeId = transaction.TxnTypeId,
                Amount = isCredit ? amount : -amount,
                NetAmount = isCredit ? amount : -amount,
                ConsumerAmount = amount,
                CRDRType = (int)requestParameter.TransactionAction,
                MerchantRefID = merchant.MerchantRefId,
                CreateDateTime = now,
                UpdateDateTime = now
            });

            // Committed in one step with the unsigned amount; MethodId carries the direction.
            ShadowBalanceDBHelper.UpdateShadowBalance(new ShadowBalanceReq
            {
                MerchantRefId = merchant.MerchantRefId,
                TrxnAmount = amount,
                TrxnNetAmount = amount,
                TrxnAction = ValidateShadowBalance.CommitAction,
                MethodId = isCredit ? ValidateShadowBalance.CreditMethod : ValidateShadowBalance.DebitMethod,
                TransactionType = transaction.TxnTypeId,
                DecimalPlace = fraction,
                BankId = merchant.BankId
            });
            responseParameter.TransactionId = transactionId;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
