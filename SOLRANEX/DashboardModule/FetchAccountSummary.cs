/*
 * Totals the bank's last month of transactions into wallet, POS and e-commerce amounts, optionally
 * narrowed to one merchant or branch. It first reads the decimal fraction of the bank's default
 * currency so callers can round the totals. It then asks TransactionDBHelper for every matching
 * row in a single page and splits the rows into three buckets, each counting Amount plus
 * TipAmount.
 */
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.DasboardMessages;
using Common.Message.TransactionMessages;
using Framework.Manager;
using SOLRANEX.DBHelper;
using Framework.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DashboardModule
{
    public class FetchAccountSummary : FetchAccountSummary<FetchAccountSummaryReq, FetchAccountSummaryRes>
    {
    }
    public class FetchAccountSummary<T, R> : TransformOperationBase<T, R>
        where T : FetchAccountSummaryReq, new()
        where R : FetchAccountSummaryRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The default currency's ParamValue is parsed as an integer currency id, and the
            // profile's BankId must have a value.
            int decimalRoundLength = CurrencyManagement.GetDecimalFraction(Convert.ToInt32(SysConfigurationManager.GetDefaultCurrency(profile.BankId.Value).ParamValue));
            responseParameter.DecimalFraction = decimalRoundLength;

            SearchTransactionForDashBoardReq transactionForDashBoardReq = new SearchTransactionForDashBoardReq();
            // A start of 0 with a length of int.MaxValue asks for all matching rows as one page.
            transactionForDashBoardReq.DisplayLength = int.MaxValue;
            transactionForDashBoardReq.DisplayStart = 0;

            transactionForDashBoardReq.startDate = DateTime.Now.AddMonths(-1);
            transactionForDashBoardReq.endDate = DateTime.Now;
            transactionForDashBoardReq.ResponseCode = 0;
            // Merchant and branch filters are set only for positive ids; otherwise they stay unset
            // and the search is not narrowed by them.
            if (requestParameter.MerchantRefId > 0)
            {
                transactionForDashBoardReq.MerchantRefID = (int)requestParameter.MerchantRefId;
            }
            if (requestParameter.MerchantBranchId > 0)
            {
                transactionForDashBoardReq.MerchantBranchId = (int)requestParameter.MerchantBranchId;
            }

            List<SearchTransactionForDashBoard> transactions = SOLRANEX.DBHelper.TransactionDBHelper.SearchTransactionsForDashBoard(transactionForDashBoardReq);

            if (transactions != null)
            {
                // Wallet transaction types are those whose TransactionChannel is 2 in the cached
                // type list.
                List<int> walletType = CacheManager.Instance.TransactionTypesList.Where(x => x.TransactionChannel == 2).Select(x => x.TransactionTypeId).ToList();
                // Each row lands in exactly one bucket: wallet by type; otherwise POS when
                // TransactionMethodId is non-zero, and e-commerce when it is 0. A row whose Amount
                // or TipAmount is null adds nothing to its sum.
                responseParameter.WalletTotal = transactions.ToList().Where(t => walletType.Contains(t.TxnTypeId)).Sum(t => t.Amount + t.TipAmount) ?? default(decimal);
                responseParameter.POSTotal = transactions.ToList().Where(t => walletType.Contains(t.TxnTypeId) == false && t.TransactionMethodId != 0).Sum(t => t.Amount + t.TipAmount) ?? default(decimal);
                responseParameter.EcommerceTotal = transactions.ToList().Where(t => walletType.Contains(t.TxnTypeId) == false && t.TransactionMethodId == 0).Sum(t => t.Amount + t.TipAmount) ?? default(decimal);

            }

        }
    }

}
