/*
 * Withdraws from several merchants of a bank, one MerchantSVAWithdrawal per chosen balance, and
 * reports every refusal in one message without undoing the withdrawals that went through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    public class BulkMerchantSVAWithdrawal : BulkMerchantSVAWithdrawal<BulkMerchantWithdrawalAMSReq, BulkMerchantWithdrawalAMSRes>
    {
    }

    /// <summary>
    /// Transaction/BulkMerchantSVAWithdrawal: withdraws from each chosen merchant of the bank the amount (minor units) the
    /// bank's list of available balances gives it, each through MerchantSVAWithdrawal; the message names each merchant
    /// whose withdrawal was refused (the others are done).
    /// </summary>
    public class BulkMerchantSVAWithdrawal<T, R> : TransformOperationBase<T, R>
        where T : BulkMerchantWithdrawalAMSReq, new()
        where R : BulkMerchantWithdrawalAMSRes, new()
    {
        private List<MerchantAMSBalance> chosen;

        protected override void ValidateRequest(T requestParameter)
        {
            // Only rows marked IsWithdrawal with a positive amount and a merchant reference count;
            // a null list counts as empty.
            chosen = (requestParameter.MerchantAMSBalance ?? new List<MerchantAMSBalance>())
                .Where(b => b.IsWithdrawal && b.Amount.GetValueOrDefault() > 0 && b.MerchantRefID.HasValue).ToList();
            if (chosen.Count == 0)
            {
                throw new SOLRANEXBusinessException("Choose the merchants to withdraw from.");
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Digits of the request bank's currency, used to turn each minor-unit balance into the
            // major units MerchantSVAWithdrawal takes.
            var fraction = CurrencyManagement.GetDecimalFraction(SysConfigurationManager.GetDefaultCurrency(requestParameter.BankId)?.ParamValue);
            var errors = new List<string>();
            foreach (var balance in chosen)
            {
                var merchant = MerchantDBHelper.GetMerchant(balance.MerchantRefID.Value);
                // A missing merchant, or one of another bank, gets a response holding only that
                // error in place of the call; otherwise a balance of 12345 at 2 digits is asked as
                // 123.45.
                var done = merchant == null || merchant.BankId != requestParameter.BankId
                    ? new MerchantWithdrawalAMSRes { Errors = new List<string> { "Merchant not found" } }
                    : new MerchantSVAWithdrawal { IsBackgroundTask = true }.ExecuteOperation(new MerchantWithdrawalAMSReq
                    {
                        Merchant = merchant,
                        AMSTransactionAmount = balance.Amount.Value / (decimal)Math.Pow(10, fraction),
                        SettlementDate = DateTime.Now,
                        CurrentUserId = requestParameter.CurrentUserId
                    });
                if (done.Success != SuccessEnum.Success)
                {
                    // The entry names the merchant, or its reference when it was not found,
                    // followed by the first error of its response.
                    errors.Add(string.Format("{0}: {1}", merchant == null ? balance.MerchantRefID.ToString() : merchant.MerchantName, done.Errors?.FirstOrDefault()));
                }
            }
            // All entries are joined by spaces into a single error; one refusal makes the whole
            // response a failure although the others are done.
            responseParameter.Errors = errors.Count > 0 ? new List<string> { string.Join(" ", errors) } : null;
            responseParameter.Success = errors.Count > 0 ? SuccessEnum.Failure : SuccessEnum.Success;
        }
    }
}
