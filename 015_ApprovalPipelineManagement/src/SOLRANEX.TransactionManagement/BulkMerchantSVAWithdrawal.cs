using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TransactionManagement
{
    public class BulkMerchantSVAWithdrawal : BulkMerchantSVAWithdrawal<BulkMerchantWithdrawalAMSReq, BulkMerchantWithdrawalAMSRes>
    {
    }

    /// <summary>
    /// Transaction/BulkMerchantSVAWithdrawal: withdraws from the stored-value (AMS) balance of each chosen merchant of the
    /// bank the amount the bank's list gives it: a withdrawal AMS transaction (type 999, settled) of minus that amount.
    /// </summary>
    public class BulkMerchantSVAWithdrawal<T, R> : TransformOperationBase<T, R>
        where T : BulkMerchantWithdrawalAMSReq, new()
        where R : BulkMerchantWithdrawalAMSRes, new()
    {
        private const int WithdrawalTransactionTypeId = 999;

        private List<MerchantAMSBalance> chosen;

        protected override void ValidateRequest(T requestParameter)
        {
            chosen = (requestParameter.MerchantAMSBalance ?? new List<MerchantAMSBalance>())
                .Where(b => b.IsWithdrawal && b.Amount.GetValueOrDefault() > 0 && b.MerchantRefID.HasValue).ToList();
            if (chosen.Count == 0)
            {
                throw new SOLRANEXBusinessException("Choose the merchants to withdraw from.");
            }
            foreach (var balance in chosen)
            {
                var merchant = MerchantDBHelper.GetMerchant(balance.MerchantRefID.Value);
                if (merchant == null || merchant.BankId != requestParameter.BankId)
                {
                    throw new SOLRANEXBusinessException("Merchant not found");
                }
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var now = DateTime.Now;
            foreach (var balance in chosen)
            {
                AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
                {
                    TransactionTypeId = WithdrawalTransactionTypeId,
                    Amount = -balance.Amount.Value,
                    NetAmount = -balance.Amount.Value,
                    CRDRType = (int)TransactionAction.Debit,
                    MerchantRefID = balance.MerchantRefID,
                    IsSettled = true,
                    IsWithdrawal = true,
                    CreateDateTime = now,
                    UpdateDateTime = now
                });
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
